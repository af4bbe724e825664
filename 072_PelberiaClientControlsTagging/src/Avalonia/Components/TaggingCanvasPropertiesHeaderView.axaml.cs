/*
 * Avalonia user control whose constructor loads its paired XAML markup to build its content.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Markup.Xaml;

namespace Pelberia.Client.Controls.Tagging.Avalonia.Components;

public partial class TaggingCanvasPropertiesHeaderView : UserControl
{
    /// <summary>
    /// Parses the XAML resource paired with this class and applies it to this instance.
    /// </summary>
    private void InitializeComponent() => AvaloniaXamlLoader.Load(this);

    public TaggingCanvasPropertiesHeaderView()
    {
        this.InitializeComponent();
    }
}
