/*
 * Shot results filter view model built on the component-aware base. It passes the generic
 * applied-filter state provider, the availability service and the facet service for the name
 * ShotResultsFilter, and adds nothing else.
 */
using TelvaRia.Core.Services;
using TelvaRia.Core.Services.StateProvider.Filters;
using TelvaRia.Core.StateProviders;
using TelvaRia.Data.Services.Facets;
using TelvaRia.Model.DataFilters.ShotResults;

namespace TelvaRia.Core.ViewModels.Filters.ShotResults;

public class ShotResultsFilterViewModel : ComponentAwareFilterViewModelBase<ShotResultsFilter>
{
    /// <summary>
    /// The availability service is passed to the base before the facet service, the reverse of the
    /// order in this constructor.
    /// </summary>
    public ShotResultsFilterViewModel(
        IAppliedGenericFilterStateProvider appliedFilterStateProvider,
        IFiltersRoutingStateProvider filtersRoutingStateProvider,
        IDataFiltersFactory dataFiltersFactory,
        IFilterFacetsServiceFactory filterFacetsServiceFactory,
        IFiltersAvailabilityService filtersAvailabilityService)
        : base(filtersRoutingStateProvider, appliedFilterStateProvider, dataFiltersFactory, filtersAvailabilityService, filterFacetsServiceFactory.GetFilterFacetsService(nameof(ShotResultsFilter)))
    {
    }
}
