/*
 * Records multi-entity search, filter and report telemetry by building view-context snapshots and
 * handing them to TelemetryUserActivityWriter.Track; most methods do nothing while
 * TelemetrySettings.IsTelemetryEnabled is false. A search flow calls MarkSearchConfirmed before
 * TrackSearchLoaded so the load event carries the time since confirmation. A results count stored
 * through SetSharedResultsCount or UpdateSearchMetrics can replace the counts later loads report,
 * until ClearSearchMetrics resets it. Search and seasons events replace
 * TelemetryViewContext.Current, while user, filter and report actions reuse it through
 * ResolveViewContext with their own view area. The private static fields are read and written
 * under one lock, and TelemetryViewContext is called outside it.
 */
using System;
using System.Collections.Generic;

namespace Pelberia.Infrastructure.Telemetry;

public static class TelemetryMultiEntityEvents
{
    /// <summary>
    /// Guards all five private static fields; calls into TelemetryViewContext and the activity
    /// writer happen after the lock is released.
    /// </summary>
    private static readonly object Sync = new();
    /// <summary>
    /// Pending confirmation time: set by MarkSearchConfirmed, consumed and cleared by
    /// TrackSearchLoaded, and cleared by ClearSearchMetrics.
    /// </summary>
    private static DateTimeOffset? _searchConfirmedAt;
    /// <summary>
    /// Shared count that can replace per-load counts; null until SetSharedResultsCount, or
    /// UpdateSearchMetrics with shareResultsCount, stores one, and null again after
    /// ClearSearchMetrics.
    /// </summary>
    private static int? _sharedResultsCount;
    /// <summary>
    /// Default until MarkReportViewStarted runs, so a duration read before that is null.
    /// </summary>
    private static DateTimeOffset _reportViewStartUtc;
    /// <summary>
    /// Same default-means-unset rule for the tab start, which MarkReportTabViewStarted sets;
    /// ClearSearchMetrics resets neither start time.
    /// </summary>
    private static DateTimeOffset _reportTabViewStartUtc;

    public static int? SharedResultsCount
    {
        get
        {
            lock (Sync)
            {
                return _sharedResultsCount;
            }
        }
    }

    /// <summary>
    /// A second call before TrackSearchLoaded overwrites the time, so the duration is measured from
    /// the latest confirmation.
    /// </summary>
    public static void MarkSearchConfirmed()
    {
        if (!TelemetrySettings.IsTelemetryEnabled)
        {
            return;
        }

        lock (Sync)
        {
            _searchConfirmedAt = DateTimeOffset.UtcNow;
        }
    }

    /// <summary>
    /// True from MarkSearchConfirmed until the next TrackSearchLoaded or ClearSearchMetrics; not
    /// gated by the enabled flag.
    /// </summary>
    public static bool HasPendingSearchConfirmation
    {
        get
        {
            lock (Sync)
            {
                return _searchConfirmedAt.HasValue;
            }
        }
    }

    /// <summary>
    /// Not gated by the enabled flag, so a count is stored even while telemetry is off.
    /// </summary>
    public static void SetSharedResultsCount(int resultsCount)
    {
        lock (Sync)
        {
            _sharedResultsCount = resultsCount;
        }
    }

