/*
 * Converts the video player's time markers into the editor's timeline markers and recognises
 * auto-pause markers by their id.
 */
using Pelberia.Editor.Model.Playback;
using Pelberia.VideoPlayer.Core;

using System;

namespace Pelberia.Editor.View.Media
{
    public static class VideoPlayerExtensions
    {
        #region Methods

        public static VideoTimelineMarker AsAbstract(this VideoPlayerTimeMarker m)
        {
            var am = new VideoTimelineMarker();
            // The player marker's Id becomes the timeline marker's Type.
            am.Type = m.Id;
            am.Time = m.Time;
            am.PauseWhenHit = m.PauseWhenHit;
            am.IsActive = m.IsActive;
            am.Direction = m.Direction.ToTimelineMarkerDirection();
            return am;
        }

        /// <summary>
        /// Case-sensitive ordinal prefix test, so "autopause_" does not match.
        /// </summary>
        public static bool IsAutoPauseMarker(this VideoPlayerTimeMarker marker)
            => marker.Id.StartsWith("AutoPause_", StringComparison.Ordinal);

        #endregion
    }
}
