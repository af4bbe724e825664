/*
 * Player indirect isolation rankings; adds nothing to the inherited rankings.
 */
namespace LanvaLix.Basketball
{
    public class PlayerIndirectIsolationRankings : IndirectIsolationRankings
    {
    }
}
