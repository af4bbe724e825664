/*
 * Code-behind for an Avalonia user control whose whole layout comes from its paired XAML markup.
 */
using Avalonia.Markup.Xaml;
using Avalonia.Controls;

namespace Pelberia.Baseball.App.MultiGame.VisualFilter;

public sealed partial class MultiGameSprayChartSettingsControl: UserControl
{
    private void InitializeComponent() => AvaloniaXamlLoader.Load(this);

    public MultiGameSprayChartSettingsControl()
    {
        // Loads that markup on construction, so child controls exist before use.
        InitializeComponent();
    }
}
