/*
 * Play types and drive directions filter view model that uses the generic applied-filter state
 * provider. It allows data loading only while the model has no facets yet.
 */
using System.Linq;
using TelvaRia.Core.Services.StateProvider.Filters;
using TelvaRia.Core.StateProviders;
using TelvaRia.Data.Services.Facets;
using TelvaRia.Model.DataFilters.PlayTypesDriveDirections;

namespace TelvaRia.Core.ViewModels.Filters.PlayTypesDriveDirections;

public class PlayTypesDriveDirectionsFilterViewModel : FilterViewModelBase<PlayTypesDriveDirectionsFilter>
{
    public PlayTypesDriveDirectionsFilterViewModel(
        IAppliedGenericFilterStateProvider appliedFilterStateProvider,
        IFiltersRoutingStateProvider filtersRoutingStateProvider,
        IDataFiltersFactory dataFiltersFactory,
        IFilterFacetsServiceFactory filterFacetsServiceFactory) 
        : base(filtersRoutingStateProvider, appliedFilterStateProvider, dataFiltersFactory, filterFacetsServiceFactory.GetFilterFacetsService(nameof(PlayTypesDriveDirectionsFilter)))
    {
    }
    
    /// <summary>
    /// Flattens the facets of all groups and returns true only when none exist. Once any group
    /// holds a facet, further loads are refused.
    /// </summary>
    protected override bool CanLoadData()
    {
        return !Model.FacetGroups.SelectMany(p => p.AllFacets).Any();
    }
}
