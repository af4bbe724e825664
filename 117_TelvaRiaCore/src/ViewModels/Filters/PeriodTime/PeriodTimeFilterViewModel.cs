/*
 * Period time filter view model that depends on the team filter. Loading is allowed only when the
 * base permits it and the team filter names both a league and a season.
 */
using TelvaRia.Core.Services.StateProvider.Filters;
using TelvaRia.Core.StateProviders;
using TelvaRia.Core.ViewModels.Filters.Team;
using TelvaRia.Data.Services.Facets;
using TelvaRia.Model.DataFilters.PeriodTime;
using TelvaRia.Model.DataFilters.Team;

namespace TelvaRia.Core.ViewModels.Filters.PeriodTime;

public class PeriodTimeFilterViewModel : TeamSourcedFilterViewModelBase<PeriodTimeFilter>
{
    /// <summary>
    /// Here the routing provider comes first, unlike the opponents view model; the order matches
    /// the base constructor.
    /// </summary>
    public PeriodTimeFilterViewModel(
        IFiltersRoutingStateProvider filtersRoutingStateProvider,
        IAppliedFilterStateProvider appliedFilterStateProvider,
        IDataFiltersFactory dataFiltersFactory,
        IFilterFacetsServiceFactory filterFacetsServiceFactory)
        : base(filtersRoutingStateProvider, appliedFilterStateProvider, dataFiltersFactory, filterFacetsServiceFactory.GetFilterFacetsService(nameof(PeriodTimeFilter)))
    {
    }

    /// <summary>
    /// Runs the parameterless base check first, then the same validation used for the source
    /// filter, so both paths share one rule.
    /// </summary>
    protected override bool CanLoadData(TeamFilter teamFilter)
    {
        if (!base.CanLoadData())
            return false;

        return IsSourceFilterValid(teamFilter);
    }

    protected override bool IsSourceFilterValid(TeamFilter teamFilter)
    {
        // A null filter returns false. Otherwise both ids must be set: for example, a league id
        // with a null season id fails.
        if (base.IsSourceFilterValid(teamFilter) && teamFilter != null)
            return teamFilter.LeagueId.Id != null && teamFilter?.SeasonId.Id != null;
        return false;
    }
}
