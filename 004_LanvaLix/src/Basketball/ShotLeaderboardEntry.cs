/*
 * Abstract base for the team and player shot leaderboard rows. It holds raw shot counts as uints
 * and two nullable averages, followed by rankings of shot volume, shooting percentages and rates,
 * and assist and block shares.
 */
namespace LanvaLix.Basketball
{
	public abstract class ShotLeaderboardEntry : LeaderboardEntry
	{
		public uint PointsScored { get; set; }
		public uint FgMade { get; set; }
		public uint FgMiss { get; set; }
		/// <summary>
		/// The 2- and 3-point attempt, make and miss counts are separate fields, and FgMade and
		/// FgMiss are not computed from them.
		/// </summary>
		public uint Fg2Attempt { get; set; }
		public uint Fg2Made { get; set; }
		public uint Fg2Miss { get; set; }
		public uint Fg3Attempt { get; set; }
		public uint Fg3Made { get; set; }
		public uint Fg3Miss { get; set; }
		public uint ShotFoul { get; set; }
		/// <summary>
		/// ShotFoulPercent is nullable while ShotFoul is not, so the percentage can be missing even
		/// when a count is set.
		/// </summary>
		public double? ShotFoulPercent { get; set; }
		public double? AverageClosestDefenderDistance { get; set; }

		/// <summary>
		/// The uint rankings rank counts. The double? rankings rank percentages and rates, whose
		/// value may be absent.
		/// </summary>
		public RankingValues<uint> TotalShotsRanking { get; set; }
		public RankingValues<uint> FgAttemptRanking { get; set; }
		public RankingValues<double?> PercentTimeRanking { get; set; }
		public RankingValues<double?> PointsPerShotRanking { get; set; }
		public RankingValues<uint> AssistOpportunityRanking { get; set; }
		public RankingValues<double?> FgPercentageRanking { get; set; }
		public RankingValues<double?> FgPercentageEffectiveRanking { get; set; }
		public RankingValues<double?> Fg2PercentageRanking { get; set; }
		public RankingValues<double?> Fg2RateRanking { get; set; }
		public RankingValues<double?> Fg3PercentageRanking { get; set; }
		public RankingValues<double?> Fg3RateRanking { get; set; }
		public RankingValues<double?> AssistPercentRanking { get; set; }
		public RankingValues<double?> BlockedShotPercentRanking { get; set; }
	}
}
