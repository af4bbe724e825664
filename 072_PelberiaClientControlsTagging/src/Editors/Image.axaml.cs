/*
 * Avalonia user control whose visual content is loaded from its XAML markup.
 */
using Avalonia.Markup.Xaml;
using Avalonia.Controls;

namespace Pelberia.Client.Controls.Tagging.Editors;

public partial class Image : UserControl
{
    private void InitializeComponent() => AvaloniaXamlLoader.Load(this);

    public Image()
    {
        // XAML-defined children exist only after this call.
        InitializeComponent();
    }
}
