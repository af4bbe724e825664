
/*
 * Ranks video quality from Ultra to Low; Unknow is the zero default.
 */
namespace Pelberia.Baseball.Model.Games
{
    public enum SegmentVideoQuality
    {
        Unknow,
        Ultra,
        High,
        Medium,
        Low
    }
}
