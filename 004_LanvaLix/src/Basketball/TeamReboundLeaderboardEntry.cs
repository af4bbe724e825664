/*
 * Team rebound row adding an opponent rebound-share ranking to ReboundLeaderboardEntry.
 */
namespace LanvaLix.Basketball
{
	public class TeamReboundLeaderboardEntry : ReboundLeaderboardEntry
	{
		public RankingValues<double?> TeamOpponentReboundsPercentRanking { get; set; }
	}
}
