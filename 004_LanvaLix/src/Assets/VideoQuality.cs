/*
 * Pairs a numeric quality value with its resolution label string.
 */
namespace LanvaLix.Assets
{
    public class VideoQuality
    {
        public int Quality { get; set; }
        public string Resolution { get; set; }
    }
}
