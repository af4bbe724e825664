/*
 * Avalonia user control code-behind whose constructor only loads its paired XAML markup.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Markup.Xaml;

namespace Pelberia.Editor.View.Views.Tools;

public partial class SportSelectionIndicator : UserControl
{
    /// <summary>
    /// Builds this control's visual tree from the matching .axaml file at runtime.
    /// </summary>
    private void InitializeComponent() => AvaloniaXamlLoader.Load(this);

    public SportSelectionIndicator()
    {
        this.InitializeComponent();
    }
}
