/*
 * View for the spread filter, typed to its view model; the constructor only loads the XAML.
 */
using Avalonia.Markup.Xaml;
using TelvaRia.Core.ViewModels.Filters.Spread;
using Pelberia.Views;

namespace TelvaRia.App.Views.Filters;

public partial class SpreadFilterView : NavigationViewBase<SpreadFilterViewModel>
{
    public SpreadFilterView()
    {
        InitializeComponent();
    }

    private void InitializeComponent()
    {
        AvaloniaXamlLoader.Load(this);
    }
}
