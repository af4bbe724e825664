/*
 * Holds the string constants for the built-in custom reports: one key and one display name per
 * report, and the names of the tag placeholders inside each report. These are const, so their
 * values are copied into calling code at compile time, and a change takes effect only after
 * callers are rebuilt. The default parameter in
 * IOverallReportTagsPlaceholderFactory.CreateOverallOffense is fixed the same way.
 */
namespace TelvaRia.Core.Services.Tags.BuiltinReports;

public static class CustomReportConstants
{
    /// <summary>
    /// nameof makes each key equal to its own identifier; for example, HalfCourtSummary holds the
    /// string "HalfCourtSummary". Renaming a member therefore also changes the key value.
    /// </summary>
    public static class ReportKeys
    {
        public const string HalfCourtSummary = nameof(HalfCourtSummary);
        public const string PlayTypesSummary = nameof(PlayTypesSummary);
        public const string PlayTypesExtended = nameof(PlayTypesExtended);
        public const string CumulativeBoxScore = nameof(CumulativeBoxScore);
        public const string Lineups = nameof(Lineups);
        public const string Games = nameof(Games);
    }

    /// <summary>
    /// Display titles, which contain spaces, unlike the keys; Overall has no matching entry in
    /// ReportKeys.
    /// </summary>
    public static class ReportNames
    {
        public const string HalfCourtSummary = "Half Court Summary";
        public const string Overall = "Overall";
        public const string PlayTypesSummary = "Play Types Summary";
        public const string PlayTypesExtended = "Play Types Extended";
        public const string CumulativeBoxScore = "Cumulative Box Score";
        public const string Lineups = "Lineups";
        public const string Games = "Games";
    }

    /// <summary>
    /// Main here, and in ReportsGames and ReportsLineups, holds the same text as the matching
    /// ReportNames entry.
    /// </summary>
    public static class ReportsCumulativeBoxScore
    {
        public const string Main = "Cumulative Box Score";
        public const string NonPossessionsFreeThrows = "Non Possessions Free Throws";
    }
    
    public static class ReportsGames
    {
        public const string Main = "Games";
    }
    
    /// <summary>
    /// Twelve names, one for each Create method of IHalfCourtPlaceholderFactory; two of those
    /// methods drop the All prefix.
    /// </summary>
    public static class ReportsHalfCourtSummary
    {
        public const string AroundBasket = "Around Basket (Not Post-Up)";
        public const string JumpShots = "Jump Shots";
        public const string LongJumpShots = "Long (3 point) Jump Shots";
        public const string MediumJumpShots = "Medium (17' to 3 point line) Jump Shots";
        public const string ShortJumpShots = "Short (<17') Jump Shots";
        public const string PostUps = "Post-Ups";
        public const string Runner = "Runner";
        public const string CatchAndShoot = "Catch and Shoot";
        public const string GuardedCatchAndShoot = "Guarded - Catch and Shoot";
        public const string UnguardedCatchAndShoot = "Unguarded - Catch and Shoot";
        public const string AllEarlyJumpShots = "All Early Jump Shots";
        public const string AllJumpShotsOffDribble = "All Jump Shots off the Dribble";
    }

    
    public static class ReportsLineups
    {
        public const string Main = "Lineups";
    }
    
    /// <summary>
    /// Nine names, one for each Create method of IOverallReportTagsPlaceholderFactory.
    /// </summary>
    public static class ReportsOverall
    {
        public const string AfterTimeOut = "After Time Out - Half Court";
        public const string OutOfBoundsEnd = "Out of Bounds (End) - Half Court";
        public const string OutOfBoundsSide = "Out of Bounds (Side) - Half Court";
        public const string OverallHalfCourt = "Overall Half Court";
        /// <summary>
        /// "Overall" is the same text as ReportNames.Overall.
        /// </summary>
        public const string OverallOffense = "Overall";
        /// <summary>
        /// Same text as ReportsPlayTypesSummary.Transition, so a comparison by name alone cannot
        /// tell the two apart.
        /// </summary>
        public const string Transition = "Transition";
        public const string AgainstManHalfCourt = "Against Man - Half Court";
        public const string AgainstZoneHalfCourt = "Against Zone - Half Court";
        public const string PressOffenseHalfCourt = "Against Press";
    }
    
    /// <summary>
    /// Eight names, one for each same-named Create method of
    /// IPlayTypesExtendedTagsPlaceholderFactory.
    /// </summary>
    public static class ReportsPlayTypesExtended
    {
        public const string IsolationIncludingPasses = "Isolation Including Passes";
        public const string PickAndRollIncludingPasses = "Pick And Roll Including Passes";
        public const string PostUpsIncludingPasses = "Post-Ups Including Passes";
        public const string ISODefenseCommits = "ISO - Defense Commits";
        public const string PAndRBHDefenseCommits = "P&R BH - Defense Commits";
        public const string PostUpDefenseCommits = "Post-Up - Defense Commits ";
        public const string PAndRBHTraps = "P&R BH - Traps";
        public const string PostUpHardDouble = "Post-Up - Hard Double";
    }
    
    /// <summary>
    /// Eleven names, one for each Create method of IPlayTypesOverallPlaceholderFactory; some method
    /// names differ slightly, for example BallHandler and CreatePandRBallHandler.
    /// </summary>
    public static class ReportsPlayTypesSummary
    {
        public const string BallHandler = "P&R Ball Handler";
        public const string SpotUp = "Spot Up";
        public const string Transition = "Transition";
        public const string OffensiveRebound = "Offensive Rebounds (Put Backs)";
        public const string PAndRRollMan = "P&R Roll Man";
        public const string OffScreen = "Off Screen";
        public const string HandOff = "Hand Off";
        public const string Cut = "Cut";
        public const string Miscellaneous = "Miscellaneous";
        public const string PostUp = "Post-Up";
        public const string Isolation = "Isolation";
    }
}
