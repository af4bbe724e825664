/*
 * Defensive variant of the lineup filter view model. It gets from the factory the facet service
 * for the name DefensiveLineupFilter, hands everything else unchanged to LineupFilterViewModel,
 * and reports itself as not offensive.
 */
using TelvaRia.Core.Services.StateProvider.Filters;
using TelvaRia.Core.StateProviders;
using TelvaRia.Core.ViewModels.Filters.Players;
using TelvaRia.Core.ViewModels.Filters.Team;
using TelvaRia.Data.Services.Facets;
using TelvaRia.Model.DataFilters.Lineup;
using TelvaRia.Model.Services;

namespace TelvaRia.Core.ViewModels.Filters.Lineup;

public class DefensiveLineupFilterViewModel : LineupFilterViewModel<DefensiveLineupFilter>
{
    /// <summary>
    /// The factory is used once, here, so the base class receives a ready facet service rather than
    /// the factory.
    /// </summary>
    public DefensiveLineupFilterViewModel(
        IAppliedFilterStateProvider appliedFilterStateProvider,
        IFiltersRoutingStateProvider filtersRoutingStateProvider,
        IDataFiltersFactory dataFiltersFactory,
        IFilterFacetsServiceFactory filterFacetsServiceFactory,
        IScopeService scopeService)
        : base(appliedFilterStateProvider, filtersRoutingStateProvider, dataFiltersFactory, filterFacetsServiceFactory.GetFilterFacetsService(nameof(DefensiveLineupFilter)), scopeService)
    {
    }

    /// <summary>
    /// False marks the defensive side; the offensive lineup view model returns true for this same
    /// override.
    /// </summary>
    protected override bool IsOffensive => false;
}
