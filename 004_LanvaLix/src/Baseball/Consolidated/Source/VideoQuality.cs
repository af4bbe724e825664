/*
 * Lists video quality tiers from Ultra 1 down to Low 4, with zero named Unknow.
 */
namespace LanvaLix.Baseball.Consolidated.Source
{
    public enum VideoQuality
    {
        Unknow = 0,
        Ultra = 1,
        High = 2,
        Medium = 3,
        Low = 4,
    }
}
