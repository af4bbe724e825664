/*
 * Enumerates drive statistics, counting up from None at 0 except where one member is pinned; the
 * order differs from the sibling enums, so equal names need not share values.
 */
namespace LanvaLix.Basketball
{
    public enum FeedDriveStatistic
    {
        None,
        TotalDrives,
        PointsScored,
        Shot2Attempt,
        Shot2Made,
        Shot3Attempt,
        /// <summary>
        /// Shot3Attempt comes before Shot2Miss here, which makes Shot2Miss 7 rather than 5 as in
        /// FeedChanceStatistic.
        /// </summary>
        Shot3Made,
        Shot2Miss,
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
        OtherPass,
        OtherPassPointsScored,
        Block,
        Steal,
        OffensiveFoulCommitted,
        DefensiveFoulDrawn,
        ShootingFoulDrawn,
        ShootingFoulPointsScored,
        BonusFoulDrawn,
        /// <summary>
        /// BonusFoulDrawn falls at 33 and this member is pinned at 35, so no member has 34;
        /// counting resumes from here, ending with FoulDrawnWithFtPointsScored at 47.
        /// </summary>
        OnBallDefenderFoulDrawn = 35,
        LowManDefenderFoulDrawn,
        NailDefenderFoulDrawn,
        Turnover,
        TurnoverOutOfBounds,
        DribbleThrough,
        DeadBall,
        Timeout,
        Violation,
        ViolationTurnover,
        IndirectOther,
        FoulDrawnWithFt,
        FoulDrawnWithFtPointsScored,
    }
}
