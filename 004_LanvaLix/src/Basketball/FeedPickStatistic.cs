/*
 * Enumerates pick statistics with implicit values counting from None at 0, with overall, screener
 * and other assist sets that each repeat the 2 and 3 attempt, made and miss members.
 */
namespace LanvaLix.Basketball
{
    public enum FeedPickStatistic
    {
        None,
        TotalPicks,
        PointsScored,
        Shot2Attempt,
        Shot2Made,
        Shot3Attempt,
        Shot3Made,
        Shot2Miss,
        Shot3Miss,
        FgAttempt,
        FgMade,
        FgMiss,
        Pass,
        PassToScreener,
        Assist2Attempt,
        Assist2Made,
        Assist2Miss,
        Assist3Attempt,
        Assist3Made,
        Assist3Miss,
        AssistAttempt,
        AssistMade,
        AssistMiss,
        ScreenerAssist2Attempt,
        ScreenerAssist2Made,
        ScreenerAssist2Miss,
        ScreenerAssist3Attempt,
        ScreenerAssist3Made,
        ScreenerAssist3Miss,
        OtherAssist2Attempt,
        OtherAssist2Made,
        OtherAssist2Miss,
        OtherAssist3Attempt,
        OtherAssist3Made,
        OtherAssist3Miss,
        /// <summary>
        /// Turnover is 35, after the three assist sets end at 34; FoulDrawnWithFtPointsScored
        /// closes the list at 39.
        /// </summary>
        Turnover,
        ScreenerFoul,
        ScreenerTurnover,
        FoulDrawnWithFt,
        FoulDrawnWithFtPointsScored,
    }
}
