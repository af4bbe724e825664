using Avalonia;
using Avalonia.Controls;
using Avalonia.Input;
using Avalonia.Markup.Xaml;
using Avalonia.Media;
using Pelberia.Themes.Avalonia;

namespace Pelberia.Client.Controls.TextOverlay.Avalonia.Controls;

/// <summary>
/// A reusable user control that provides UI for customizing shape properties like background, border, and corner radius.
/// </summary>
public partial class ShapePropertyFlyout : UserControl
{
    public ShapePropertyFlyout()
    {
        // Loads the layout from the markup file; without this call the control has no visual
        // content and any named child elements stay unset.
        InitializeComponent();
    }
}
