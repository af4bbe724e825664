/*
 * Team indirect pick rankings; adds nothing to the inherited rankings.
 */
namespace LanvaLix.Basketball
{
    public class TeamIndirectPickRankings : IndirectPickRankings
    {
    }
}
