/*
 * Avalonia view for the fielder position filter view model; constructing it loads the matching
 * XAML markup.
 */
using Avalonia.Markup.Xaml;
using Pelberia.Baseball.Core.ViewModels.DataFilters;
using Pelberia.Views;

namespace Pelberia.Baseball.App.DataFilters;

public sealed partial class FielderPositionFilterView : NavigationViewBase<FielderPositionDataFilterViewModel>
{
    private void InitializeComponent() => AvaloniaXamlLoader.Load(this);

    /// <summary>
    /// The controls declared in XAML exist only after this load runs.
    /// </summary>
    public FielderPositionFilterView() => InitializeComponent();
}
