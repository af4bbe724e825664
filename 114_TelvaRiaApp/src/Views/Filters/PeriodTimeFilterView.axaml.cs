/*
 * View for the period time filter, typed to its view model; the constructor only loads the XAML.
 */
using Avalonia.Markup.Xaml;
using TelvaRia.Core.ViewModels.Filters.PeriodTime;
using Pelberia.Views;

namespace TelvaRia.App.Views.Filters;

public partial class PeriodTimeFilterView : NavigationViewBase<PeriodTimeFilterViewModel>
{
    public PeriodTimeFilterView()
    {
        InitializeComponent();
    }

    private void InitializeComponent()
    {
        AvaloniaXamlLoader.Load(this);
    }
}
