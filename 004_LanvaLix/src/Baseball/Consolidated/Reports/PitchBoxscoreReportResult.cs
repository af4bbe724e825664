/*
 * Boxscore row of pitches with no base class: grouping keys, pitch type and kind, integer counters
 * for balls, strikes, swings, misses and chases, an average speed and a Total.
 */
using LanvaLix.Baseball.Consolidated.Source;
using LanvaLix.Sport;

namespace LanvaLix.Baseball.Consolidated.Reports
{
    public class PitchBoxscoreReportResult
    {
        public PitchBoxscoreId Id { get; set; }
        public LeagueRef League { get; set; }
        public BasicMonikerRef Season { get; set; }
        public CompetitionRef Competition { get; set; }
        public MonikerRef Team { get; set; }
        public GameRef Game { get; set; }
        public LineupEntry Player { get; set; }
        public PitchType Type { get; set; }
        public PitchKind Kind { get; set; }
        /// <summary>
        /// Ball, Strike, Swing, Miss and Chase are separate counters; none is computed from another
        /// here, nor Total from them.
        /// </summary>
        public int Ball { get; set; }
        public int Strike { get; set; }
        public int Swing { get; set; }
        public int Miss { get; set; }
        public int Chase { get; set; }
        /// <summary>
        /// Nullable, so an absent average stays distinct from zero.
        /// </summary>
        public double? AverageSpeed { get; set; }
        public int Total { get; set; }
    }
}
