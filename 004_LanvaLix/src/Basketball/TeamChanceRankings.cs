/*
 * Team chance rankings; adds nothing to the inherited rankings.
 */
namespace LanvaLix.Basketball
{
    public class TeamChanceRankings : ChanceRankings
    {
    }
}
