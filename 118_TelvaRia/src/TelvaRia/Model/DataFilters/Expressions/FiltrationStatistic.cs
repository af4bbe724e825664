/*
 * Statistic codes for filters. The full names carry explicit numbers, short report-column aliases
 * reuse those numbers, and Year stands alone at 37.
 */
namespace TelvaRia.Model.DataFilters.Expressions
{
    public enum FiltrationStatistic
    {
        None,

        Possessions = 1,

        PointsMade = 2,

        ShotMade = 3,

        ShotAttempt = 4,

        Shot2Made = 5,

        Shot2Attempt = 6,

        Shot3Made = 7,

        Shot3Attempt = 8,

        Fgattempt = 9,

        Fgmade = 10,

        Fttimes = 11,

        Ftattempt = 12,

        Ftmade = 13,

        Ftmiss = 14,

        Turnover = 15,

        ShotFoul = 16,

        PlusOne = 17,

        Score = 18,

        ShotMiss = 19,

        Shot2Miss = 20,

        Shot3Miss = 21,

        Assist = 22,

        Steal = 23,

        Block = 24,

        TotalRebound = 25,

        OffensiveRebound = 26,

        DefensiveRebound = 27,

        Foul = 28,

        /// <summary>
        /// The numbering skips 29 and 30, so the values do not form a dense range.
        /// </summary>
        BlockedFGAttempt = 31,

        Stolen = 32,

        /// <summary>
        /// The short names the report columns use (Poss, PPP, FGA, ...) for the statistics above.
        /// </summary>
        Poss = Possessions,
        /// <summary>
        /// Aliases share values with the full names, so PPP equals PointsMade (2). Enum.ToString on
        /// 2 may return either name.
        /// </summary>
        PPP = PointsMade,
        TO = Turnover,
        FGA = Fgattempt,
        FGM = Fgmade,
        FGMiss = ShotMiss,
        FG2A = Shot2Attempt,
        FG2M = Shot2Made,
        FG2Miss = Shot2Miss,
        FG3A = Shot3Attempt,
        FG3M = Shot3Made,
        FG3Miss = Shot3Miss,
        FTA = Ftattempt,
        FTM = Ftmade,
        FTMiss = Ftmiss,
        FGPlus = PlusOne,
        AST = Assist,
        STL = Steal,
        STLD = Stolen,
        BLK = Block,
        BLKD = BlockedFGAttempt,
        TRB = TotalRebound,
        ORB = OffensiveRebound,
        DRB = DefensiveRebound,
        FoulDrawn = Foul,

        /// <summary>
        /// The season (year) column of a game row: it links to the game's possessions.
        /// </summary>
        Year = 37,
    }
}
