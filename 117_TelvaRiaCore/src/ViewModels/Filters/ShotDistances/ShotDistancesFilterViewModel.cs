/*
 * Shot distances filter view model built on the component-aware base, which also receives the
 * filters availability service. Data loading is allowed only while the model has no facets.
 */
using System.Linq;
using TelvaRia.Core.Services;
using TelvaRia.Core.Services.StateProvider.Filters;
using TelvaRia.Core.StateProviders;
using TelvaRia.Data.Services.Facets;
using TelvaRia.Model.DataFilters.ShotDistances;

namespace TelvaRia.Core.ViewModels.Filters.ShotDistances;

public class ShotDistancesFilterViewModel : ComponentAwareFilterViewModelBase<ShotDistancesFilter>
{
    /// <summary>
    /// The facet service is looked up by the literal ShotDistances, which differs from the model
    /// type name ShotDistancesFilter.
    /// </summary>
    public ShotDistancesFilterViewModel(
        IAppliedGenericFilterStateProvider appliedFilterStateProvider,
        IFiltersRoutingStateProvider filtersRoutingStateProvider,
        IDataFiltersFactory dataFiltersFactory,
        IFilterFacetsServiceFactory filterFacetsServiceFactory,
        IFiltersAvailabilityService filtersAvailabilityService) 
        : base(filtersRoutingStateProvider, appliedFilterStateProvider, dataFiltersFactory, filtersAvailabilityService, filterFacetsServiceFactory.GetFilterFacetsService("ShotDistances"))
    {
    }

    /// <summary>
    /// True only when no facet group holds a facet, so loading stops once facets exist.
    /// </summary>
    protected override bool CanLoadData()
    {
        return !Model.FacetGroups.SelectMany(p => p.AllFacets).Any();
    }
}
