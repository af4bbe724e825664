/*
 * Visibility difficulty levels 0 to 2, from EasyToSpot up to Guessing.
 */
namespace LanvaLix.VideoAnalysis
{
    public enum Occlusion
    {
        EasyToSpot = 0,
        HardToSpot = 1,
        Guessing = 2
    }
}
