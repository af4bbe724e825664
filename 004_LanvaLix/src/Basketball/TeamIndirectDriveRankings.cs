/*
 * Team indirect drive rankings; adds nothing to the inherited rankings.
 */
namespace LanvaLix.Basketball
{
    public class TeamIndirectDriveRankings : IndirectDriveRankings
    {
    }
}