    /// <summary>
    /// Takes and clears any pending confirmation to compute the duration, picks the results count,
    /// makes the new snapshot current and sends the activity with Feature as the view area.
    /// </summary>
    public static void TrackSearchLoaded(TelemetryMultiEntitySearchLoadedContext? context)
    {
        if (!TelemetrySettings.IsTelemetryEnabled || context is null)
        {
            return;
        }

        long? durationMs = null;
        DateTimeOffset? confirmedAt = null;
        int? sharedResultsCount;

        lock (Sync)
        {
            // The confirmation is consumed here, so a later load without a fresh
            // MarkSearchConfirmed is sent with a null duration.
            if (_searchConfirmedAt is { } confirmedTime)
            {
                confirmedAt = confirmedTime;
                // The cast truncates, e.g. 1234.9 elapsed milliseconds becomes 1234.
                durationMs = (long)(DateTimeOffset.UtcNow - confirmedTime).TotalMilliseconds;
                _searchConfirmedAt = null;
            }

            sharedResultsCount = _sharedResultsCount;
        }

        // The shared count is used only when the context asks for it and one is stored, e.g.
        // shared 120 with context.ResultsCount 40 sends 120; with no shared count it sends 40.
        var resultsCount = context.UseSharedResultsCount && sharedResultsCount.HasValue
            ? sharedResultsCount.Value
            : context.ResultsCount;

        // Counts are stored as strings; UpdateFilteredResultsCount parses ViewResultsCount back
        // into an int.
        var viewContext = new TelemetryViewContextSnapshot
        {
            ViewArea = context.ViewArea,
            ViewScoutingType = context.ScoutingType,
            ViewExpression = context.Expression,
            ViewDataSource = context.DataSource,
            ViewLeagueName = context.LeagueName,
            ViewLeagueId = context.LeagueId,
            ViewSeasonName = context.SeasonName,
            ViewSeasonId = context.SeasonId,
            ViewTeamName = context.TeamName,
            ViewTeamId = context.TeamId,
            ViewPlayerName = context.PlayerName,
            ViewPlayerId = context.PlayerId,
            ViewSearchPlayerType = context.SearchPlayerType,
            ViewResultsCount = resultsCount.ToString(),
            ViewFilteredResultsCount = context.FilteredResultsCount.ToString()
        };

        // Becomes the base that ResolveViewContext, CaptureViewContext and
        // UpdateFilteredResultsCount read for later actions.
        TelemetryViewContext.Current = viewContext;

        TelemetryUserActivityWriter.Track(
            context.ActivityName,
            viewContext,
            viewArea: context.Feature,
            durationMs: durationMs);
    }

    /// <summary>
    /// With shareResultsCount true the given count is stored and used; otherwise a stored shared
    /// count replaces it, e.g. shared 120 and resultsCount 40 gives 120, and no shared count gives
    /// 40.
    /// </summary>
    public static void UpdateSearchMetrics(
        string? searchPlayerType,
        int resultsCount,
        int filteredResultsCount,
        bool shareResultsCount = false)
    {
        if (!TelemetrySettings.IsTelemetryEnabled)
        {
            return;
        }

        if (shareResultsCount)
        {
            SetSharedResultsCount(resultsCount);
        }

        var result = shareResultsCount
            ? resultsCount
            : SharedResultsCount ?? resultsCount;

        TelemetryViewContext.UpdateSearchMetrics(searchPlayerType, result, filteredResultsCount);
    }

    public static void UpdateFilteredResultsCount(int filteredResultsCount)
    {
        if (!TelemetrySettings.IsTelemetryEnabled)
        {
            return;
        }

        // Keeps the results count already in the current snapshot and replaces only the filtered
        // count; if that count is blank or not an integer, nothing is updated.
        var current = TelemetryViewContext.Current;
        if (string.IsNullOrWhiteSpace(current.ViewResultsCount) ||
            !int.TryParse(current.ViewResultsCount, out var resultsCount))
        {
            return;
        }

        TelemetryViewContext.UpdateSearchResultCounts(resultsCount, filteredResultsCount);
    }

    public static void UpdateSearchResultCounts(int resultsCount, int filteredResultsCount)
    {
        if (!TelemetrySettings.IsTelemetryEnabled)
        {
            return;
        }

        TelemetryViewContext.UpdateSearchResultCounts(resultsCount, filteredResultsCount);
    }

