/*
 * Team defensive-count request with no fields beyond the inherited ones.
 */
namespace LanvaLix.Basketball
{
    public class GetTeamDefensiveCountFeedEventRankings : GetTeamFeedEventRankings
    {
    }
}
