/*
 * Throwing report row built on ThrowingReportData and keyed by ThrowingReportId. It adds league,
 * season, competition, team and game context, the player and fielder, and the throw's trajectory,
 * type, target position and accuracy values.
 */
using LanvaLix.Baseball.Consolidated.Source;
using LanvaLix.Sport;

namespace LanvaLix.Baseball.Consolidated.Reports
{
    public class ThrowingReportResult : ThrowingReportData
    {
        public ThrowingReportId Id { get; set; }
        public LeagueRef League { get; set; }
        public BasicMonikerRef Season { get; set; }
        public CompetitionRef Competition { get; set; }
        public MonikerRef Team { get; set; }
        public GameRef Game { get; set; }
        public LineupEntry Player { get; set; }
        public LineupEntry Fielder { get; set; }
        public Trajectory Trajectory { get; set; }
        public ThrowType ThrowType { get; set; }
        public Source.Position ThrowToPosition { get; set; }
        public ThrowAccuracy ThrowAccuracy { get; set; }
        public ThrowAccuracy ThrowAccuracies { get; set; }
    }
}
