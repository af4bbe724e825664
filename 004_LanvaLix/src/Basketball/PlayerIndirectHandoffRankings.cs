/*
 * Player indirect handoff rankings; adds nothing to the inherited rankings.
 */
namespace LanvaLix.Basketball
{
    public class PlayerIndirectHandoffRankings : IndirectHandoffRankings
    {
    }
}
