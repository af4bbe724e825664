/*
 * View for the shot results filter, typed to its view model; the constructor only loads the XAML.
 */
using Avalonia.Markup.Xaml;
using TelvaRia.Core.ViewModels.Filters.ShotResults;
using Pelberia.Views;

namespace TelvaRia.App.Views.Filters;

public partial class ShotResultsFilterView : NavigationViewBase<ShotResultsFilterViewModel>
{
    public ShotResultsFilterView()
    {
        InitializeComponent();
    }

    private void InitializeComponent()
    {
        AvaloniaXamlLoader.Load(this);
    }
}
