/*
 * Telemetry contract for video playback, paired with constants that name the view areas passed as
 * viewArea. The Track methods record events such as the player opening and changes to asset type
 * or preroll. The Update and Sync methods set angle and compare-video context, and
 * ClearVideoContext takes no arguments.
 */
namespace Pelberia.Baseball.Core.Services.Telemetry;

public interface IVideoTelemetry
{
    /// <summary>
    /// visibleAnglesLayout is optional and nullable.
    /// </summary>
    void TrackVideoPlayerOpened(
        string assetType,
        int prerollSeconds,
        string viewArea,
        string? visibleAnglesLayout = null);

    void TrackVideoAssetTypeChanged(string assetType, string viewArea);
    void TrackVideoPrerollChanged(int prerollSeconds, string viewArea);
    void UpdateVideoAngleCount(string visibleAnglesLayout);
    void UpdateSelectedAngles(string selectedAngles);
    void SyncCompareVideoContext(string compositeAssetType, string compositePreroll, string compositeSelectedAngles);
    void TrackUserAction(
        string activityName,
        string description,
        string actionContext,
        string? viewArea = null);
    void ClearVideoContext();
}

/// <summary>
/// View area names. Plain areas use nameof, and player areas append a suffix to the area name; for
/// example, MultiGame becomes MultiGame.VideoPlayer and MultiGame.CompareVideoPlayer.
/// </summary>
public static class TelemetryViewAreas
{
    /// <summary>
    /// nameof produces the identifier text, so this value is "SingleGame", and renaming the
    /// constant changes the string.
    /// </summary>
    public const string SingleGame = nameof(SingleGame);
    public const string MultiGame = nameof(MultiGame);
    public const string Reports = nameof(Reports);
    public const string SavedReports = nameof(SavedReports);
    public const string MultiPractice = nameof(MultiPractice);
    public const string SinglePractice = nameof(SinglePractice);

    /// <summary>
    /// Written as literals because nameof cannot produce a dotted name.
    /// </summary>
    public const string SingleGameVideoPlayer = "SingleGame.VideoPlayer";
    public const string MultiGameVideoPlayer = "MultiGame.VideoPlayer";
    public const string ReportsVideoPlayer = "Reports.VideoPlayer";
    public const string SinglePracticeVideoPlayer = "SinglePractice.VideoPlayer";
    public const string MultiPracticeVideoPlayer = "MultiPractice.VideoPlayer";

    public const string SingleGameCompareVideoPlayer = "SingleGame.CompareVideoPlayer";
    public const string MultiGameCompareVideoPlayer = "MultiGame.CompareVideoPlayer";
    public const string ReportsCompareVideoPlayer = "Reports.CompareVideoPlayer";
    public const string SinglePracticeCompareVideoPlayer = "SinglePractice.CompareVideoPlayer";
    public const string MultiPracticeCompareVideoPlayer = "MultiPractice.CompareVideoPlayer";
}
