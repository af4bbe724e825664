/*
 * Enumerates defensive count statistics with implicit values: None is 0, TotalChances 1, and
 * StoppedPost, the last member, 18. Adding a member anywhere but the end renumbers those after it.
 */
namespace LanvaLix.Basketball
{
    public enum FeedDefensiveCountStatistic
    {
        None,
        TotalChances,
        HelpedByStunting,
        HelpedByTrapping,
        HelpedByDigging,
        HelpedByLoadingUp,
        HelpedByZoningUp,
        Deflections,
        ChargesDrawn,
        Rotations,
        LiveBallTurnoversForced,
        DeadBallTurnovers,
        Blocks,
        FullCloseouts,
        FlyByCloseouts,
        StoppedDrive,
        StoppedPick,
        StoppedIsolation,
        StoppedPost
    }
}
