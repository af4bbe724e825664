/*
 * Closeout report for one shot region: total and scoring closeouts with their points, and shot
 * outcomes split into two-point, three-point and combined counts. It also counts fouls drawn with
 * free throws, turnovers and passes, then Assist counters split the same way, plus assist fouls
 * and assist turnovers. The attribute only silences naming warnings.
 */
using System.Diagnostics.CodeAnalysis;

namespace LanvaLix.Basketball {

    [SuppressMessage("ReSharper", "InconsistentNaming", Justification = "Following Backoffice Enum naming")]
    public class CloseoutFeedEventReport : FeedEventReport {
        public string ShotRegion { get; set; }

        /// <summary>
        /// Nothing here checks ScoringCloseouts against TotalCloseouts: 10 closeouts with 4 scoring
        /// are simply stored as 10 and 4.
        /// </summary>
        public uint TotalCloseouts { get; set; }
        public uint PointsScored { get; set; }
        public uint ScoringCloseouts { get; set; }
        public uint ScoringPointsScored { get; set; }
        public uint Shot2Attempt { get; set; }
        public uint Shot2Made { get; set; }
        public uint Shot2Miss { get; set; }
        public uint Shot2PointsScored { get; set; }
        public uint Shot3Attempt { get; set; }
        public uint Shot3Made { get; set; }
        public uint Shot3Miss { get; set; }
        public uint Shot3PointsScored { get; set; }
        public uint FgAttempt { get; set; }
        public uint FgMade { get; set; }
        public uint FgMiss { get; set; }
        public uint FoulDrawnWithFt { get; set; }
        public uint FoulDrawnWithFtPointsScored { get; set; }
        public uint Turnover { get; set; }
        public uint Pass { get; set; }
        public uint Assist2Attempt { get; set; }
        public uint Assist2Made { get; set; }
        public uint Assist2Miss { get; set; }
        public uint Assist2PointsScored { get; set; }
        public uint Assist3Attempt { get; set; }
        public uint Assist3Made { get; set; }
        public uint Assist3Miss { get; set; }
        public uint Assist3PointsScored { get; set; }
        /// <summary>
        /// The combined Assist counters are stored values and are not computed from the 2 and 3
        /// variants, so writers must fill both sets consistently.
        /// </summary>
        public uint AssistAttempt { get; set; }
        public uint AssistMade { get; set; }
        public uint AssistMiss { get; set; }
        public uint AssistPointsScored { get; set; }
        public uint AssistFoul { get; set; }
        public uint AssistTurnover { get; set; }
    }

}
