/*
 * Opponents filter view model that depends on the team filter. It uses the facet service for the
 * name OpponentsFilter and adds one rule to both loading and validation: the source team filter
 * must not be empty.
 */
using TelvaRia.Core.Services.StateProvider.Filters;
using TelvaRia.Core.StateProviders;
using TelvaRia.Core.ViewModels.Filters.Team;
using TelvaRia.Data.Services.Facets;
using TelvaRia.Model.DataFilters.Opponents;
using TelvaRia.Model.DataFilters.Team;

namespace TelvaRia.Core.ViewModels.Filters.Opponents;

public class OpponentsFilterViewModel : TeamSourcedFilterViewModelBase<OpponentsFilter>
{
    public OpponentsFilterViewModel(
        IAppliedFilterStateProvider appliedFilterStateProvider,
        IFiltersRoutingStateProvider filtersRoutingStateProvider,
        IDataFiltersFactory dataFiltersFactory,
        IFilterFacetsServiceFactory filterFacetsServiceFactory) 
        : base(filtersRoutingStateProvider, appliedFilterStateProvider, dataFiltersFactory, filterFacetsServiceFactory.GetFilterFacetsService(nameof(OpponentsFilter)))
    {
    }
    
    /// <summary>
    /// Combines the parameterless base check with the team filter's emptiness; the base overload
    /// that takes a TeamFilter is not called.
    /// </summary>
    protected override bool CanLoadData(TeamFilter teamFilter)
    {
        return base.CanLoadData() && !teamFilter.IsEmpty;
    }

    /// <summary>
    /// An empty team filter makes the source invalid even when the base check accepts it.
    /// </summary>
    protected override bool IsSourceFilterValid(TeamFilter teamFilter)
    {
        return base.IsSourceFilterValid(teamFilter) && !teamFilter.IsEmpty;
    }
}
