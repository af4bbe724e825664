/*
 * Player defensive count rankings; adds nothing to the inherited rankings.
 */
namespace LanvaLix.Basketball
{
    public class PlayerDefensiveCountRankings : DefensiveCountRankings
    {
    }
}
