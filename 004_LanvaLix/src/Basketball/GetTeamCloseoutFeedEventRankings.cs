/*
 * Team ranking request that adds a closeout situation type.
 */
namespace LanvaLix.Basketball
{
    public class GetTeamCloseoutFeedEventRankings : GetTeamFeedEventRankings
    {
        public CloseoutSituationType SituationType { get; set; }
    }
}
