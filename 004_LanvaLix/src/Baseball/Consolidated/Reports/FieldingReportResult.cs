/*
 * Fielding report row: the values inherited from FieldingReportData plus grouping keys, batter and
 * fielder entries, pitch result and kind, and fielding effort, direction, type and hard-or-soft
 * split.
 */
using LanvaLix.Baseball.Consolidated.Source;
using LanvaLix.Sport;

namespace LanvaLix.Baseball.Consolidated.Reports
{
    public class FieldingReportResult : FieldingReportData
    {
        public FieldingReportId Id { get; set; }
        public LeagueRef League { get; set; }
        public BasicMonikerRef Season { get; set; }
        public CompetitionRef Competition { get; set; }
        public MonikerRef Team { get; set; }
        public GameRef Game { get; set; }
        public LineupEntry Player { get; set; }
        public LineupEntry Fielder { get; set; }
        /// <summary>
        /// Type here is a PitchResult, as in BipReportResult, while HittingReportResult uses
        /// PitchType.
        /// </summary>
        public PitchResult Type { get; set; }
        public PitchKind Kind { get; set; }
        public FieldingExtraEffort FieldingExtraEffort { get; set; }
        /// <summary>
        /// FieldingDirections and FieldingDirection share one enum type but are separate
        /// properties; setting one leaves the other unchanged.
        /// </summary>
        public FieldingDirection FieldingDirections { get; set; }
        public FieldingDirection FieldingDirection { get; set; }
        public FieldingType FieldingType { get; set; }
        public HardSoft HardSoft { get; set; }
    }
}
