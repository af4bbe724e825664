/*
 * View for the offensive lineup filter, typed to its view model; the constructor only loads the
 * XAML.
 */
using Avalonia.Markup.Xaml;
using TelvaRia.Core.ViewModels.Filters.Lineup;
using Pelberia.Views;

namespace TelvaRia.App.Views.Filters;

public partial class OffensiveLineupFilterView : NavigationViewBase<OffensiveLineupFilterViewModel>
{
    public OffensiveLineupFilterView()
    {
        InitializeComponent();
    }

    private void InitializeComponent()
    {
        AvaloniaXamlLoader.Load(this);
    }
}
