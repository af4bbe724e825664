/*
 * Computes a segment's end time as its start time plus its duration.
 */
using LanvaLix;
using LanvaLix.Editor;

namespace Pelberia.Editor;

public static class ApiExtensions
{
    public static ulong GetSegmentEndTime(this Mp4SegmentSettings segment)
    {
        return segment.SegmentStartTime + segment.Duration;
    }
}
