/*
 * Watch stats for clips: a total, an optional watched percent, and not-seen, partial and seen
 * counts.
 */
namespace LanvaLix.Editor
{
    public sealed class ClipStats
    {
        public uint Count { get; set; }
        public decimal? WatchedPercent { get; set; }
        public uint NotSeen { get; set; }
        public uint Partial { get; set; }
        public uint Seen { get; set; }
    }
}
