/*
 * Holds the single process-wide view context that telemetry events are tagged with. Every update
 * takes the lock, reads the stored snapshot (or Empty when none is stored), builds a new snapshot
 * that copies the fields it does not change, and swaps the reference. Snapshots already handed out
 * through Current are therefore not altered by these methods. Callers compare against Empty by
 * reference to detect that no context is set, and Clear returns to that state.
 */
namespace Pelberia.Infrastructure.Telemetry;

public static class TelemetryViewContext
{
    /// <summary>
    /// One lock guards every read and every read-copy-replace, so two updates never build from the
    /// same old snapshot and lose each other's change.
    /// </summary>
    private static readonly object Sync = new();
    /// <summary>
    /// Null means no context is stored; readers see Empty instead.
    /// </summary>
    private static TelemetryViewContextSnapshot? _current;

    public static TelemetryViewContextSnapshot Current
    {
        get
        {
            lock (Sync)
            {
                // Never returns null, so callers can read fields without checks.
                return _current ?? Empty;
            }
        }
        set
        {
            lock (Sync)
            {
                // Replaces the whole snapshot without merging. Assigning the Empty instance itself
                // makes the context count as unset for the reference checks.
                _current = value;
            }
        }
    }

    /// <summary>
    /// Shared all-default instance. Only this exact object counts as no context, so a new snapshot
    /// holding the same empty values does not.
    /// </summary>
    public static TelemetryViewContextSnapshot Empty { get; } = new();

    /// <summary>
    /// Afterwards Current returns Empty again.
    /// </summary>
    public static void Clear()
    {
        lock (Sync)
        {
            _current = null;
        }
    }

    /// <summary>
    /// Asset type and preroll always replace the stored values, so null clears them. A null
    /// angleCount keeps the stored count, and selected angles are kept.
    /// </summary>
    public static void UpdateVideoSettings(
        string? assetType,
        string? prerollSeconds,
        string? angleCount = null)
    {
        lock (Sync)
        {
            var current = _current ?? Empty;
            _current = CopySnapshot(current, assetType, prerollSeconds, angleCount ?? current.ViewVideoAngleCount);
        }
    }

    /// <summary>
    /// A null viewArea, angleCount or selectedAngles keeps the stored value, while asset type and
    /// preroll always overwrite, so passing null clears them. A blank but non-null viewArea is
    /// stored as given.
    /// </summary>
    public static void UpdateVideoPlayerSettings(
        string? viewArea,
        string? assetType,
        string? prerollSeconds,
        string? angleCount = null,
        string? selectedAngles = null)
    {
        lock (Sync)
        {
            var current = _current ?? Empty;
            _current = new TelemetryViewContextSnapshot
            {
                ViewArea = viewArea ?? current.ViewArea,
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
                ViewVideoAssetType = assetType,
                ViewVideoPreroll = prerollSeconds,
                ViewVideoAngleCount = angleCount ?? current.ViewVideoAngleCount,
                ViewSelectedAngles = selectedAngles ?? current.ViewSelectedAngles,
                ViewSearchPlayerType = current.ViewSearchPlayerType,
                ViewResultsCount = current.ViewResultsCount,
                ViewFilteredResultsCount = current.ViewFilteredResultsCount,
            };
        }
    }

