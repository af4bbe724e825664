/*
 * Wires the generic filter base to the facets service keyed "DefenseHalfCourtFilter" and limits
 * data loading to the state where no facets exist yet. The constructor takes the applied-filter
 * provider first but hands the routing provider to the base first.
 */
using System.Linq;
using TelvaRia.Core.StateProviders;
using TelvaRia.Data.Services.Facets;
using TelvaRia.Model.DataFilters.DefenseHalfCourt;
using TelvaRia.Model.Extensions;
using TelvaRia.Model.Services;
using TelvaRia.Core.Services.StateProvider.Filters;

namespace TelvaRia.Core.ViewModels.Filters.DefenseHalfCourt;

public class DefenseHalfCourtFilterViewModel : FilterViewModelBase<DefenseHalfCourtFilter>
{
    public DefenseHalfCourtFilterViewModel(
        IAppliedGenericFilterStateProvider appliedFilterStateProvider,
        IFiltersRoutingStateProvider filtersRoutingStateProvider,
        IDataFiltersFactory dataFiltersFactory,
        IFilterFacetsServiceFactory filterFacetsServiceFactory) :
        base(
            filtersRoutingStateProvider,
            appliedFilterStateProvider,
            dataFiltersFactory,
            filterFacetsServiceFactory.GetFilterFacetsService("DefenseHalfCourtFilter"))
    {
    }

    protected override bool CanLoadData()
    {
        // Flattens every group's facets and allows a load only when none are found, so once facets
        // are present later calls skip reloading; an empty FacetGroups also yields true.
        return !Model.FacetGroups.SelectMany(p => p.AllFacets).Any();
    }
}
