/*
 * Hitting report row: the values inherited from HittingReportData plus grouping keys, the batter,
 * pitch type and kind, and the batter's setup and swing traits.
 */
using LanvaLix.Baseball.Consolidated.Source;
using LanvaLix.Sport;

namespace LanvaLix.Baseball.Consolidated.Reports
{
    public class HittingReportResult : HittingReportData
    {
        public HittingReportId Id { get; set; }
        public LeagueRef League { get; set; }
        public BasicMonikerRef Season { get; set; }
        public CompetitionRef Competition { get; set; }
        public MonikerRef Team { get; set; }
        public GameRef Game { get; set; }
        public LineupEntry Player { get; set; }
        /// <summary>
        /// Type is a PitchType, unlike the PitchResult-typed Type of the ball-in-play and fielding
        /// rows.
        /// </summary>
        public PitchType Type { get; set; }
        public PitchKind Kind { get; set; }
        /// <summary>
        /// HandPosition through SwingType are independent values, one per batter trait.
        /// </summary>
        public HandPosition HandPosition { get; set; }
        public Stride Stride { get; set; }
        public BatterLegKick BatterLegKick { get; set; }
        public SwingType SwingType { get; set; }
    }
}
