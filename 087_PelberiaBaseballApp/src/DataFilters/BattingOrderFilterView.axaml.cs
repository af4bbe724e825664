using Avalonia.Markup.Xaml;
using Pelberia.Baseball.Core.ViewModels.DataFilters;
using Pelberia.Views;

namespace Pelberia.Baseball.App.DataFilters;

/// <summary>The Batting order screen: a check box for each lineup slot of the filter's facets.</summary>
public sealed partial class BattingOrderFilterView : NavigationViewBase<BattingOrderViewModel>
{
    private void InitializeComponent() => AvaloniaXamlLoader.Load(this);

    public BattingOrderFilterView()
    {
        InitializeComponent();
    }
}
