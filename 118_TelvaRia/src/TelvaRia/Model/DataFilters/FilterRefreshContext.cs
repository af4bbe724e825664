/*
 * Two immutable contexts: FilteringContext carries tagging users, team id, grouping and an
 * extra-stats flag; FilterRefreshContext is passed to RefreshFilter.
 */
using TelvaRia.Model.Reporting;

namespace TelvaRia.Model.DataFilters;

public class FilteringContext (
    uint[] taggedByUsers,
    uint userTeamIid,
    ExpressionGrouping grouping,
    bool withAdditionalStats) :  IFilteringContext
{
    public uint[] TaggedByUsers { get; } = taggedByUsers;
    public uint UserTeamIid { get; } = userTeamIid;
    public ExpressionGrouping Grouping { get; } = grouping;
    public bool WithAdditionalStats { get; } = withAdditionalStats;
}

public class FilterRefreshContext(AppComponent appComponent, bool isCboxOn = false)
{
    private bool _isCboxOn = isCboxOn;

    public AppComponent AppComponent { get; } = appComponent;
    /// <summary>
    /// True only when the constructor flag was set and AppComponent includes Pcla.
    /// </summary>
    public bool IsCboxOn => _isCboxOn && AppComponent.HasFlag(AppComponent.Pcla);
}
