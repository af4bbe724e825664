/*
 * View for the shot distances filter, typed to its view model; the constructor only loads its
 * XAML.
 */
using Avalonia.Markup.Xaml;
using TelvaRia.Core.ViewModels.Filters.ShotDistances;
using Pelberia.Views;

namespace TelvaRia.App.Views.Filters;

public partial class ShotDistancesFilterView : NavigationViewBase<ShotDistancesFilterViewModel>
{
    public ShotDistancesFilterView()
    {
        InitializeComponent();
    }

    private void InitializeComponent()
    {
        AvaloniaXamlLoader.Load(this);
    }
}
