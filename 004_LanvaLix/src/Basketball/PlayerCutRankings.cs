/*
 * Player cut rankings; adds nothing to the inherited rankings.
 */
namespace LanvaLix.Basketball
{
    public class PlayerCutRankings : CutRankings
    {
    }
}