    /// <summary>
    /// Resetting both values means the next TrackSearchLoaded has no duration and uses its own
    /// ResultsCount.
    /// </summary>
    public static void ClearSearchMetrics()
    {
        if (!TelemetrySettings.IsTelemetryEnabled)
        {
            return;
        }

        lock (Sync)
        {
            _sharedResultsCount = null;
            _searchConfirmedAt = null;
        }

        TelemetryViewContext.ClearSearchMetrics();
    }

    public static void TrackSearchSeasonsConfirmed(TelemetryMultiEntitySearchSeasonsConfirmedContext? context)
    {
        if (!TelemetrySettings.IsTelemetryEnabled || context is null)
        {
            return;
        }

        // Unlike TrackSearchLoaded, this snapshot has no league or season names and no result
        // counts, and it replaces the current one, so later actions lack those values until they
        // are set again.
        var viewContext = new TelemetryViewContextSnapshot
        {
            ViewArea = context.ViewArea,
            ViewScoutingType = context.ScoutingType,
            ViewExpression = context.Expression,
            ViewDataSource = context.DataSource,
            ViewLeagueId = context.LeagueId,
            ViewSeasonId = context.SeasonId,
            ViewTeamId = context.TeamId,
            ViewTeamName = context.TeamName,
            ViewPlayerName = context.PlayerName,
            ViewPlayerId = context.PlayerId,
            ViewSearchPlayerType = context.SearchPlayerType
        };

        TelemetryViewContext.Current = viewContext;

        // The activity name is fixed, and the season count text goes out as the action context.
        TelemetryUserActivityWriter.Track(
            "searchSeasonsConfirmed",
            viewContext,
            actionContext: context.SeasonCountContext,
            viewArea: context.Feature);
    }

    public static void TrackUserAction(
        string activityName,
        string? description,
        string? actionContext,
        string? viewArea,
        string? filterAction = null)
    {
        if (!TelemetrySettings.IsTelemetryEnabled)
        {
            return;
        }

        // A blank viewArea keeps the current snapshot as is; otherwise a copy with viewArea as its
        // area is used.
        var baseViewContext = ResolveViewContext(viewArea);
        // A closeTab action is sent without the results and filtered counts; the match is ordinal
        // and case-sensitive.
        if (string.Equals(activityName, "closeTab", StringComparison.Ordinal))
        {
            baseViewContext = OmitSearchCounts(baseViewContext);
        }

        // A blank filterAction sends no extra tags; otherwise a single filter.action tag is added.
        var context = string.IsNullOrWhiteSpace(filterAction)
            ? null
            : new[] { new KeyValuePair<string, object?>("filter.action", filterAction) };

        // The resolved snapshot's area is preferred, falling back to the viewArea argument when
        // the snapshot has none.
        TelemetryUserActivityWriter.Track(
            activityName,
            baseViewContext,
            actionContext,
            baseViewContext.ViewArea ?? viewArea,
            additionalTags: context);
    }

    /// <summary>
    /// filterName becomes the activity name, and nothing is sent unless both it and filterAction
    /// are non-blank.
    /// </summary>
    public static void TrackFilterNameAction(string? viewArea, string? filterName, string? filterAction)
    {
        if (!TelemetrySettings.IsTelemetryEnabled ||
            string.IsNullOrWhiteSpace(filterAction) ||
            string.IsNullOrWhiteSpace(filterName))
        {
            return;
        }

        var baseViewContext = ResolveViewContext(viewArea);
        var context = new[] { new KeyValuePair<string, object?>("filter.action", filterAction) };

        TelemetryUserActivityWriter.Track(
            filterName,
            baseViewContext,
            viewArea: baseViewContext.ViewArea ?? viewArea,
            additionalTags: context);
    }

    /// <summary>
    /// Calling again restarts the measurement from now; while telemetry is off the stored start is
    /// left unchanged.
    /// </summary>
    public static void MarkReportViewStarted()
    {
        if (!TelemetrySettings.IsTelemetryEnabled)
        {
            return;
        }

        lock (Sync)
        {
            _reportViewStartUtc = DateTimeOffset.UtcNow;
        }
    }

