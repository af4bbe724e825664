/*
 * Code-behind for the Nickname user control, whose constructor builds its content from the paired
 * markup file.
 */
using Avalonia.Markup.Xaml;
using Avalonia.Controls;
using Pelberia.Client.Controls.Tagging.Avalonia.Converters;
using Pelberia.Editor.ViewModel.Resources;
using Pelberia.Themes.Avalonia.Behaviors;
using Pelberia.Themes.Avalonia.Controls;
using Pelberia.Themes.Avalonia.ValueConverters;

namespace Pelberia.Client.Controls.Tagging.Avalonia.Editors;

public partial class Nickname : UserControl
{
    private void InitializeComponent() => AvaloniaXamlLoader.Load(this);

  public Nickname()
  {
    // Loads the markup into this instance, so child controls exist only after this call returns.
    InitializeComponent();
  }
}
