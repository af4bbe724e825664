/*
 * Named quality levels with ascending numeric values, from zero for Lowest to one billion for
 * Highest.
 */
namespace Pelberia.Asset.DownloadClient
{
    public enum VideoQuality
    {
        Lowest = 0,
        Low = 1_000_000,
        Medium = 3_500_000,
        High = 8_000_000,
        Highest = 1_000_000_000,
    }
}