    public static void MarkReportTabViewStarted()
    {
        if (!TelemetrySettings.IsTelemetryEnabled)
        {
            return;
        }

        lock (Sync)
        {
            _reportTabViewStartUtc = DateTimeOffset.UtcNow;
        }
    }

    /// <summary>
    /// Not gated by the enabled flag; returns a value measured from the last stored start, or null
    /// when no start has been stored.
    /// </summary>
    public static double? GetReportViewDurationMs()
    {
        lock (Sync)
        {
            if (_reportViewStartUtc == default)
            {
                return null;
            }

            return (DateTimeOffset.UtcNow - _reportViewStartUtc).TotalMilliseconds;
        }
    }

    /// <summary>
    /// Same rule as GetReportViewDurationMs, measured from the tab start.
    /// </summary>
    public static double? GetReportTabViewDurationMs()
    {
        lock (Sync)
        {
            if (_reportTabViewStartUtc == default)
            {
                return null;
            }

            return (DateTimeOffset.UtcNow - _reportTabViewStartUtc).TotalMilliseconds;
        }
    }

    /// <summary>
    /// The area is fixed to Reports, and the caller supplies the duration, for example one read
    /// from the duration getters.
    /// </summary>
    public static void TrackReportUserAction(
        string activityName,
        string? actionContext,
        double? durationMs)
    {
        if (!TelemetrySettings.IsTelemetryEnabled)
        {
            return;
        }

        var baseViewContext = ResolveViewContext("Reports");

        TelemetryUserActivityWriter.Track(
            activityName,
            baseViewContext,
            actionContext: actionContext,
            viewArea: "Reports",
            durationMs: durationMs);
    }

    /// <summary>
    /// Puts back a snapshot such as one returned by CaptureViewContext; a null snapshot leaves the
    /// current context in place.
    /// </summary>
    public static void RestoreViewContext(TelemetryViewContextSnapshot? snapshot)
    {
        if (!TelemetrySettings.IsTelemetryEnabled || snapshot is null)
        {
            return;
        }

        TelemetryViewContext.Current = snapshot;
    }

    /// <summary>
    /// Returns null when telemetry is off or when the current value is the Empty instance, compared
    /// by reference; otherwise it returns a copy.
    /// </summary>
    public static TelemetryViewContextSnapshot? CaptureViewContext()
    {
        if (!TelemetrySettings.IsTelemetryEnabled)
        {
            return null;
        }

        var current = TelemetryViewContext.Current;
        return ReferenceEquals(current, TelemetryViewContext.Empty)
            ? null
            : CloneViewContextSnapshot(current);
    }

    /// <summary>
    /// Gives the current snapshot unchanged for a blank area, a snapshot holding only the area when
    /// the current one is Empty, and otherwise a field-by-field copy with the area replaced.
    /// </summary>
    private static TelemetryViewContextSnapshot ResolveViewContext(string? viewArea)
    {
        if (string.IsNullOrWhiteSpace(viewArea))
        {
            return TelemetryViewContext.Current;
        }

        var current = TelemetryViewContext.Current;
        if (ReferenceEquals(current, TelemetryViewContext.Empty))
        {
            return new TelemetryViewContextSnapshot { ViewArea = viewArea };
        }

        // Only the fields listed are carried over; a property added to the snapshot type must also
        // be added here, in OmitSearchCounts and in CloneViewContextSnapshot to survive.
        return new TelemetryViewContextSnapshot
        {
            ViewArea = viewArea,
            ViewDetails = current.ViewDetails,
            ViewScoutingType = current.ViewScoutingType,
            ViewExpression = current.ViewExpression,
            ViewDataSource = current.ViewDataSource,
            ViewLeagueName = current.ViewLeagueName,
            ViewLeagueId = current.ViewLeagueId,
            ViewSeasonName = current.ViewSeasonName,
            ViewSeasonId = current.ViewSeasonId,
            ViewTeamName = current.ViewTeamName,
            ViewTeamId = current.ViewTeamId,
            ViewPlayerName = current.ViewPlayerName,
            ViewPlayerId = current.ViewPlayerId,
            ViewVideoAssetType = current.ViewVideoAssetType,
            ViewVideoPreroll = current.ViewVideoPreroll,
            ViewVideoAngleCount = current.ViewVideoAngleCount,
            ViewSelectedAngles = current.ViewSelectedAngles,
            ViewSearchPlayerType = current.ViewSearchPlayerType,
            ViewResultsCount = current.ViewResultsCount,
            ViewFilteredResultsCount = current.ViewFilteredResultsCount
        };
    }

