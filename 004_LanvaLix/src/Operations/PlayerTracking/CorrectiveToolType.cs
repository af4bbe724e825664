/*
 * Corrective tool kinds with implicit values from 0 in declaration order, so reordering members
 * changes their numbers.
 */
namespace LanvaLix.Operations.PlayerTracking
{
    public enum CorrectiveToolType
    {
        PlayerReId,
        PlayerLocate,
        BallLocate,
        BallPossession,
        ShotAttempt,
        TeamChance,
    }
}
