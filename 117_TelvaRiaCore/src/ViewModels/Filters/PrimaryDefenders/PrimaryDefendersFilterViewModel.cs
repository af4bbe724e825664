/*
 * Primary defenders filter view model that gets the facet service for the name
 * PrimaryDefendersFilter from the factory and reports itself as not offensive.
 */
using TelvaRia.Core.Services.StateProvider.Filters;
using TelvaRia.Core.StateProviders;
using TelvaRia.Core.ViewModels.Filters.Players;
using TelvaRia.Data.Services.Facets;
using TelvaRia.Model.DataFilters.PrimaryDefenders;

namespace TelvaRia.Core.ViewModels.Filters.PrimaryDefenders;

public class PrimaryDefendersFilterViewModel : PlayersFilterViewModelBase<PrimaryDefendersFilter>
{
    public PrimaryDefendersFilterViewModel(
        IAppliedFilterStateProvider appliedFilterStateProvider,
        IFiltersRoutingStateProvider filtersRoutingStateProvider,
        IDataFiltersFactory dataFiltersFactory,
        IFilterFacetsServiceFactory filterFacetsServiceFactory)
        : base(filtersRoutingStateProvider, appliedFilterStateProvider, dataFiltersFactory, filterFacetsServiceFactory.GetFilterFacetsService(nameof(PrimaryDefendersFilter)))
    {
    }

    /// <summary>
    /// False places this filter on the defensive side, like the defensive lineup filter.
    /// </summary>
    protected override bool IsOffensive => false;
}
