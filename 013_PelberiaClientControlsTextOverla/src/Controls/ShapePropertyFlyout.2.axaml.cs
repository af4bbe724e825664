using Avalonia;
using Avalonia.Controls;
using Avalonia.Input;
using Avalonia.Markup.Xaml;
using Avalonia.Media;
using Pelberia.Client.Avalonia.Infrastructure;
using Pelberia.Client.Skia.Core.Infrastructure.Logging;
using Pelberia.Client.Skia.Core.Text;
using Pelberia.Client.Skia.Core.Text.Model;
using Pelberia.Client.Skia.Core.Text.Renderers;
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
