using Avalonia.Controls;

namespace Pelberia.Baseball.App.MultiGame.VisualFilter;

public sealed partial class MultiGameSprayChartSettingsControl: UserControl
{
    public MultiGameSprayChartSettingsControl()
    {
        // Loads the markup layout; named child controls exist only after this call.
        InitializeComponent();
    }
}
