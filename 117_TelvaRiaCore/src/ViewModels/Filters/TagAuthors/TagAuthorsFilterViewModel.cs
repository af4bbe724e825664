/*
 * Tag authors filter view model with no behaviour of its own. It passes the generic applied-filter
 * state provider and the facet service for the name TagAuthorsFilter to FilterViewModelBase.
 */
using TelvaRia.Core.Services.StateProvider.Filters;
using TelvaRia.Core.StateProviders;
using TelvaRia.Data.Services.Facets;
using TelvaRia.Model.DataFilters.TagAuthors;

namespace TelvaRia.Core.ViewModels.Filters.TagAuthors;

public class TagAuthorsFilterViewModel : FilterViewModelBase<TagAuthorsFilter>
{
    /// <summary>
    /// The constructor takes the applied-state provider first but hands the routing provider first
    /// to the base.
    /// </summary>
    public TagAuthorsFilterViewModel(
        IAppliedGenericFilterStateProvider appliedFilterStateProvider,
        IFiltersRoutingStateProvider filtersRoutingStateProvider,
        IDataFiltersFactory dataFiltersFactory,
        IFilterFacetsServiceFactory filterFacetsServiceFactory) 
        : base(filtersRoutingStateProvider, appliedFilterStateProvider, dataFiltersFactory, filterFacetsServiceFactory.GetFilterFacetsService(nameof(TagAuthorsFilter)))
    {
    }
}
