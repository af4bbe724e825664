/*
 * Enumerates chance statistics; with no explicit values, None is 0 and each later member is one
 * more, so Shot2Miss is 5.
 */
namespace LanvaLix.Basketball
{
    public enum FeedChanceStatistic
    {
        None,
        TotalChances,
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
        FoulDrawnWithFt,
        FoulDrawnWithFtPointsScored,
        Turnover,
        DefensiveFoulDrawn,
    }
}
