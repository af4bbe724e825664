/*
 * Base for player filters whose options come from shot data: besides the normal team-driven load,
 * it repopulates the filter whenever the multigame shots cache reports new data, reusing the most
 * recently applied team filter. After either path finishes it raises a change for ShortSummary so
 * bound views reread the summary.
 */
using System.Reactive.Linq;
using ReactiveUI;
using TelvaRia.Core.Services.StateProvider.Filters;
using TelvaRia.Core.StateProviders;
using TelvaRia.Data.Services;
using TelvaRia.Data.Services.Facets;
using TelvaRia.Model.DataFilters;
using TelvaRia.Model.DataFilters.Team;
using TelvaRia.Model.Extensions;

namespace TelvaRia.Core.ViewModels.Filters;

public abstract class ShotsDataBasedPlayersFilterViewModelBase<TFilter> : PlayersFilterViewModelBase<TFilter>
    where TFilter : ITeamDependentDataFilter
{
    public ShotsDataBasedPlayersFilterViewModelBase(IAppliedFilterStateProvider appliedFilterStateProvider,
        IFiltersRoutingStateProvider filtersRoutingStateProvider, IDataFiltersFactory dataFiltersFactory,
        IFilterFacetsService filterFacetsService, IMultigameShotsCache shotsCache)
        : base(filtersRoutingStateProvider, appliedFilterStateProvider, dataFiltersFactory, filterFacetsService)
    {
        // Only shot-data updates trigger a refresh; WithLatestFrom drops updates that arrive
        // before any team filter has been applied (the bus first replays a null for none), and
        // team changes alone do not fire this.
        shotsCache.DataUpdated.WithLatestFrom(appliedFilterStateProvider.ApplyTeamFilter.AsObservable(this).Where(args => args != null),
                (dataUpdate, teamFilterArgs) => teamFilterArgs)
            .SubscribeAsync(teamFilterArgs => OnShotsDataUpdated(teamFilterArgs.Filter))
            .DisposeWith(this);
    }

    protected override bool IsOffensive => true;

    /// <summary>
    /// Returning true means LoadDataIfPossible never skips a load for these filters, whatever team
    /// filter it is given.
    /// </summary>
    protected override bool CanLoadData(TeamFilter teamFilter) => true;

    protected override async Task LoadData(TeamFilter teamFilter)
    {
        await base.LoadData(teamFilter);
        // Raised after the base load so the summary is reread once the options have been
        // populated.
        this.RaisePropertyChanged(nameof(ShortSummary));
    }

    private async Task OnShotsDataUpdated(TeamFilter teamFilter)
    {
        // The busy scope covers only the populate call; ShortSummary is raised after it closes.
        using (MakeBusy("Loading..."))
        {
            // Unlike TeamSourcedFilterViewModelBase.LoadData, this passes no cancellation token,
            // has no API error handling and leaves Model.TeamContext as it is.
            await FilterFacetsService.PopulateFilter(Model, TeamSelectionAdapter.ToTeamSelection(teamFilter));
        }

        this.RaisePropertyChanged(nameof(ShortSummary));
    }
}
