/*
 * View for the shot types filter, typed to its view model; the constructor only loads the XAML.
 */
using Avalonia.Markup.Xaml;
using TelvaRia.Core.ViewModels.Filters.ShotTypes;
using Pelberia.Views;

namespace TelvaRia.App.Views.Filters;

public partial class ShotTypesFilterView : NavigationViewBase<ShotTypesFilterViewModel>
{
    public ShotTypesFilterView()
    {
        InitializeComponent();
    }

    private void InitializeComponent()
    {
        AvaloniaXamlLoader.Load(this);
    }
}
