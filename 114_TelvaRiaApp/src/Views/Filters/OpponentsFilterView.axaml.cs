/*
 * View for the opponents filter, bound to its typed view model; it only loads the XAML.
 */
using Avalonia.Markup.Xaml;
using TelvaRia.Core.ViewModels.Filters.Opponents;
using Pelberia.Views;

namespace TelvaRia.App.Views.Filters;

public partial class OpponentsFilterView : NavigationViewBase<OpponentsFilterViewModel>
{
    public OpponentsFilterView()
    {
        InitializeComponent();
    }

    private void InitializeComponent()
    {
        AvaloniaXamlLoader.Load(this);
    }
}
