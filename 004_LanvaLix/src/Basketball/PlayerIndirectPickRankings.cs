/*
 * Player indirect pick rankings; adds nothing to the inherited rankings.
 */
namespace LanvaLix.Basketball
{
    public class PlayerIndirectPickRankings : IndirectPickRankings
    {
    }
}