    /// <summary>
    /// A null, empty or whitespace area leaves the context unchanged; otherwise only the area is
    /// replaced.
    /// </summary>
    public static void UpdateVideoPlayerViewArea(string? viewArea)
    {
        if (string.IsNullOrWhiteSpace(viewArea))
            return;

        lock (Sync)
        {
            var current = _current ?? Empty;
            _current = new TelemetryViewContextSnapshot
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
                ViewFilteredResultsCount = current.ViewFilteredResultsCount,
            };
        }
    }

    /// <summary>
    /// Unlike UpdateVideoSettings, the given count is stored even when null, so null clears the
    /// angle count. Asset type, preroll and selected angles are kept.
    /// </summary>
    public static void UpdateVideoAngleCount(string? angleCount)
    {
        lock (Sync)
        {
            var current = _current ?? Empty;
            _current = CopySnapshot(current, current.ViewVideoAssetType, current.ViewVideoPreroll, angleCount);
        }
    }

    /// <summary>
    /// CopySnapshot falls back to the stored value for null, so passing null keeps the current
    /// selection. ClearVideoSettings, or assigning a new snapshot to Current, is what drops it.
    /// </summary>
    public static void UpdateSelectedAngles(string? selectedAngles)
    {
        lock (Sync)
        {
            var current = _current ?? Empty;
            _current = CopySnapshot(current, current.ViewVideoAssetType, current.ViewVideoPreroll, current.ViewVideoAngleCount, selectedAngles);
        }
    }

    /// <summary>
    /// The data source always replaces the stored one, null included. A null viewArea keeps the
    /// stored area.
    /// </summary>
    public static void UpdateDataSource(string? viewArea, string? dataSource)
    {
        lock (Sync)
        {
            var current = _current ?? Empty;
            _current = new TelemetryViewContextSnapshot
            {
                ViewArea = viewArea ?? current.ViewArea,
                ViewDetails = current.ViewDetails,
                ViewScoutingType = current.ViewScoutingType,
                ViewExpression = current.ViewExpression,
                ViewDataSource = dataSource,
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
                ViewFilteredResultsCount = current.ViewFilteredResultsCount,
            };
        }
    }

    /// <summary>
    /// Starts a new set of search metrics: the player type overwrites the stored one and both
    /// counts are stored as strings, so 120 and 35 become "120" and "35". The later count updates
    /// act only once a results count is stored.
    /// </summary>
    public static void UpdateSearchMetrics(string? searchPlayerType, int resultsCount, int filteredResultsCount)
    {
        lock (Sync)
        {
            var current = _current ?? Empty;
            _current = new TelemetryViewContextSnapshot
            {
                ViewArea = current.ViewArea,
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
                ViewSearchPlayerType = searchPlayerType,
                ViewResultsCount = resultsCount.ToString(),
                ViewFilteredResultsCount = filteredResultsCount.ToString(),
            };
        }
    }

    public static void UpdateFilteredResultsCount(int filteredResultsCount)
    {
        lock (Sync)
        {
            var current = _current ?? Empty;
            // With no stored results count, or one that is not an integer, the call is ignored.
            if (string.IsNullOrWhiteSpace(current.ViewResultsCount))
                return;

            if (!int.TryParse(current.ViewResultsCount, out var resultsCount))
                return;

            // Re-enters Sync on the same thread, which C# lock allows, and keeps the stored total.
            // A stored "120" with 35 filtered stores "120" and "35".
            UpdateSearchResultCounts(resultsCount, filteredResultsCount);
        }
    }

    /// <summary>
    /// Both counts are replaced, but only when a results count is already stored. The player type
    /// is kept.
    /// </summary>
    public static void UpdateSearchResultCounts(int resultsCount, int filteredResultsCount)
    {
        lock (Sync)
        {
            var current = _current ?? Empty;

            if (string.IsNullOrWhiteSpace(current.ViewResultsCount))
                return;

            _current = new TelemetryViewContextSnapshot
            {
                ViewArea = current.ViewArea,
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
                ViewResultsCount = resultsCount.ToString(),
                ViewFilteredResultsCount = filteredResultsCount.ToString(),
            };
        }
    }

    /// <summary>
    /// The three search fields are left out of the new snapshot, so they take the snapshot's
    /// defaults, while location and video fields are kept.
    /// </summary>
    public static void ClearSearchMetrics()
    {
        lock (Sync)
        {
            var current = _current ?? Empty;
            _current = new TelemetryViewContextSnapshot
            {
                ViewArea = current.ViewArea,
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
            };
        }
    }

    /// <summary>
    /// Asset type and preroll overwrite even when null, and selected angles overwrite only when
    /// non-null. The angle count is kept.
    /// </summary>
    public static void SyncCompareVideoSettings(
        string? assetType,
        string? prerollSeconds,
        string? selectedAngles)
    {
        lock (Sync)
        {
            var current = _current ?? Empty;
            _current = CopySnapshot(current, assetType, prerollSeconds, current.ViewVideoAngleCount, selectedAngles);
        }
    }

    /// <summary>
    /// Clears the four video fields and keeps location and search fields. This is one way to drop
    /// selected angles, which the other video updates keep on null.
    /// </summary>
    public static void ClearVideoSettings()
    {
        lock (Sync)
        {
            var current = _current ?? Empty;
            _current = new TelemetryViewContextSnapshot
            {
                ViewArea = current.ViewArea,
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
                ViewVideoAssetType = null,
                ViewVideoPreroll = null,
                ViewVideoAngleCount = null,
                ViewSelectedAngles = null,
                ViewSearchPlayerType = current.ViewSearchPlayerType,
                ViewResultsCount = current.ViewResultsCount,
                ViewFilteredResultsCount = current.ViewFilteredResultsCount,
            };
        }
    }

    /// <summary>
    /// A blank area is ignored, and details default to the area name when null. Search metrics
    /// survive only while the tab stays the same, compared case-sensitively: "SingleGame" to
    /// "SingleGame" keeps them, while "SingleGame" to "SinglePractice" clears all three.
    /// </summary>
    public static void ApplyMainTabViewContext(string? viewArea, string? viewDetails)
    {
        if (string.IsNullOrWhiteSpace(viewArea))
            return;

        lock (Sync)
        {
            var current = _current ?? Empty;
            var tabChanged = current.ViewArea != viewArea;

            _current = new TelemetryViewContextSnapshot
            {
                ViewArea = viewArea,
                ViewDetails = viewDetails ?? viewArea,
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
                ViewSearchPlayerType = tabChanged ? null : current.ViewSearchPlayerType,
                ViewResultsCount = tabChanged ? null : current.ViewResultsCount,
                ViewFilteredResultsCount = tabChanged ? null : current.ViewFilteredResultsCount,
            };
        }
    }

    /// <summary>
    /// Used only by the video updates, each calling it while Sync is held. Asset type, preroll and
    /// angle count come from the arguments exactly, null included, while a null selectedAngles
    /// keeps the stored selection. Area, details, location, league, team, player and search fields
    /// are copied unchanged.
    /// </summary>
    private static TelemetryViewContextSnapshot CopySnapshot(
        TelemetryViewContextSnapshot current,
        string? assetType,
        string? prerollSeconds,
        string? angleCount,
        string? selectedAngles = null)
    {
        return new TelemetryViewContextSnapshot
        {
            ViewArea = current.ViewArea,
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
            ViewVideoAssetType = assetType,
            ViewVideoPreroll = prerollSeconds,
            ViewVideoAngleCount = angleCount,
            ViewSelectedAngles = selectedAngles ?? current.ViewSelectedAngles,
            ViewSearchPlayerType = current.ViewSearchPlayerType,
            ViewResultsCount = current.ViewResultsCount,
            ViewFilteredResultsCount = current.ViewFilteredResultsCount,
        };
    }
}
