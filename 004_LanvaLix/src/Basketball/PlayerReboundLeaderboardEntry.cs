/*
 * Adds player identity fields and player-level rebounding rankings to the rankings inherited from
 * ReboundLeaderboardEntry.
 */
namespace LanvaLix.Basketball
{
	public class PlayerReboundLeaderboardEntry : ReboundLeaderboardEntry
	{
		/// The player
		public BasicMonikerRef Player { get; set; }
		/// The player number for the team
		public int? PlayerNumber { get; set; }
		/// The player Year
		public EligibilityYear? EligibilityYear { get; set; }
		/// The player height in inches
		public int? PlayerHeight { get; set; }
		public RankingValues<double?> ReboundsPercentRanking { get; set;}
		/// <summary>
		/// DistanceCoveredRanking uses a non-nullable double, unlike its neighbours, so a missing
		/// value cannot be told apart from zero.
		/// </summary>
		public RankingValues<double> DistanceCoveredRanking { get; set;}
		public RankingValues<double?> TeamReboundsOffPercentRanking { get; set;}
		public RankingValues<double?> TeamReboundsOnOffPercentRanking { get; set;}
		public RankingValues<double?> ReboundsContestedFreqRanking { get; set;}
		public RankingValues<double?> ReboundsUncontestedFreqRanking { get; set;}
		/// <summary>
		/// The opponent contested and uncontested frequency rankings are separate values, and
		/// nothing here makes them sum to a whole.
		/// </summary>
		public RankingValues<double?> TeamOpponentAllPlayerReboundsContestedFreqRanking { get; set;}
		public RankingValues<double?> TeamOpponentAllPlayerReboundsUncontestedFreqRanking { get; set;}
	}
}
