/*
 * Enumerates isolation statistics with implicit values from None at 0; unlike the drive and post
 * enums, it adds Shot2Block and Shot3Block, which take 9 and 10.
 */
namespace LanvaLix.Basketball
{
    public enum FeedIsolationStatistic
    {
        None,
        TotalIsolations,
        PointsScored,
        Shot2Attempt,
        Shot2Made,
        Shot3Attempt,
        Shot3Made,
        Shot2Miss,
        Shot3Miss,
        Shot2Block,
        Shot3Block,
        /// <summary>
        /// FgAttempt is 11 here, two above its value in FeedDriveStatistic because of the two block
        /// members.
        /// </summary>
        FgAttempt,
        FgMade,
        FgMiss,
        Pass,
        Assist2Attempt,
        Assist2Made,
        Assist2Miss,
        Assist3Attempt,
        Assist3Made,
        Assist3Miss,
        AssistAttempt,
        AssistMade,
        AssistMiss,
        AssistPointsScored,
        PassToFoul,
        PassToTurnover,
        Block,
        Steal,
        OffensiveFoulCommitted,
        ShootingFoulDrawn,
        ShootingFoulPointsScored,
        Turnover,
    }
}
