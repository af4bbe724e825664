/*
 * Chance report for one shot region that totals chances and how they ended: two- and three-point
 * shots, combined field goals, fouls drawn with free throws, defensive fouls drawn and turnovers.
 * The attribute only silences naming warnings.
 */
using System.Diagnostics.CodeAnalysis;

namespace LanvaLix.Basketball {

    [SuppressMessage("ReSharper", "InconsistentNaming", Justification = "Following Backoffice Enum naming")]
    public class ChanceFeedEventReport : FeedEventReport {
        public string ShotRegion { get; set; }

        /// <summary>
        /// All counters are unsigned, and nothing here ties Shot2Made and Shot2Miss to
        /// Shot2Attempt, so a writer filling 3 made and 2 missed must also set 5 attempted.
        /// </summary>
        public uint TotalChances { get; set; }
        public uint PointsScored { get; set; }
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
        public uint DefensiveFoulDrawn { get; set; }
        public uint Turnover { get; set; }
    }


}
