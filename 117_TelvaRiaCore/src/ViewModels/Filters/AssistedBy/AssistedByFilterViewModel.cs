/*
 * Assisted-by filter view model whose behaviour all comes from
 * ShotsDataBasedPlayersFilterViewModelBase, which receives the state providers, the filters
 * factory, the multi-game shots cache and a facets service.
 */
using TelvaRia.Data.Services.Facets;
using TelvaRia.Model.DataFilters.AssistedBy;
using TelvaRia.Core.StateProviders;
using TelvaRia.Core.Services.StateProvider.Filters;
using TelvaRia.Data.Services;

namespace TelvaRia.Core.ViewModels.Filters.AssistedBy;

public class AssistedByFilterViewModel : ShotsDataBasedPlayersFilterViewModelBase<AssistedByFilter>
{
    public AssistedByFilterViewModel(IAppliedFilterStateProvider appliedFilterStateProvider,
        IFiltersRoutingStateProvider filtersRoutingStateProvider,
        IDataFiltersFactory dataFiltersFactory,
        IFilterFacetsServiceFactory filterFacetsServiceFactory,
        IMultigameShotsCache shotsCache)
        : base(appliedFilterStateProvider, filtersRoutingStateProvider, dataFiltersFactory,
            filterFacetsServiceFactory.GetFilterFacetsService(nameof(AssistedByFilter)), shotsCache)
    {
    }
}
