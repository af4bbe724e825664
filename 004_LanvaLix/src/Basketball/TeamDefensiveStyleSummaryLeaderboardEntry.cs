/*
 * Team defensive summary leaderboard row. It uses uint rankings for points and chances, and
 * nullable double rankings for shooting efficiency, blocks, fouls, rebounding and forced live-ball
 * turnovers.
 */
namespace LanvaLix.Basketball
{
	public class TeamDefensiveStyleSummaryLeaderboardEntry : LeaderboardEntry
	{
		public RankingValues<uint> PointsScoredRanking { get; set; }
		public RankingValues<uint> FirstChanceTotalChancesRanking { get; set; }
		public RankingValues<double?> FgPercentageEffectiveRanking { get; set; }
		public RankingValues<double?> PointsPerShotRanking { get; set; }
		public RankingValues<uint> TransitionPointsScoredRanking { get; set; }
		public RankingValues<uint> PaintPointsScoredRanking { get; set; }
		public RankingValues<uint> SecondChancePointsScoredRanking { get; set; }
		public RankingValues<double?> BlockedShotPercentRanking { get; set; }
		public RankingValues<double?> DefensiveFoulPercentRanking { get; set; }
		/// <summary>
		/// Rebound share is ranked twice, as TeamReboundsPercentRanking and
		/// SummaryTeamOpponentReboundsPercentRanking. The two are set independently.
		/// </summary>
		public RankingValues<double?> TeamReboundsPercentRanking { get; set; }
		public RankingValues<double?> LiveBallTurnoversForcedPercentTimeRanking { get; set; }
		public RankingValues<double?> SummaryTeamOpponentReboundsPercentRanking { get; set; }
	}
}
