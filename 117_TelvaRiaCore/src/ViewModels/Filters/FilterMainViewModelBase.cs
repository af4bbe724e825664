/*
 * A base for filter screens that reads the current composite filter from the tag reports state
 * provider. Each helper starts from GetCompositeFilter, so the results always follow whatever
 * filter is current at the time of the call.
 */
using TelvaRia.Model.Utilities;
using TelvaRia.Model.DataFilters;
using TelvaRia.Core.StateProviders;
using TelvaRia.Model.DataFilters.Players;
using TelvaRia.Model.DataFilters.Team;
using Pelberia.Common.ViewModels;
using TelvaRia.Core.Extensions;
using System.Linq;

namespace TelvaRia.Core.ViewModels.Filters;

public class FilterMainViewModelBase : RoutableViewModelBase
{
    private readonly ITagReportsStateProvider _tagReportsStateProvider;

    public FilterMainViewModelBase(ITagReportsStateProvider tagReportsStateProvider)
    {
        _tagReportsStateProvider = tagReportsStateProvider;
    }

    /// <summary>
    /// Keeps the active and available filters tagged with MGSCFilterAttribute, drops those marked
    /// as server filters, and copies the rest to an array.
    /// </summary>
    protected IReadOnlyCollection<IDataFilter> GetOfflineActiveClientFilters() =>
        GetCompositeFilter().GetActiveAndAvailableFilters<MGSCFilterAttribute>()
                            .Where(v => !v.IsServerFilter)
                            .ToArray();

    /// <summary>
    /// Only this helper uses ?., so it returns null when there is no composite filter;
    /// GetPlayersFilter does not guard that case.
    /// </summary>
    protected TeamFilter GetTeamFilter() =>
        GetCompositeFilter()?.GetChildFilter<TeamFilter>();

    protected PlayersFilter GetPlayersFilter() =>
        GetCompositeFilter().GetChildFilter<PlayersFilter>();

    protected ICompositeFilter GetCompositeFilter() =>
        _tagReportsStateProvider.CompositeFilter.GetCurrentOrDefault();
}
