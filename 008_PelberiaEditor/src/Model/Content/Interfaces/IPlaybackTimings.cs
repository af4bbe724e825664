/*
 * Optional trim and start/end times, together with a separate computed range on top of the
 * inherited playback start and end.
 */
namespace Pelberia.Editor.Model.Content.Interfaces;

public interface IPlaybackTimings : IPlaybackRange
{
    ulong? TrimInTime { get; }
    ulong? TrimOutTime { get; }
    ulong? StartTime { get; }
    ulong? EndTime { get; }

    ulong GetPlaybackRangeStartTime();
    ulong GetPlaybackRangeEndTime();
}
