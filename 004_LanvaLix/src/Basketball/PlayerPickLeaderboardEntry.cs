namespace LanvaLix.Basketball
{
	/// <summary>
	/// Adds player identity fields to the shared pick play-type rankings.
	/// </summary>
	public class PlayerPickLeaderboardEntry : PickLeaderboardEntry
	{
		/// The player
		public BasicMonikerRef Player { get; set; }
		/// The player number for the team
		public int? PlayerNumber { get; set; }
		/// The player Year
		public EligibilityYear? EligibilityYear { get; set; }
		/// The player height in inches
		public int? PlayerHeight { get; set; }
	}
}
