/*
 * Ball-in-play report row: the values inherited from BipReportData plus league, season,
 * competition, team, game and lineup-entry keys, split by pitch result and kind.
 */
using LanvaLix.Baseball.Consolidated.Source;

namespace LanvaLix.Baseball.Consolidated.Reports
{
    public class BipReportResult : BipReportData
    {
        public PitchReportId Id { get; set; }
        public LeagueRef League { get; set; }
        public BasicMonikerRef Season { get; set; }
        public CompetitionRef Competition { get; set; }
        public MonikerRef Team { get; set; }
        public GameRef Game { get; set; }
        public LineupEntry Player { get; set; }
        public PitchResult Type { get; set; }
        public PitchKind Kind { get; set; }
        /// <summary>
        /// Nullable, so a missing average stays distinct from zero.
        /// </summary>
        public double? AverageSpeed { get; set; }
    }
}
