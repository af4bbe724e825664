/*
 * Shifts the inherited clip times onto a clip-relative scale when the stored start time is
 * non-zero. On read, that offset is subtracted, clamped at 0, and GetAdjustedTimeForSet adds it
 * back. OverrideDuration lets the end time be computed from the start plus a known duration
 * instead of the stored end.
 */
using Pelberia.Data;

namespace Pelberia.Editor.Infrastructure.Content
{
    public class MediaClipPlaybackTimings : DirectPlaybackTimings
    {
        private ulong? _realDuration;

        public MediaClipPlaybackTimings(CustomerClipState data)
            : base(data)
        {
        }

        /// <summary>
        /// If the timing is non zero we are dealing with mixed-content content
        /// </summary>
        private bool HlsTiming => base.StartTime.GetValueOrDefault() != 0;

        public override ulong? StartTime => GetAdjustedTime(base.StartTime);

        /// <summary>
        /// Under an offset the adjusted StartTime is 0, so with a duration override the end equals
        /// that duration.
        /// </summary>
        public override ulong? EndTime => _realDuration.HasValue
            ? StartTime.GetValueOrDefault() + _realDuration.Value
            : GetAdjustedTime(base.EndTime);

        public override ulong? TrimInTime => GetAdjustedTime(base.TrimInTime);

        public override ulong? TrimOutTime => GetAdjustedTime(base.TrimOutTime);

        public ulong? GetAdjustedTimeForSet(ulong? time)
        {
            return GetAdjustedTime(time, true);
        }
        
        private ulong? GetAdjustedTime(ulong? time, bool set = false)
        {
            if (time == null)
            {
                return null;
            }

            var startTime = base.StartTime ?? 0;

            if (!HlsTiming)
            {
                return time;
            }

            if (set)
            {
                return time + startTime;
            }

            // Example: with offset 10000, a stored trim-in of 12000 reads as 2000, and
            // GetAdjustedTimeForSet(2000) gives 12000. Times at or before the offset read as 0.
            if (startTime >= time)
            {
                return 0;
            }

            return time - startTime;
        }

        public void OverrideDuration(ulong? realDuration)
        {
            _realDuration = realDuration;
        }
    }
}
