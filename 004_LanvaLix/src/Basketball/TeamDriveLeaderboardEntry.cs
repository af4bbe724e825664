/*
 * Team-level drive leaderboard row, adding nothing to DriveLeaderboardEntry.
 */
namespace LanvaLix.Basketball
{
	public class TeamDriveLeaderboardEntry : DriveLeaderboardEntry
	{
	}
}
