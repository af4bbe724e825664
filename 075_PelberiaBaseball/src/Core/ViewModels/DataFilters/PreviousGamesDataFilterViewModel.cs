using ReactiveUI;
using Pelberia.Baseball.Core.Services;
using Pelberia.Baseball.Core.Services.StateProvider.Localization;
using Pelberia.Baseball.Model.DataFilters;
using Pelberia.Baseball.Model.MultiGame;
using Pelberia.Filtering;

namespace Pelberia.Baseball.Core.ViewModels.DataFilters;

/// <summary>
/// Menu entry for the model's PreviousGamesFilter; its facets are edited through the base class.
/// </summary>
public sealed class PreviousGamesDataFilterViewModel : ColumnsDataFilterViewModelBase
{
    // The counts in two columns of two, as in the previous at-bats filter.
    public PreviousGamesDataFilterViewModel(IDataFilterStateProvider stateProvider) : base(stateProvider, 2, 2)
    {
    }

    internal override DataFilterMenuItem MenuItem => DataFilterMenuItem.PreviousGames;

    /// <summary>The view's headline: previous practices on the multi-practice screen, as the games filter names its own.</summary>
    public string Title =>
        Model?.Mode == DataFilterMode.MultiPractice ? Pelberia.Baseball.Resources.Core.DataFilter.PreviousPractices : Pelberia.Baseball.Resources.Core.DataFilter.PreviousGames;

    protected override void OnModelChanged()
    {
        base.OnModelChanged();
        this.RaisePropertyChanged(nameof(Title));
    }
}
