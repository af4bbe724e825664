/*
 * Avalonia user control whose content comes from its XAML markup, loaded during construction.
 */
using Avalonia.Markup.Xaml;
using Avalonia.Controls;

namespace Pelberia.Baseball.App.TelemetryDebug;

public partial class TelemetryDebugPanel : UserControl
{
    private void InitializeComponent() => AvaloniaXamlLoader.Load(this);

    public TelemetryDebugPanel()
    {
        // Loads the markup so the children it declares exist before the control is used.
        InitializeComponent();
    }
}
