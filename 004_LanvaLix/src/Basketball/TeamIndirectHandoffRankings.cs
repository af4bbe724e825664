/*
 * Team indirect handoff rankings; adds nothing to the inherited rankings.
 */
namespace LanvaLix.Basketball
{
    public class TeamIndirectHandoffRankings : IndirectHandoffRankings
    {
    }
}
