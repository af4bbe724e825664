/*
 * One video placed at a millisecond position, stored unsigned so it cannot be negative.
 */
namespace LanvaLix.Baseball.Consolidated.Source
{
    public class VideoTrackSegment
    {
        public ulong PostitionMillis { get; set; }
        public VideoEntity Video { get; set; }
    }
}
