/*
 * Player state for binding: durations and positions, transport flags, rate, live preview, media
 * state, frame step and playback end. It has a nullable stateful-pause query and media and marker
 * events, with change notification.
 */
using System.ComponentModel;
using Pelberia.Editor.Model.Playback;

namespace Pelberia.Editor.Services.Interfaces;

public interface IMediaPlayerStateProvider : INotifyPropertyChanged
{
    // Content
    double Duration { get; }

    /// <summary>
    /// Duration is offered both as a value and as an observable of doubles.
    /// </summary>
    IObservable<double> DurationObservable { get; }

    double Position { get; }
    double AbsolutePosition { get; }
    double AbsoluteDuration { get; }

    // Transport state
    bool IsPlaying { get; }

    /// <summary>
    /// HasMedia, IsSeeking, CanPlay and CanPause are read-only flags, notified through
    /// PropertyChanged.
    /// </summary>
    bool HasMedia { get; }
    bool IsSeeking { get; }

    bool CanPlay { get; }
    bool CanPause { get; }

    double PlaybackRate { get; }

    /// <summary>
    /// Live preview has separate active and available flags.
    /// </summary>
    bool IsLivePreviewActive { get; }
    bool IsLivePreviewAvailable { get; }

    MediaState MediaState { get; }
    
    TimeSpan FrameStepDuration { get; }

    bool IsPlaybackEnded { get; }

    /// <summary>
    /// Returns bool? rather than bool, so a third result exists, and it is a method while the other
    /// states are properties.
    /// </summary>
    bool? TryGetIsStatefulPause();

    /// <summary>
    /// The same media and marker events as the player control state and marker interfaces.
    /// </summary>
    event Action MediaOpened;
    event Action MediaEnded;
    event Action MediaEndedReverse;
    event Action<VideoTimelineMarker> MarkerHit;
}
