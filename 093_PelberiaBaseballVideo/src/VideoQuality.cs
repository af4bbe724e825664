/*
 * Five levels, Lowest through Highest, with implicit values 0 to 4.
 */
namespace Pelberia.Baseball.Video
{
    public enum VideoQuality
    {
        Lowest,
        Low,
        Medium,
        High,
        Highest
    }
}
