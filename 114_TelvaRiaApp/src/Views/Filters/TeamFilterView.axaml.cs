/*
 * View for the team filter, typed to its view model; the constructor only loads the XAML.
 */
using Avalonia.Markup.Xaml;
using TelvaRia.Core.ViewModels.Filters.Team;
using Pelberia.Views;

namespace TelvaRia.App.Views.Filters;

public partial class TeamFilterView : NavigationViewBase<TeamFilterViewModel>
{
    public TeamFilterView()
    {
        InitializeComponent();
    }

    private void InitializeComponent()
    {
        AvaloniaXamlLoader.Load(this);
    }
}
