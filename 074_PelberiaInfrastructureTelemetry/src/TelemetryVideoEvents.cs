/*
 * Writes video-player telemetry events and keeps the video fields of the shared
 * TelemetryViewContext up to date. Each Track method first writes the changed setting into the
 * stored context, then resolves a snapshot for the event and hands it to
 * TelemetryUserActivityWriter.Track, so the event already reflects the change. The Update, Sync
 * and Clear methods only change the stored context and write no event. All public methods do
 * nothing while telemetry is disabled.
 */
namespace Pelberia.Infrastructure.Telemetry;

public static class TelemetryVideoEvents
{
    public static void TrackVideoPlayerOpened(
        string? assetType,
        int prerollSeconds,
        string? viewArea,
        string? visibleAnglesLayout = null)
    {
        if (!TelemetrySettings.IsTelemetryEnabled)
            return;

        // The stored context is updated before the snapshot is resolved, so the opened event
        // carries the new asset type, preroll and angle layout.
        UpdateVideoPlayerContext(assetType, prerollSeconds, viewArea, visibleAnglesLayout);

        var viewContext = ResolveViewContext(viewArea);
        TelemetryUserActivityWriter.Track(
            activityName: "app.videoPlayerOpened",
            viewContext: viewContext,
            viewArea: viewContext.ViewArea ?? viewArea ?? "SingleGame");
    }

    public static void TrackVideoAssetTypeChanged(string assetType, string? viewArea)
    {
        if (!TelemetrySettings.IsTelemetryEnabled)
            return;

        // Only the asset type changes. The stored preroll is parsed back to an int and rewritten,
        // and the angle count and selected angles are kept.
        UpdateVideoContext(assetType, GetCurrentPrerollSeconds());

        var viewContext = ResolveViewContext(viewArea);
        TelemetryUserActivityWriter.Track(
            activityName: "app.videoAssetTypeChanged",
            viewContext: viewContext,
            actionContext: assetType,
            viewArea: viewContext.ViewArea ?? viewArea ?? "SingleGame");
    }

    public static void TrackVideoPrerollChanged(int prerollSeconds, string? viewArea)
    {
        if (!TelemetrySettings.IsTelemetryEnabled)
            return;

        // Only the preroll changes; the stored asset type, angle count and selected angles are
        // kept.
        UpdateVideoContext(GetCurrentAssetType(), prerollSeconds);

        var viewContext = ResolveViewContext(viewArea);
        TelemetryUserActivityWriter.Track(
            activityName: "app.videoPrerollChanged",
            viewContext: viewContext,
            actionContext: prerollSeconds.ToString(),
            viewArea: viewContext.ViewArea ?? viewArea ?? "SingleGame");
    }

    public static void UpdateVideoAngleCount(string? visibleAnglesLayout)
    {
        if (!TelemetrySettings.IsTelemetryEnabled)
            return;

        TelemetryViewContext.UpdateVideoAngleCount(visibleAnglesLayout);
    }

    public static void UpdateSelectedAngles(string? selectedAngles)
    {
        if (!TelemetrySettings.IsTelemetryEnabled)
            return;

        TelemetryViewContext.UpdateSelectedAngles(selectedAngles);
    }

    public static void SyncCompareVideoContext(
        string? compositeAssetType,
        string? compositePreroll,
        string? compositeSelectedAngles)
    {
        if (!TelemetrySettings.IsTelemetryEnabled)
            return;

        TelemetryViewContext.SyncCompareVideoSettings(compositeAssetType, compositePreroll, compositeSelectedAngles);
    }

    public static void ClearVideoContext()
    {
        if (!TelemetrySettings.IsTelemetryEnabled)
            return;

        TelemetryViewContext.ClearVideoSettings();
    }

    public static void TrackUserAction(string activityName, string? description, string? actionContext, string? viewArea = null)
    {
        if (!TelemetrySettings.IsTelemetryEnabled)
            return;

        var viewContext = ResolveViewContext(viewArea);
        TelemetryUserActivityWriter.Track(
            activityName: activityName,
            viewContext: viewContext,
            actionContext: actionContext,
            viewArea: viewContext.ViewArea ?? viewArea ?? "SingleGame");
    }

    /// <summary>
    /// Asset type and preroll overwrite the stored values, a null asset type included. The preroll
    /// is stored in its ToString form, so 5 becomes "5". The current angle count is passed back so
    /// it survives.
    /// </summary>
    private static void UpdateVideoContext(string? assetType, int prerollSeconds)
    {
        var current = TelemetryViewContext.Current;
        TelemetryViewContext.UpdateVideoSettings(
            assetType,
            prerollSeconds.ToString(),
            angleCount: current.ViewVideoAngleCount);
    }

    private static void UpdateVideoPlayerContext(
        string? assetType,
        int prerollSeconds,
        string? viewArea,
        string? visibleAnglesLayout)
    {
        // A null viewArea or null angle layout keeps the stored value, while asset type and
        // preroll always replace theirs.
        TelemetryViewContext.UpdateVideoPlayerSettings(
            viewArea,
            assetType,
            prerollSeconds.ToString(),
            angleCount: visibleAnglesLayout);
    }

    private static string? GetCurrentAssetType() => TelemetryViewContext.Current.ViewVideoAssetType;

    /// <summary>
    /// Falls back to 0 when no preroll is stored or it is not an integer. After an asset change
    /// with no earlier preroll, the context therefore holds "0".
    /// </summary>
    private static int GetCurrentPrerollSeconds()
    {
        var preroll = TelemetryViewContext.Current.ViewVideoPreroll;
        return int.TryParse(preroll, out var parsed) ? parsed : 0;
    }

    /// <summary>
    /// Without a viewArea, this returns the stored snapshot as is, even when its ViewArea is blank.
    /// That is why callers still fall back to the passed area and then to "SingleGame". With a
    /// non-blank viewArea, a copy under that area is returned, and nothing is written back.
    /// </summary>
    private static TelemetryViewContextSnapshot ResolveViewContext(string? viewArea)
    {
        if (!string.IsNullOrWhiteSpace(viewArea))
        {
            var current = TelemetryViewContext.Current;
            return ReferenceEquals(current, TelemetryViewContext.Empty)
                ? new TelemetryViewContextSnapshot { ViewArea = viewArea }
                : CopyViewContext(current, viewArea);
        }

        return ReferenceEquals(TelemetryViewContext.Current, TelemetryViewContext.Empty)
            ? new TelemetryViewContextSnapshot { ViewArea = "SingleGame" }
            : TelemetryViewContext.Current;
    }

    /// <summary>
    /// Copies the league, team, player, video and search fields into a new snapshot with the given
    /// area, leaving the stored one untouched.
    /// </summary>
    private static TelemetryViewContextSnapshot CopyViewContext(
        TelemetryViewContextSnapshot current,
        string viewArea)
    {
        return new TelemetryViewContextSnapshot
        {
            ViewArea = viewArea,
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
