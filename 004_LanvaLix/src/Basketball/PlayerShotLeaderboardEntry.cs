namespace LanvaLix.Basketball
{
	/// <summary>
	/// Player shot rankings add assist, block and at-rim on/off figures to the shared shot
	/// rankings.
	/// </summary>
	public class PlayerShotLeaderboardEntry : ShotLeaderboardEntry
	{
		/// The player
		public BasicMonikerRef Player { get; set; }
		/// The player number for the team
		public int? PlayerNumber { get; set; }
		/// The player Year
		public EligibilityYear? EligibilityYear { get; set; }
		/// The player height in inches
		public int? PlayerHeight { get; set; }
		public RankingValues<double?> PlayerAssistPercentRanking { get; set;}
		public RankingValues<double?> PlayerBlockPercentRanking { get; set;}
		public RankingValues<double?> PlayerFgaAtRimOnOffPercentRanking { get; set;}
	}
}
