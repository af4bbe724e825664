namespace LanvaLix.Basketball
{
	public class PlayerOffensiveStyleSummaryLeaderboardEntry : LeaderboardEntry
	{
		/// The player
		public BasicMonikerRef Player { get; set; }
		/// The player number for the team
		public int? PlayerNumber { get; set; }
		/// The player Year
		public EligibilityYear? EligibilityYear { get; set; }
		/// The player height in inches
		public int? PlayerHeight { get; set; }
		/// <summary>
		/// Ranking fields pair a raw value with its rank; nullable doubles allow a percentage that
		/// cannot be computed, for example with zero possessions.
		/// </summary>
		public RankingValues<double?> UsagePercentRanking { get; set;}
		public RankingValues<double?> PlayerAssistPercentRanking { get; set;}
		/// <summary>
		/// Counts use uint, so this ranking never carries a null value, unlike the percentage
		/// rankings.
		/// </summary>
		public RankingValues<uint> AssistOpportunityRanking { get; set;}
		public RankingValues<double?> TurnoverPercentRanking { get; set;}
		public RankingValues<double?> ReboundsPercentRanking { get; set;}
	}
}
