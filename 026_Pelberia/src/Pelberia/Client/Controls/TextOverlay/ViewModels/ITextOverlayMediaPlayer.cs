using System.Collections.Generic;

namespace Pelberia.Client.Controls.TextOverlay.ViewModels;

/// <summary>
/// Defines the interface for media player functionality needed by the text overlay system.
/// </summary>
/// <remarks>
/// PlaybackRate is there for rate property support in the TextOverlay rate system.
/// </remarks>
public interface ITextOverlayMediaPlayer
{
    /// <summary>
    /// Gets the duration of the media.
    /// </summary>
    double Duration { get; }

    /// <summary>
    /// Gets a value indicating whether the player has media loaded.
    /// </summary>
    bool HasContent { get; }

    /// <summary>
    /// Gets the current playback position.
    /// </summary>
    double Position { get; }

    /// <summary>
    /// Gets the current absolute playback position.
    /// </summary>
    double AbsolutePosition { get; }

    /// <summary>
    /// Gets a value indicating whether the media is playing.
    /// </summary>
    bool IsPlaying { get; }

    /// <summary>
    /// Gets a value indicating whether the media is paused.
    /// </summary>
    bool IsPaused { get; }

    /// <summary>
    /// Gets a value indicating whether text overlays can be created.
    /// </summary>
    bool CanTextOverlay { get; }

    /// <summary>
    /// Gets the current playback rate.
    /// </summary>
    double PlaybackRate { get; }

    /// <summary>
    /// Gets the time duration for one frame step.
    /// </summary>
    System.TimeSpan FrameStepDuration { get; }

    /// <summary>
    /// Fires when the media anchor has aligned with the canvas view (scene open, replay, or loop restart).
    /// Pauses overlay expiry until the first <see cref="ITextOverlayMediaPlayer.AutoPauseMarkerHit"/> in this session.
    /// </summary>
    event Action MediaOpened;

    /// <summary>
    /// Starts playback.
    /// </summary>
    void Play();

    /// <summary>
    /// Pauses playback.
    /// </summary>
    void Pause();

    /// <summary>
    /// Enter a source-specific paused state without signaling AutoPauseMarkerHit.
    /// Used by drawing mode and other UI contexts that need the underlying player
    /// to show its authoritative paused transport state, but source-specific paused
    /// state must remain independent from the hit-pause lifecycle.
    ///
    /// The state remains paused until every source currently holding it exits again.
    /// </summary>
    /// <param name="sourceId">Stable identifier for the source entering paused state.</param>
    void EnterStatefulPause(string sourceId);

    /// <summary>
    /// Remove a source-specific paused state. The player resumes only when no source
    /// still holds a stateful pause.
    /// </summary>
    /// <param name="sourceId">Stable identifier for the source exiting paused state.</param>
    void ExitStatefulPause(string sourceId);

    /// <summary>
    /// Sets the playback rate (speed multiplier).
    /// </summary>
    /// <param name="rate">Playback rate (1.0 = normal speed).</param>
    void SetPlaybackRate(double rate);

    /// <summary>
    /// Registers auto-pause marker positions (Conductor timestamps) for gap-driven expiry advancement.
    /// </summary>
    void SetAutoPauseMarkers(IEnumerable<AutoPauseMarkerPosition> markers);

    /// <summary>
    /// Fires when a registered auto-pause marker is hit during playback.
    /// The string parameter is the marker name (e.g., "AutoPause_1").
    /// </summary>
    event Action<string> AutoPauseMarkerHit;
}
