/*
 * One team's row in an adjusted leaderboard: an optional rank, net points per possession, then
 * offensive and defensive versions of points per possession, field goal and effective field goal
 * percentage, shot quality, and three-point, turnover and free throw percentages. Every figure,
 * rank included, is nullable.
 */
namespace LanvaLix.Basketball
{
    public class TeamAdjustedLeaderboardsRecord
    {
        public Sport.TeamRef Team { get; set; }
        public int? Rank { get; set; }
        public double? NetPointsPerPossession { get; set; }
        public double? OffensivePointsPerPossession { get; set; }
        public double? DefensivePointsPerPossession { get; set; }
        public double? OffensiveFgPercent { get; set; }
        public double? DefensiveFgPercent { get; set; }
        public double? OffensiveFgPercentEffective { get; set; }
        public double? DefensiveFgPercentEffective { get; set; }
        public double? OffensiveShotQuality { get; set; }
        public double? DefensiveShotQuality { get; set; }
        public double? Offensive3PointsPercent { get; set; }
        public double? Defensive3PointsPercent { get; set; }
        public double? OffensiveTurnoverPercent { get; set; }
        public double? DefensiveTurnoverPercent { get; set; }
        public double? OffensiveFtPercent { get; set; }
        public double? DefensiveFtPercent { get; set; }
    }
}
