/*
 * Translates marker direction between the player's enum and the timeline's enum both ways, keeping
 * Both, Forward and Backwards paired by name.
 */
using Pelberia.Editor.Model.Playback;
using Pelberia.VideoPlayer.Core;

using System;

namespace Pelberia.Editor.View.Media
{
    public static class VideoTimelineMarkerExtensions
    {
        #region Methods

        /// <summary>
        /// Feeds VideoPlayerExtensions.AsAbstract; an unmapped value, for example an undefined
        /// number cast to the enum, throws ArgumentOutOfRangeException rather than defaulting to
        /// Both.
        /// </summary>
        public static VideoTimelineMarkerDirection ToTimelineMarkerDirection(this VideoPlayerTimeMarkerDirection playerDirection)
            => playerDirection switch
            {
                VideoPlayerTimeMarkerDirection.Both => VideoTimelineMarkerDirection.Both,
                VideoPlayerTimeMarkerDirection.Forward => VideoTimelineMarkerDirection.Forward,
                VideoPlayerTimeMarkerDirection.Backwards => VideoTimelineMarkerDirection.Backwards,
                _ => throw new ArgumentOutOfRangeException(nameof(playerDirection), playerDirection, null)
            };

        /// <summary>
        /// The inverse of the mapping above, so converting Forward to the timeline and back gives
        /// Forward again; unmapped values throw the same way.
        /// </summary>
        public static VideoPlayerTimeMarkerDirection ToPlayerMarkerDirection(this VideoTimelineMarkerDirection timelineDirection)
            => timelineDirection switch
            {
                VideoTimelineMarkerDirection.Both => VideoPlayerTimeMarkerDirection.Both,
                VideoTimelineMarkerDirection.Forward => VideoPlayerTimeMarkerDirection.Forward,
                VideoTimelineMarkerDirection.Backwards => VideoPlayerTimeMarkerDirection.Backwards,
                _ => throw new ArgumentOutOfRangeException(nameof(timelineDirection), timelineDirection, null)
            };

        #endregion
    }
}
