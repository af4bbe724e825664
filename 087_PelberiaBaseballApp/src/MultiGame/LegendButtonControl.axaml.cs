using Avalonia.Markup.Xaml;
using Avalonia.Controls;

namespace Pelberia.Baseball.App.MultiGame;

public partial class LegendButtonControl : UserControl
{
    private void InitializeComponent() => AvaloniaXamlLoader.Load(this);

    public LegendButtonControl()
    {
        // Loads the XAML; its bindings need IsLegendVisible, ShowLegendCommand and
        // HideLegendCommand from DataContext.
        InitializeComponent();
    }
}
