/*
 * Binds the players filter base to the facets service the factory returns for the
 * "BallHandlersFilter" key, and passes the routing, applied-filter and data-filter providers
 * straight through to the base constructor.
 */
using TelvaRia.Core.Services.StateProvider.Filters;
using TelvaRia.Core.StateProviders;
using TelvaRia.Data.Services.Facets;
using TelvaRia.Model;
using TelvaRia.Model.DataFilters;
using TelvaRia.Model.DataFilters.BallHandlers;
using TelvaRia.Model.Services;

namespace TelvaRia.Core.ViewModels.Filters.BallHandlers;

public class BallHandlersFilterViewModel : PlayersFilterViewModelBase<BallHandlersFilter>
{
    public BallHandlersFilterViewModel(
        IFiltersRoutingStateProvider filtersRoutingStateProvider,
        IAppliedFilterStateProvider appliedFilterStateProvider,
        IDataFiltersFactory dataFiltersFactory,
        IFilterFacetsServiceFactory filterFacetsServiceFactory) :
        base(
            filtersRoutingStateProvider,
            appliedFilterStateProvider,
            dataFiltersFactory,
            filterFacetsServiceFactory.GetFilterFacetsService("BallHandlersFilter"))
    {
    }

    /// <summary>
    /// Overrides the base flag with a constant true, so every instance of this filter reports
    /// itself as offensive.
    /// </summary>
    protected override bool IsOffensive => true;
}
