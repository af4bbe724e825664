/*
 * Playback timings for a slide clip: start is always 0, and for a group clip the end comes from
 * the group duration instead of the base timing.
 */
using Pelberia.Data;

namespace Pelberia.Editor.Infrastructure.Content;

public class SlidePlaybackRangeTimings(CustomerClipState data) : DirectPlaybackTimings(data)
{
    public override ulong? StartTime => null;

    /// <summary>
    /// A group with no duration reports 0, not null; IsDurationSet tells these two cases apart.
    /// </summary>
    public override ulong? EndTime
    {
        get
        {
            if (Data.Data.CustomerClip.IsGroup)
            {
                return Data.Data.CustomerClip.GroupDuration.GetValueOrDefault();
            }
            return base.EndTime;
        }
    }

    public override ulong GetPlaybackStartTime() => 0;

    public override ulong GetPlaybackEndTime() => EndTime ?? 0;

    public bool IsDurationSet()
    {
        if (Data.Data.CustomerClip.IsGroup)
        {
            return Data.Data.CustomerClip.GroupDuration != null;
        }
        return EndTime != null;
    }
}
