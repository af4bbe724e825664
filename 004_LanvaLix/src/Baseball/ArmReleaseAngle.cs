/*
 * Pitcher arm release angles, from over the top to submarine; Unknown is the default.
 */
namespace LanvaLix.Baseball
{
    public enum ArmReleaseAngle
    {
        Unknown,
        OverTheTop,
        ThreeQuarters,
        LowThreeQuarters,
        SideArm,
        Submarine
    }
}
