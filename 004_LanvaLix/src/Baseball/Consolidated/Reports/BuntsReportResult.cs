/*
 * Bunt report row: the values inherited from BuntsReportData plus grouping keys from league down
 * to game.
 */
using LanvaLix.Baseball.Consolidated.Source;
using LanvaLix.Sport;

namespace LanvaLix.Baseball.Consolidated.Reports
{
    public class BuntsReportResult : BuntsReportData
    {
        public BuntsReportId Id { get; set; }
        public LeagueRef League { get; set; }
        public BasicMonikerRef Season { get; set; }
        public CompetitionRef Competition { get; set; }
        public MonikerRef Team { get; set; }
        public GameRef Game { get; set; }
        public LineupEntry Player { get; set; }
        /// <summary>
        /// Fielder is a second LineupEntry, set separately from Player.
        /// </summary>
        public LineupEntry Fielder { get; set; }
    }
}
