/*
 * Derives durations and offsets from playback ranges held as unsigned values. Relative values are
 * measured from the playback range start when the range implements IPlaybackTimings, and from zero
 * otherwise. The cut-based helpers read the Cut trimming returned by GetTrimming and return 0 when
 * there is none.
 */
using Pelberia.Editor.Model.Playback;

namespace Pelberia.Editor.Model.Content.Interfaces
{
    public static class PlaybackRangeExtensions
    {
        public static ulong GetPlaybackDuration(this IPlaybackRange range)
        {
            var end = range.GetPlaybackEndTime();
            var start = range.GetPlaybackStartTime();

            // The values are ulong, so an inverted range would wrap around on subtraction; it is
            // reported as zero instead.
            if (start > end)
            {
                return 0;
            }

            return end - start;
        }

        public static bool HasPlaybackRange(this IPlaybackRange range)
        {
            // True whenever the two ends differ, including an inverted range whose duration is
            // reported as zero.
            return range.GetPlaybackEndTime() != range.GetPlaybackStartTime();
        }

        public static ulong GetRelativePlaybackStartTime(this IPlaybackRange range)
        {
            // Gives the offset of the playback start from the range start; for example, a start of
            // 5000 and a range start of 2000 give 3000.
            if (range is IPlaybackTimings timings)
            {
                return timings.GetPlaybackStartTime() - timings.GetPlaybackRangeStartTime();
            }

            return 0;
        }

        public static ulong GetRelativePlaybackEndTime(this IPlaybackRange range)
        {
            if (range is IPlaybackTimings timings)
            {
                return timings.GetPlaybackEndTime() - timings.GetPlaybackRangeStartTime();
            }

            // Without timings, the relative end is the playback duration, which is end minus
            // start, or 0 if the range is inverted.
            return range.GetPlaybackDuration();
        }

        public static ulong GetRelativeStartTime(this IPlaybackContent content)
        {
            var trimming = content.GetTrimming(PlayRangeTrimming.RangeType.Cut);
            if (trimming == null)
            {
                return 0;
            }

            if (content is IPlaybackTimings timings)
            {
                // A missing cut start counts as the range start, so the offset is 0.
                return trimming.Start.GetValueOrDefault(timings.GetPlaybackRangeStartTime()) - timings.GetPlaybackRangeStartTime();
            }

            // Without timings, the cut start is already the offset, and a missing start gives 0.
            return trimming.Start.GetValueOrDefault();
        }

        public static ulong GetRelativeEndTime(this IPlaybackContent content)
        {
            var trimming = content.GetTrimming(PlayRangeTrimming.RangeType.Cut);
            if (trimming == null)
            {
                return 0;
            }

            if (content is IPlaybackTimings timings)
            {
                return trimming.End.GetValueOrDefault() - timings.GetPlaybackRangeStartTime();
            }

            // Without timings, the cut end is returned as is, and a missing end gives 0.
            return trimming.End.GetValueOrDefault();
        }
    }
}
