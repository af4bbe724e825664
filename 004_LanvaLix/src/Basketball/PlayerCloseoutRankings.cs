/*
 * Player closeout rankings; adds nothing to the inherited rankings.
 */
namespace LanvaLix.Basketball
{
    public class PlayerCloseoutRankings : CloseoutRankings
    {
    }
}
