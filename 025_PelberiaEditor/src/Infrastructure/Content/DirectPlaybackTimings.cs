/*
 * Exposes a customer clip's stored start, end and trim times as nullable values, and derives the
 * effective playback window from them. The two GetPlayback methods combine the four virtual time
 * properties and fall back to the clip bounds whenever a trim point lies outside them. The two
 * range methods return the bounds alone. All of these methods read through the virtual properties,
 * so a subclass that overrides them changes every derived result.
 */
using Pelberia.Data;
using Pelberia.Editor.Model.Content.Interfaces;
using Pelberia.Editor.Model.Extensions;
using LanvaLix.Editor;

namespace Pelberia.Editor.Infrastructure.Content
{
    public class DirectPlaybackTimings : IPlaybackTimings, IPlaybackRange
    {
        protected readonly CustomerClipState Data;

        public DirectPlaybackTimings(CustomerClipState data)
        {
            Data = data;
        }

        public virtual ulong? StartTime
        {
            get
            {
                var val = Data.Data.CustomerClip.Timings.SafeConvert(t => t.StartIn);
                // A stored zero is reported as null, meaning "not set", both here and in the other
                // three time properties.
                return val == 0 ? null : val;
            }
        }

        public virtual ulong? EndTime
        {
            get
            {
                var val = Data.Data.CustomerClip.Timings.SafeConvert(t => t.StartOut);
                return val == 0 ? null : val;
            }
        }

        public virtual ulong? TrimInTime
        {
            get
            {
                var val = Data.Data.CustomerClip.Timings.SafeConvert(t => t.TrimIn);
                return val == 0 ? null : val;
            }
        }

        public virtual ulong? TrimOutTime
        {
            get
            {
                var val = Data.Data.CustomerClip.Timings.SafeConvert(t => t.TrimOut);
                return val == 0 ? null : val;
            }
        }

        public virtual ulong GetPlaybackStartTime()
        {
            var startTime = StartTime ?? 0;

            if (TrimInTime != null)
            {
                // note if TrimInTime < StartTime then the selected playback range is assumed to be WHOLE clip
                if (TrimInTime < startTime)
                {
                    return startTime;
                }

                // A comparison with a null EndTime is false, so with no end time any trim-in at or
                // after the start is accepted. Example: with start 1000 and end 5000, trim-in 6000
                // returns 1000 and trim-in 2000 returns 2000.
                if (TrimInTime > EndTime && EndTime != null)
                {
                    return startTime;
                }

                return TrimInTime ?? startTime;
            }

            return startTime;
        }

        public virtual ulong GetPlaybackEndTime()
        {
            var endTime = EndTime ?? 0;

            if (TrimOutTime != null)
            {
                // note if TrimOutTime > EndTime then the selected playback range is assumed to be WHOLE clip
                if (TrimOutTime > endTime && EndTime != null)
                {
                    return endTime;
                }
                
                // note if TrimOutTime < StartTime then the selected playback range is assumed to be WHOLE clip
                if (TrimOutTime < StartTime)
                {
                    // With no end time, endTime is 0 and the check above is skipped, so the
                    // trim-out is returned unchanged unless it falls before StartTime.
                    return endTime;
                }


                return TrimOutTime ?? endTime;
            }

            return endTime;
        }

        /// <summary>
        /// Ignores trimming and reports the untrimmed clip bounds, or 0 when they are unset.
        /// </summary>
        public ulong GetPlaybackRangeStartTime()
        {
            return StartTime ?? 0;
        }

        public ulong GetPlaybackRangeEndTime()
        {
            return EndTime ?? 0;
        }
    }
}
