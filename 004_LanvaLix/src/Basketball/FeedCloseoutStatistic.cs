/*
 * Enumerates closeout statistics with implicit values from None at 0, so reordering or inserting a
 * member renumbers every member after it.
 */
namespace LanvaLix.Basketball
{
    public enum FeedCloseoutStatistic
    {
        None,
        TotalCloseouts,
        PointsScored,
        ScoringCloseouts,
        ScoringPointsScored,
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
        /// <summary>
        /// Pass is 17, and the Assist members after it run from 18 to 29.
        /// </summary>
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
        AssistFoul,
        AssistTurnover
    }
}
