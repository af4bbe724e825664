using Avalonia.Controls;

namespace Pelberia.Baseball.App.TelemetryDebug;

public partial class TelemetryDebugPanel : UserControl
{
    public TelemetryDebugPanel()
    {
        // Loads the markup, whose bindings read DataContext properties by reflection.
        InitializeComponent();
    }
}
