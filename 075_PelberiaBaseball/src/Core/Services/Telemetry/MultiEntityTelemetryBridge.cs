/*
 * Lets view-model code raise search, filter and navigation telemetry through static entry points
 * whose work is done by delegates assigned from elsewhere. Each entry point forwards to its
 * handler or provider if one is set and otherwise does nothing; value-returning ones then yield
 * null or false. Filter-name events can be muted for the duration of a callback. Filter events can
 * also be queued and sent later in one flush that maps each entry's mode to a view area. All state
 * is static and shared by every caller.
 */
namespace Pelberia.Baseball.Core.Services.Telemetry;

using System;
using System.Collections.Generic;
using Pelberia.Baseball.Model.Games;
using Pelberia.Infrastructure.Telemetry;

/// <summary>
/// Decouples VM search/filter/navigation telemetry from UI-assembly implementations.
/// </summary>
public static class MultiEntityTelemetryBridge
{
    /// <summary>
    /// Nesting depth of RunWithoutFilterTelemetry calls; filter telemetry is muted while it is
    /// above zero. A counter, unlike a flag, keeps an outer suppression in force after an inner one
    /// ends.
    /// </summary>
    private static int _suppressFilterTelemetry;
    /// <summary>
    /// Entries are kept in the order they were queued and are sent in that order by
    /// FlushPendingFilterTelemetry.
    /// </summary>
    private static readonly List<PendingFilterTelemetryEntry> PendingFilterTelemetryEntries = [];

    /// <summary>
    /// An unset handler turns the matching entry point into a no-op.
    /// </summary>
    public static Action MarkSearchConfirmedHandler { get; set; }
    public static Action<TelemetryMultiEntitySearchLoadedContext> TrackSearchLoadedHandler { get; set; }
    public static Action<TelemetryMultiEntitySearchSeasonsConfirmedContext> TrackSearchSeasonsConfirmedHandler { get; set; }
    /// <summary>
    /// Arguments are passed as activity name, description, action context, view area, filter
    /// action.
    /// </summary>
    public static Action<string, string, string, string, string> TrackUserActionHandler { get; set; }
    public static Action<string, string, string> TrackFilterNameActionHandler { get; set; }
    public static Action<string, int, int, bool> UpdateSearchMetricsHandler { get; set; }
    public static Action<int, int> UpdateSearchResultCountsHandler { get; set; }
    public static Action<int> UpdateFilteredResultsCountHandler { get; set; }
    public static Action ClearSearchMetricsHandler { get; set; }
    public static Action<TelemetryViewContextSnapshot> RestoreViewContextHandler { get; set; }
    public static Func<TelemetryViewContextSnapshot> CaptureViewContextProvider { get; set; }
    public static Func<int?> SharedResultsCountProvider { get; set; }
    public static Func<bool> HasPendingSearchConfirmationProvider { get; set; }

    public static void MarkSearchConfirmed() => MarkSearchConfirmedHandler?.Invoke();

    public static void TrackSearchLoaded(TelemetryMultiEntitySearchLoadedContext context) =>
        TrackSearchLoadedHandler?.Invoke(context);

    public static void TrackSearchSeasonsConfirmed(TelemetryMultiEntitySearchSeasonsConfirmedContext context) =>
        TrackSearchSeasonsConfirmedHandler?.Invoke(context);

    public static void TrackUserAction(
        string activityName,
        string description,
        string actionContext,
        string viewArea,
        string filterAction = null) =>
        TrackUserActionHandler?.Invoke(activityName, description, actionContext, viewArea, filterAction);

    public static bool IsFilterTelemetrySuppressed => _suppressFilterTelemetry > 0;

    /// <summary>
    /// The finally block restores the count even if action throws, so an exception cannot leave
    /// filter telemetry muted. Only TrackFilterNameAction and the flush check the count;
    /// TrackUserAction is never muted.
    /// </summary>
    public static void RunWithoutFilterTelemetry(Action action)
    {
        _suppressFilterTelemetry++;
        try
        {
            action();
        }
        finally
        {
            _suppressFilterTelemetry--;
        }
    }

    public static void TrackFilterNameAction(string viewArea, string filterName, string filterAction)
    {
        if (IsFilterTelemetrySuppressed)
        {
            return;
        }

        TrackFilterNameActionHandler?.Invoke(viewArea, filterName, filterAction);
    }

    public static void QueuePendingFilterTelemetry(PendingFilterTelemetryEntry entry)
    {
        // Null entries are dropped, so the flush loop can read entry fields without checks.
        if (entry == null)
        {
            return;
        }

        PendingFilterTelemetryEntries.Add(entry);
    }

    public static void FlushPendingFilterTelemetry()
    {
        if (PendingFilterTelemetryEntries.Count == 0)
        {
            return;
        }

        // While muted, queued entries are kept rather than discarded, so a flush after suppression
        // ends still sends them.
        if (IsFilterTelemetrySuppressed)
        {
            return;
        }

        foreach (var entry in PendingFilterTelemetryEntries)
        {
            // The mode is mapped per entry, so one flush may report to several view areas.
            var viewArea = MultiEntityTelemetryHelper.MapViewArea(entry.Mode);
            // Filter-name entries send ActivityName as the filter name, and their Description and
            // ActionContext are not sent.
            if (entry.UseFilterNameAction)
            {
                TrackFilterNameAction(viewArea, entry.ActivityName, entry.FilterAction);
            }
            else
            {
                TrackUserAction(entry.ActivityName, entry.Description, entry.ActionContext, viewArea, entry.FilterAction);
            }
        }

        // The list is cleared only after the whole loop; if a handler throws, every entry stays
        // queued, including those already sent.
        PendingFilterTelemetryEntries.Clear();
    }

    /// <summary>
    /// shareResultsCount defaults to false; what it does is up to the handler.
    /// </summary>
    public static void UpdateSearchMetrics(
        string searchPlayerType,
        int resultsCount,
        int filteredResultsCount,
        bool shareResultsCount = false) =>
        UpdateSearchMetricsHandler?.Invoke(searchPlayerType, resultsCount, filteredResultsCount, shareResultsCount);

    public static void UpdateSearchResultCounts(int resultsCount, int filteredResultsCount) =>
        UpdateSearchResultCountsHandler?.Invoke(resultsCount, filteredResultsCount);

    public static void UpdateFilteredResultsCount(int filteredResultsCount) =>
        UpdateFilteredResultsCountHandler?.Invoke(filteredResultsCount);

    public static void ClearSearchMetrics() => ClearSearchMetricsHandler?.Invoke();

    public static void RestoreViewContext(TelemetryViewContextSnapshot snapshot) =>
        RestoreViewContextHandler?.Invoke(snapshot);

    /// <summary>
    /// Returns null when no provider is set.
    /// </summary>
    public static TelemetryViewContextSnapshot CaptureViewContext() => CaptureViewContextProvider?.Invoke();

    public static int? SharedResultsCount => SharedResultsCountProvider?.Invoke();

    /// <summary>
    /// Without a provider, no pending confirmation is reported.
    /// </summary>
    public static bool HasPendingSearchConfirmation =>
        HasPendingSearchConfirmationProvider?.Invoke() ?? false;
}
