/*
 * Bridges a player and playback content. It exposes nullable current content, features, position
 * and both durations. It loads content with a configuration and cancellation, moves by
 * milliseconds or frames, scrubs, seeks and closes.
 */
using Pelberia.Editor.Model.Content.Interfaces;
using Pelberia.Editor.Model.Playback;

namespace Pelberia.Editor.Service.Playback;

public interface IPlaybackBridge
{
    IPlaybackContent? Content { get; }
    PlaybackFeatures Features { get; }

    double Position { get; }
    double Duration { get; }
    double AbsoluteDuration { get; }

    Task LoadAsync(IPlaybackContent mediaContent, PlaybackConfiguration configuration,
        CancellationToken cancellation = default);

    /// <summary>
    /// Millisecond offsets are doubles, while frame offsets below are ints.
    /// </summary>
    void SkipByMilliseconds(double offset);

    void SkipByFrames(int offset);

    void ScrubByFrames(int offset);

    void ScrubTo(double position);

    void SeekTo(double position);

    Task Close();

    /// <summary>
    /// Absolute position is read through a method, unlike Position and the durations, which are
    /// properties.
    /// </summary>
    double GetAbsolutePosition();
}
