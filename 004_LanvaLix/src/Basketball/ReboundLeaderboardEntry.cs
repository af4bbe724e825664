/*
 * Abstract base for the team and player rebound leaderboard rows. It ranks rebound opportunities,
 * rebound share, and average per-player counts of contesting, boxing out, leaking out,
 * WentForOreb, getting back and crashing.
 */
namespace LanvaLix.Basketball
{
	public abstract class ReboundLeaderboardEntry : LeaderboardEntry
	{
		/// <summary>
		/// Only this ranking holds a uint count. Every other ranking here uses a nullable double.
		/// </summary>
		public RankingValues<uint> TeamReboundsOpportunitiesRanking { get; set; }
		public RankingValues<double?> TeamReboundsOpportunitiesPercentTimeRanking { get; set;}
		public RankingValues<double?> TeamReboundsPercentRanking { get; set;}
		public RankingValues<double?> AverageDefPlayerContestedCountRanking { get; set;}
		public RankingValues<double?> AverageOffPlayerContestedCountRanking { get; set;}
		public RankingValues<double?> AveragePlayerBoxingOutCountRanking { get; set;}
		public RankingValues<double?> AveragePlayerLeakingOutCountRanking { get; set;}
		public RankingValues<double?> AveragePlayerWentForOrebCountRanking { get; set;}
		public RankingValues<double?> AveragePlayerGettingBackCountRanking { get; set;}
		public RankingValues<double?> AveragePlayerCrashingCountRanking { get; set;}
	}
}
