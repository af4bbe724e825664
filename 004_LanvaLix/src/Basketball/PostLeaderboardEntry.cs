/*
 * Abstract base for the team and player post-up leaderboard rows. Each post outcome (layup or
 * dunk, hook or turnaround, jumper, 2- or 3-point assist attempt, foul, turnover) gets a
 * PercentTime ranking, and most also get a PointsPerPossession ranking.
 */
namespace LanvaLix.Basketball
{
	public abstract class PostLeaderboardEntry : LeaderboardEntry
	{
		/// <summary>
		/// Only this ranking ranks a uint count. Every other ranking here holds a nullable double.
		/// </summary>
		public RankingValues<uint> TotalPostsRanking { get; set; }
		public RankingValues<double?> PercentTimeRanking { get; set; }
		public RankingValues<double?> PointsPerPossessionRanking { get; set; }
		public RankingValues<double?> LayupDunkPercentTimeRanking { get; set; }
		public RankingValues<double?> LayupDunkPointsPerPossessionRanking { get; set; }
		public RankingValues<double?> HookTurnaroundPercentTimeRanking { get; set; }
		public RankingValues<double?> HookTurnaroundPointsPerPossessionRanking { get; set; }
		public RankingValues<double?> JumperPercentTimeRanking { get; set; }
		public RankingValues<double?> JumperPointsPerPossessionRanking { get; set; }
		public RankingValues<double?> Assist2AttemptPercentTimeRanking { get; set; }
		public RankingValues<double?> Assist2AttemptPointsPerPossessionRanking { get; set; }
		public RankingValues<double?> Assist3AttemptPercentTimeRanking { get; set; }
		public RankingValues<double?> Assist3AttemptPointsPerPossessionRanking { get; set; }
		public RankingValues<double?> FoulPercentTimeRanking { get; set; }
		public RankingValues<double?> FoulPointsPerPossessionRanking { get; set; }
		/// <summary>
		/// Turnover has a PercentTime ranking but no PointsPerPossession counterpart, unlike every
		/// other outcome listed above.
		/// </summary>
		public RankingValues<double?> TurnoverPercentTimeRanking { get; set; }
	}
}
