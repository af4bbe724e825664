/*
 * Holds cached flags and millisecond durations as two arrays; nothing here keeps their lengths
 * equal.
 */
namespace Pelberia.VideoPlayer.Core
{
    public class CachedSegmentsStatus
    {
        public bool[] IsCached { get; set; }

        public double[] DurationMs { get; set; }
    }
}
