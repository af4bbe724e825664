/*
 * Out-of-bounds types filter view model with no behaviour of its own. It passes the generic
 * applied-filter state provider and a facet service to FilterViewModelBase.
 */
using TelvaRia.Core.Services.StateProvider.Filters;
using TelvaRia.Core.StateProviders;
using TelvaRia.Data.Services.Facets;
using TelvaRia.Model.DataFilters.OutOfBounds;

namespace TelvaRia.Core.ViewModels.Filters.OutOfBounds;

public class OutOfBoundsTypesFilterViewModel : FilterViewModelBase<OutOfBoundsTypesFilter>
{
    /// <summary>
    /// The facet service is looked up by the literal OutOfBoundsFilter, not by the model type name,
    /// so renaming the type does not change the lookup key.
    /// </summary>
    public OutOfBoundsTypesFilterViewModel(
        IAppliedGenericFilterStateProvider appliedFilterStateProvider,
        IFiltersRoutingStateProvider filtersRoutingStateProvider,
        IDataFiltersFactory dataFiltersFactory,
        IFilterFacetsServiceFactory filterFacetsServiceFactory) 
        : base(filtersRoutingStateProvider, appliedFilterStateProvider, dataFiltersFactory, filterFacetsServiceFactory.GetFilterFacetsService("OutOfBoundsFilter"))
    {
    }
}
