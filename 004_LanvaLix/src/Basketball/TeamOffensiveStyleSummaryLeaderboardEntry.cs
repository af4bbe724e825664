/*
 * Team offensive summary leaderboard row. It uses uint rankings for points by source, and nullable
 * double rankings for shooting, assist, turnover and rebound rates.
 */
namespace LanvaLix.Basketball
{
	public class TeamOffensiveStyleSummaryLeaderboardEntry : LeaderboardEntry
	{
		public RankingValues<uint> PointsScoredRanking { get; set; }
		public RankingValues<uint> FirstChanceTotalChancesRanking { get; set; }
		public RankingValues<double?> FgPercentageEffectiveRanking { get; set; }
		public RankingValues<double?> PointsPerShotRanking { get; set; }
		public RankingValues<uint> TransitionPointsScoredRanking { get; set; }
		public RankingValues<uint> PaintPointsScoredRanking { get; set; }
		/// <summary>
		/// OffTurnoverPointsScoredRanking has no counterpart in the defensive summary, which ranks
		/// LiveBallTurnoversForcedPercentTime instead.
		/// </summary>
		public RankingValues<uint> OffTurnoverPointsScoredRanking { get; set; }
		public RankingValues<uint> SecondChancePointsScoredRanking { get; set; }
		public RankingValues<double?> AssistPercentRanking { get; set; }
		public RankingValues<double?> TurnoverPercentRanking { get; set; }
		public RankingValues<double?> TeamReboundsPercentRanking { get; set; }
		public RankingValues<double?> SummaryTeamReboundsPercentRanking { get; set; }
	}
}
