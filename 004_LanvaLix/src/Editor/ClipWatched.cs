/*
 * Records how much of one clip was watched, as an unsigned percent.
 */
namespace LanvaLix.Editor
{
    public class ClipWatched
    {
        public string ClipId { get; set; }
        public uint WatchedPercent { get; set; }
    }
}
