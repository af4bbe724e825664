/*
 * Boxscore row of events with no report-data base class: it carries its own grouping keys, the
 * lineup entries involved and an integer Total.
 */
using LanvaLix.Baseball.Consolidated.Source;
using LanvaLix.Sport;

namespace LanvaLix.Baseball.Consolidated.Reports
{
    public class EventBoxscoreReportResult
    {
        public EventBoxscoreId Id{ get; set; }
        public LeagueRef League { get; set; }
        public BasicMonikerRef Season { get; set; }
        public CompetitionRef Competition { get; set; }
        public MonikerRef Team { get; set; }
        public GameRef Game { get; set; }
        public LineupEntry Player { get; set; }
        public LineupEntry Fielder { get; set; }
        public LineupEntry Catcher { get; set; }
        /// <summary>
        /// On1B to On3B hold lineup entries for first, second and third base; each is set
        /// independently of Player, Fielder and Catcher.
        /// </summary>
        public LineupEntry On1B { get; set; }
        public LineupEntry On2B { get; set; }
        public LineupEntry On3B { get; set; }
        public int Total { get; set; }
    }
}
