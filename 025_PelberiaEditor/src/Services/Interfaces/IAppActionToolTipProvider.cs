/*
 * Read-only tooltip strings, one per app action: clips, trims, playback and rate, skips, in and
 * out points, timeline bookmarks and segments, overlays, capture, import, zoom, and theater or
 * full-screen modes.
 */
namespace Pelberia.Editor.Services.Interfaces;

public interface IAppActionToolTipProvider
{
    string AddClipToEdit { get; }
    string AddTextSlide { get; }
    string DisplayTrims { get; }
    string ToggleNewClip { get; }
    string Delete { get; }
    /// <summary>
    /// Entering and leaving full screen have separate strings, like TheaterMode and
    /// ExitTheaterMode.
    /// </summary>
    string FullScreen { get; }
    string ExitFullScreen { get; }
    string Next { get; }
    string PlayPause { get; }
    string Prev { get; }
    string Replay { get; }
    string Rewind { get; }
    string FastForward { get; }
    string SetRate { get; }
    string SetNewInPoint { get; }
    string SetNewOutPoint { get; }
    /// <summary>
    /// Four numbered skip buttons, each with its own tooltip.
    /// </summary>
    string SkipButton1 { get; }
    string SkipButton2 { get; }
    string SkipButton3 { get; }
    string SkipButton4 { get; }
    string SlowMotion { get; }
    string Paste { get; }
    string TheaterMode { get; }
    string ExitTheaterMode { get; }
    string FlagClip { get; }
    string AddTimelineBookmark { get; }
    string AddTimelineSegment { get; }
    string SimpleTextOverlay { get; }
    string Stopwatch { get; }
    string NewMessage { get; }
    string NewLiveCapture { get; }
    string ImportVideo { get; }
    /// <summary>
    /// Two zoom actions, fit and 100, each with its own tooltip.
    /// </summary>
    string ZoomToFit { get; }
    string ZoomTo100 { get; }
}
