/*
 * Spread filter view model with no behaviour of its own. It passes the non-generic applied-filter
 * state provider and the facet service for the name SpreadFilter to FilterViewModelBase.
 */
using TelvaRia.Core.Services.StateProvider.Filters;
using TelvaRia.Core.StateProviders;
using TelvaRia.Data.Services.Facets;
using TelvaRia.Model.DataFilters.Spread;

namespace TelvaRia.Core.ViewModels.Filters.Spread;

public class SpreadFilterViewModel : FilterViewModelBase<SpreadFilter>
{
    /// <summary>
    /// Takes the routing provider first, so its arguments go to the base in the same order they
    /// arrive.
    /// </summary>
    public SpreadFilterViewModel(
        IFiltersRoutingStateProvider filtersRoutingStateProvider,
        IAppliedFilterStateProvider appliedFilterStateProvider,
        IDataFiltersFactory dataFiltersFactory,
        IFilterFacetsServiceFactory filterFacetsServiceFactory) :
        base(filtersRoutingStateProvider, appliedFilterStateProvider, dataFiltersFactory, filterFacetsServiceFactory.GetFilterFacetsService(nameof(SpreadFilter)))
    {
    }
}
