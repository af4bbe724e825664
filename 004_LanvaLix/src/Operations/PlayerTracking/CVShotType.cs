/*
 * Shot attempt kinds whose numeric values equal the points at stake, 2 or 3.
 */
namespace LanvaLix.Operations.PlayerTracking
{
    public enum CVShotType
    {
        TwoPointAttempt = 2,
        ThreePointAttempt = 3
    }
}
