/*
 * Offensive variant of the lineup filter view model. It gets from the factory the facet service
 * for the name OffensiveLineupFilter, passes its remaining dependencies unchanged to
 * LineupFilterViewModel, and reports itself as offensive.
 */
using TelvaRia.Core.Services.StateProvider.Filters;
using TelvaRia.Core.StateProviders;
using TelvaRia.Core.ViewModels.Filters.Players;
using TelvaRia.Core.ViewModels.Filters.Team;
using TelvaRia.Data.Services.Facets;
using TelvaRia.Model.DataFilters.Lineup;
using TelvaRia.Model.Services;

namespace TelvaRia.Core.ViewModels.Filters.Lineup;

public class OffensiveLineupFilterViewModel : LineupFilterViewModel<OffensiveLineupFilter>
{
    /// <summary>
    /// The factory is used only here; the base receives the resolved facet service together with
    /// the scope service.
    /// </summary>
    public OffensiveLineupFilterViewModel(
        IAppliedFilterStateProvider appliedFilterStateProvider,
        IFiltersRoutingStateProvider filtersRoutingStateProvider,
        IDataFiltersFactory dataFiltersFactory,
        IFilterFacetsServiceFactory filterFacetsServiceFactory,
        IScopeService scopeService)
        : base(appliedFilterStateProvider, filtersRoutingStateProvider, dataFiltersFactory, filterFacetsServiceFactory.GetFilterFacetsService(nameof(OffensiveLineupFilter)), scopeService)
    {
    }

    /// <summary>
    /// True marks the offensive side; the defensive lineup view model returns false.
    /// </summary>
    protected override bool IsOffensive => true;
}
