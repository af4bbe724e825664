/*
 * View for the players filter, typed to its view model; the constructor only loads the XAML.
 */
using Avalonia.Markup.Xaml;
using TelvaRia.Core.ViewModels.Filters.Players;
using Pelberia.Views;

namespace TelvaRia.App.Views.Filters;

public partial class PlayersFilterView : NavigationViewBase<PlayersFilterViewModel>
{
    public PlayersFilterView()
    {
        InitializeComponent();
    }

    private void InitializeComponent()
    {
        AvaloniaXamlLoader.Load(this);
    }
}
