/*
 * Builds the view from its XAML markup, then keeps the named spray chart control in a field for
 * code access.
 */
using Avalonia.Controls;
using Avalonia.Markup.Xaml;
using Pelberia.Baseball.Core.UIModel;
using Pelberia.Baseball.Model.MultiGame;

namespace Pelberia.Baseball.App.MultiGame;

public partial class SprayView : UserControl
{
    internal Pelberia.Baseball.Controls.HeatMap.SprayChartControl sprayChart = null!;

    private void InitializeComponent()
    {
        AvaloniaXamlLoader.Load(this);
        sprayChart = this.FindControl<Pelberia.Baseball.Controls.HeatMap.SprayChartControl>("sprayChart")!;
    }

    public SprayView()
    {
        InitializeComponent();
    }
}
