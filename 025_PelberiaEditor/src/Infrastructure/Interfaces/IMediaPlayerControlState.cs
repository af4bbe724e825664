/*
 * Combines content size, playback rate and live-preview state with read-only positions, durations,
 * media states, a seeking flag and frame step length. It also adds parameterless events for
 * opening, ending, failure, state and duration changes. Position and Duration each have an
 * Absolute counterpart, so callers choose which scale they read.
 */
using Pelberia.Editor.Model.Playback;

namespace Pelberia.Editor.Infrastructure.Interfaces
{
    public interface IMediaPlayerControlState : IMediaPlayerContentSize, IPlaybackRateState, ILivePreviewState
    {
        double AbsolutePosition { get; }
        double Position { get; }
        double Duration { get; }
        double AbsoluteDuration { get; }

        MediaState CurrentState { get; }
        /// <summary>
        /// RequestedState sits beside CurrentState, so both values can be read separately at any
        /// moment.
        /// </summary>
        MediaState RequestedState { get; }
        bool IsSeeking { get; }

        TimeSpan FrameStepDuration { get; }

        // Media event state changes
        event Action MediaOpened;
        event Action MediaEnded;
        event Action MediaEndedReverse;
        event Action MediaFailed;
        event Action StateChanged;
        event Action DurationChanged;
    }
}
