/*
 * Shot types filter view model built on the component-aware base, with the availability service
 * and the facet service for the name ShotTypesFilter. It keeps the base loading behaviour.
 */
using TelvaRia.Core.Services;
using TelvaRia.Core.Services.StateProvider.Filters;
using TelvaRia.Core.StateProviders;
using TelvaRia.Data.Services.Facets;
using TelvaRia.Model.DataFilters.ShotTypes;

namespace TelvaRia.Core.ViewModels.Filters.ShotTypes;

public class ShotTypesFilterViewModel : ComponentAwareFilterViewModelBase<ShotTypesFilter>
{
    /// <summary>
    /// The base takes the availability service fourth and the facet service fifth, unlike this
    /// constructor's order.
    /// </summary>
    public ShotTypesFilterViewModel(
        IAppliedGenericFilterStateProvider appliedFilterStateProvider,
        IFiltersRoutingStateProvider filtersRoutingStateProvider,
        IDataFiltersFactory dataFiltersFactory,
        IFilterFacetsServiceFactory filterFacetsServiceFactory,
        IFiltersAvailabilityService filtersAvailabilityService)
        : base(filtersRoutingStateProvider, appliedFilterStateProvider, dataFiltersFactory, filtersAvailabilityService, filterFacetsServiceFactory.GetFilterFacetsService(nameof(ShotTypesFilter)))
    {
    }
}
