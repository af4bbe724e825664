/*
 * Contract for playing a MediaTimelineDefinition across the IVideoPlayer instances in Players.
 * LoadTimeline installs the timeline. SeekTo, SeekBy, SkipFrames, Play and Pause take no index,
 * and each ByPlayer variant adds a player index. Position, sync state and playing state can be
 * read, and changes arrive through per-player events and timeline events.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Pelberia.VideoPlayer.Core
{
    public interface IMediaTimelineVideoPlayer
    {
        /// <summary>
        /// Gets atomically which item should auto play when the timeline is loaded. Is false if one player is true. Doesn't trigger an event.
        /// </summary>
        bool AutoPlay { get; set; }

        TimeSpan Position { get; }

        bool InSync { get; }

        bool IsPlaying { get; }

        event MultiViewLayoutChangedDelegate MultiViewLayoutChanged;

        List<IVideoPlayer> Players { get; }

        /// <summary>
        /// Returns a Task&lt;bool&gt;; tryMaintainPlayback defaults to false and
        /// initialTimelinePosition defaults to null.
        /// </summary>
        Task<bool> LoadTimeline(MediaTimelineDefinition timeline, bool tryMaintainPlayback = false, TimeSpan? initialTimelinePosition = null);

        /// <summary>
        /// Unlike the other seek methods, this one takes a MultiVideoPlayerSeekMode, which defaults
        /// to Timeline.
        /// </summary>
        void SeekToByPlayer(int playerIndex, TimeSpan time, MultiVideoPlayerSeekMode mode = MultiVideoPlayerSeekMode.Timeline, bool canAbortReads = false);

        void SeekByByPlayer(int playerIndex, TimeSpan time, bool canAbortReads = false);

        void SeekTo(TimeSpan position, bool canAbortReads = false);

        void SeekBy(TimeSpan amount, bool canAbortReads = false);

        void SkipFrames(int frames, bool canAbortReads = false);

        void SkipFramesByPlayer(int playerIndex, int frames, bool canAbortReads = false);

        void PlayByPlayer(int playerIndex);

        void PauseByPlayer(int playerIndex);

        void SetTrackByPlayer(int playerIndex, string trackId, bool autoload = true);

        void Play();

        void Pause();

        Task Close();

        event PositionChangedByPlayerDelegate PositionChangedByPlayer;

        event DurationChangedByPlayerDelegate DurationChangedByPlayer;

        event MediaTimelinePositionChangedByPlayerDelegate MediaTimelinePositionChangedByPlayer;

        event TimelinePositionChangedDelegate TimelinePositionChanged;

        /// <summary>
        /// A string-to-string function that the caller can replace.
        /// </summary>
        System.Func<String, String> ResolveAsset { get; set; }
    }
}
