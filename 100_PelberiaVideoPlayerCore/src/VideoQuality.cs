/*
 * Quality tiers with ascending numeric values; IVideoPlayer passes them to its SelectVariant
 * callback.
 */
namespace Pelberia.VideoPlayer.Core
{
    public enum VideoQuality
    {
        Lowest = 0,
        Low = 1_000_000,
        Medium = 3_500_000,
        High = 8_000_000,
        Highest = 1_000_000_000
    }
}
