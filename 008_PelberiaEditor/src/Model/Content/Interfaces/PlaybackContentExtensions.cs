/*
 * Helpers on playback content that look up a range trimming by kind, test for trims, and compute
 * where condensed playback should start late. GetCondensePlaybackPositions uses HasTrims to return
 * early. It then reads the playback range from IPlaybackTimings when the content implements it,
 * and the plain playback start and end times otherwise.
 */
using System;
using System.Linq;
using Pelberia.Editor.Model.Playback;
using Pelberia.Client.Media;

namespace Pelberia.Editor.Model.Content.Interfaces
{

    public static class PlaybackContentExtensions
    {
        /// <summary>
        /// This is the floor for the start-late offset: shorter options are raised to three
        /// seconds.
        /// </summary>
        private static readonly TimeSpan MinimumCondensedVal = TimeSpan.FromSeconds(3);

        public static TrimmingBase? GetTrimming(this IPlaybackContent content, PlayRangeTrimming.RangeType type)
        {
            // Returns the first PlayRangeTrimming of the requested type, or null when none
            // matches.
            return content.GetTrimmings().OfType<PlayRangeTrimming>().FirstOrDefault(t => t.Type == type);
        }

        public static void GetCondensePlaybackPositions(this IPlaybackContent content, TimeSpan startLateOption, out TimeSpan startLatePosition, bool relativeToStartTime = false)
        {
            // Zero is the result for trimmed content and for content without an end time.
            startLatePosition = TimeSpan.Zero;
            if (content.HasTrims()) return;

            TimeSpan? contentStart;
            TimeSpan? contentEnd;

            if (content is IPlaybackTimings timings)
            {
                contentStart = timings.GetPlaybackRangeStartTime().ToTimeInMilliseconds();
                contentEnd = timings.GetPlaybackRangeEndTime().ToTimeInMilliseconds();
            }
            else
            {
                contentStart = content.GetPlaybackStartTime().ToTimeInMilliseconds();
                contentEnd = content.GetPlaybackEndTime().ToTimeInMilliseconds();
            }

            if (!contentEnd.HasValue) return;
            startLateOption = TimeExtensions.Max(startLateOption, MinimumCondensedVal);
            // The option is subtracted from the end, with the start (or zero) passed as the limit.
            // Example: with end 60 s and start 10 s, a 1 s option is raised to 3 s, which gives 57
            // s when the limit does not apply, or 47 s when relativeToStartTime is set.
            startLatePosition = contentEnd.Value.LimitedSubtract(startLateOption, contentStart ?? TimeSpan.Zero);

            if (relativeToStartTime && contentStart.HasValue)
            {
                startLatePosition -= contentStart.Value;
            }
        }

        public static bool HasTrims(this IPlaybackContent content)
        {
            // False for content that does not implement IPlaybackTimings.
            return content is IPlaybackTimings timings
                   && (timings.HasTrimIn() || timings.HasTrimOut());
        }
    }
}
