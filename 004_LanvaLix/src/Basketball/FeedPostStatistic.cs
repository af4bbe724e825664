/*
 * Enumerates post statistics with implicit values from None at 0; Shot2Miss follows Shot2Made
 * directly, as in the chance enum, rather than trailing both attempt types as in drives.
 */
namespace LanvaLix.Basketball
{
    public enum FeedPostStatistic
    {
        None,
        TotalPosts,
        PointsScored,
        Shot2Attempt,
        Shot2Made,
        Shot2Miss,
        Shot3Attempt,
        Shot3Made,
        Shot3Miss,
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
        DefensiveFoulDrawn,
        FoulDrawnWithFt,
        FoulDrawnWithFtPointsScored,
        /// <summary>
        /// OnBallDefenderFoulDrawn is 31 here by counting, whereas FeedDriveStatistic pins its
        /// member of the same name at 35.
        /// </summary>
        OnBallDefenderFoulDrawn,
        HelpDefenderFoulDrawn,
        Turnover,
        TurnoverOutOfBounds,
        DeadBall,
        Timeout,
        Violation,
        IndirectOther
    }
}
