/*
 * Team closeout rankings; adds nothing to the inherited rankings.
 */
namespace LanvaLix.Basketball
{
    public class TeamCloseoutRankings : CloseoutRankings
    {
    }
}
