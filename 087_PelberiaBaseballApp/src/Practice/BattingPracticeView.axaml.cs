// Ignore Spelling: Practice xaml

using Avalonia;
using Avalonia.Controls;
using Avalonia.Data.Converters;
using Avalonia.Input;
using Avalonia.Interactivity;
using Avalonia.Markup.Xaml;

namespace Pelberia.Baseball.App.Practice;

public partial class BattingPracticeView : UserControl
{
  /// <summary>
  /// Builds this control's visual tree by loading the XAML markup tied to this class.
  /// </summary>
  private void InitializeComponent() => AvaloniaXamlLoader.Load(this);

  public BattingPracticeView()
  {
    // Runs first so the controls declared in XAML exist before anything uses them.
    InitializeComponent();
  }
}
