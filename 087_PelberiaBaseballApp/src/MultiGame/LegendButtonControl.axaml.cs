using Avalonia.Controls;

namespace Pelberia.Baseball.App.MultiGame;

public partial class LegendButtonControl : UserControl
{
    public LegendButtonControl()
    {
        // Loads the XAML; its bindings need ShowLegend and ToggleShowLegendCommand from
        // DataContext.
        InitializeComponent();
    }
}
