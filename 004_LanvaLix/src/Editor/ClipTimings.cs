/*
 * Trim and start in and out points for a clip, held as integers.
 */
namespace LanvaLix.Editor
{
    public class ClipTimings
    {
        public int TrimIn { get; set; }
        public int TrimOut { get; set; }
        public int StartIn { get; set; }
        public int StartOut { get; set; }
    }
}
