/*
 * Box score row for practice events, keyed by PracticeEventBoxScoreId and scoped by league,
 * season, team and practice session. It names the player, fielder, catcher and runners on first,
 * second and third, with an integer Total. Unlike the game report results, it inherits from no
 * report data class.
 */
using LanvaLix.Baseball.Consolidated.Source;
using LanvaLix.Baseball.Practice;
using LanvaLix.Sport;

namespace LanvaLix.Baseball.Consolidated.Reports
{
    public class PracticeEventBoxScoreReportResult
    {
        public PracticeEventBoxScoreId Id { get; set; }
        public LeagueRef League { get; set; }
        public BasicMonikerRef Season { get; set; }
        public MonikerRef Team { get; set; }
        public PracticeSession Session { get; set; }
        public LineupEntry Player { get; set; }
        public LineupEntry Fielder { get; set; }
        public LineupEntry Catcher { get; set; }
        public LineupEntry On1B { get; set; }
        public LineupEntry On2B { get; set; }
        public LineupEntry On3B { get; set; }
        public int Total { get; set; }
    }
}
