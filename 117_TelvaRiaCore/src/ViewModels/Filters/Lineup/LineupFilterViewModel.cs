/*
 * Shared base for lineup filter view models. It passes its dependencies on to
 * PlayersFilterViewModelBase and keeps a scope service whose lineup-access answer decides whether
 * the filter counts as in the user's scope.
 */
using TelvaRia.Core.Services.StateProvider.Filters;
using TelvaRia.Core.StateProviders;
using TelvaRia.Core.ViewModels.Filters.Players;
using TelvaRia.Core.ViewModels.Filters.Team;
using TelvaRia.Data.Services.Facets;
using TelvaRia.Model.DataFilters.Lineup;
using TelvaRia.Model.Services;

namespace TelvaRia.Core.ViewModels.Filters.Lineup;

public abstract class LineupFilterViewModel<TLineupFilter> : PlayersFilterViewModelBase<TLineupFilter> where TLineupFilter : ILineupFilter
{
    private readonly IScopeService _scopeService;
    
    /// <summary>
    /// Takes the applied-state provider first but hands the routing provider first to the base, so
    /// callers must follow this constructor's order, not the base's.
    /// </summary>
    protected LineupFilterViewModel(
        IAppliedFilterStateProvider appliedFilterStateProvider,
        IFiltersRoutingStateProvider filtersRoutingStateProvider,
        IDataFiltersFactory dataFiltersFactory,
        IFilterFacetsService filterFacetsService, 
        IScopeService scopeService)
        : base(filtersRoutingStateProvider, appliedFilterStateProvider, dataFiltersFactory, filterFacetsService)
    {
        _scopeService = scopeService;
    }

    /// <summary>
    /// Evaluated on every read, so a change in lineup access shows up the next time it is read.
    /// </summary>
    protected override bool IsInUsersScope => _scopeService.HasLineupAccess();
}
