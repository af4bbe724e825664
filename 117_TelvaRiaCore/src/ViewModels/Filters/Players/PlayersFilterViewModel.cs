/*
 * Players filter view model that gets the facet service for the name PlayersFilter from the
 * factory and marks itself offensive.
 */
using TelvaRia.Core.Services.StateProvider.Filters;
using TelvaRia.Core.StateProviders;
using TelvaRia.Data.Services.Facets;
using TelvaRia.Model.DataFilters.Players;

namespace TelvaRia.Core.ViewModels.Filters.Players;

public class PlayersFilterViewModel : PlayersFilterViewModelBase<PlayersFilter>
{
    public PlayersFilterViewModel(
        IAppliedFilterStateProvider appliedFilterStateProvider,
        IFiltersRoutingStateProvider filtersRoutingStateProvider,
        IDataFiltersFactory dataFiltersFactory,
        IFilterFacetsServiceFactory filterFacetsServiceFactory)
        : base(filtersRoutingStateProvider, appliedFilterStateProvider, dataFiltersFactory, filterFacetsServiceFactory.GetFilterFacetsService(nameof(PlayersFilter)))
    {
    }

    /// <summary>
    /// True puts this filter on the offensive side, like the offensive lineup filter.
    /// </summary>
    protected override bool IsOffensive => true;
}
