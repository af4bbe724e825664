/*
 * Settings for a game asset segment: game reference, duration, and segment and sequence start
 * times.
 */
using LanvaLix.Sport;

namespace LanvaLix.Editor
{
    public class HyperAssetSegmentSettings
    {
        public DocumentRef Game { get; set; }
        public uint Duration { get; set; }
        public ulong SegmentStartTime { get; set; }
        public uint SequenceStartTime { get; set; }
    }
}