    /// <summary>
    /// Copies every field that CloneViewContextSnapshot copies except ViewResultsCount and
    /// ViewFilteredResultsCount.
    /// </summary>
    private static TelemetryViewContextSnapshot? OmitSearchCounts(TelemetryViewContextSnapshot? snapshot)
    {
        if (snapshot is null)
        {
            return null;
        }

        return new TelemetryViewContextSnapshot
        {
            ViewArea = snapshot.ViewArea,
            ViewDetails = snapshot.ViewDetails,
            ViewScoutingType = snapshot.ViewScoutingType,
            ViewExpression = snapshot.ViewExpression,
            ViewDataSource = snapshot.ViewDataSource,
            ViewLeagueName = snapshot.ViewLeagueName,
            ViewLeagueId = snapshot.ViewLeagueId,
            ViewSeasonName = snapshot.ViewSeasonName,
            ViewSeasonId = snapshot.ViewSeasonId,
            ViewTeamName = snapshot.ViewTeamName,
            ViewTeamId = snapshot.ViewTeamId,
            ViewPlayerName = snapshot.ViewPlayerName,
            ViewPlayerId = snapshot.ViewPlayerId,
            ViewVideoAssetType = snapshot.ViewVideoAssetType,
            ViewVideoPreroll = snapshot.ViewVideoPreroll,
            ViewVideoAngleCount = snapshot.ViewVideoAngleCount,
            ViewSelectedAngles = snapshot.ViewSelectedAngles,
            ViewSearchPlayerType = snapshot.ViewSearchPlayerType
        };
    }

    /// <summary>
    /// A new instance with the same field values, so the caller gets an object separate from the
    /// one held as Current.
    /// </summary>
    private static TelemetryViewContextSnapshot CloneViewContextSnapshot(TelemetryViewContextSnapshot snapshot)
    {
        return new TelemetryViewContextSnapshot
        {
            ViewArea = snapshot.ViewArea,
            ViewDetails = snapshot.ViewDetails,
            ViewScoutingType = snapshot.ViewScoutingType,
            ViewExpression = snapshot.ViewExpression,
            ViewDataSource = snapshot.ViewDataSource,
            ViewLeagueName = snapshot.ViewLeagueName,
            ViewLeagueId = snapshot.ViewLeagueId,
            ViewSeasonName = snapshot.ViewSeasonName,
            ViewSeasonId = snapshot.ViewSeasonId,
            ViewTeamName = snapshot.ViewTeamName,
            ViewTeamId = snapshot.ViewTeamId,
            ViewPlayerName = snapshot.ViewPlayerName,
            ViewPlayerId = snapshot.ViewPlayerId,
            ViewVideoAssetType = snapshot.ViewVideoAssetType,
            ViewVideoPreroll = snapshot.ViewVideoPreroll,
            ViewVideoAngleCount = snapshot.ViewVideoAngleCount,
            ViewSelectedAngles = snapshot.ViewSelectedAngles,
            ViewSearchPlayerType = snapshot.ViewSearchPlayerType,
            ViewResultsCount = snapshot.ViewResultsCount,
            ViewFilteredResultsCount = snapshot.ViewFilteredResultsCount
        };
    }
}
