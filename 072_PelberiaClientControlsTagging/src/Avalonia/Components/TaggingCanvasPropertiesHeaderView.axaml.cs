using Avalonia;
using Avalonia.Controls;
using Avalonia.Markup.Xaml;

namespace Pelberia.Client.Controls.Tagging.Avalonia.Components;

public partial class TaggingCanvasPropertiesHeaderView : UserControl
{
    public TaggingCanvasPropertiesHeaderView()
    {
        // Loads the XAML layout and bindings; without it the header stays empty.
        this.InitializeComponent();
    }
}
