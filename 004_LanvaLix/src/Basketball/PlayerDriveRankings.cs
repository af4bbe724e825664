/*
 * Player drive rankings; adds nothing to the inherited rankings.
 */
namespace LanvaLix.Basketball
{
    public class PlayerDriveRankings : DriveRankings
    {
    }
}
