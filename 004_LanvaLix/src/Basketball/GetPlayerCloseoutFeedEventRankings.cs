/*
 * Player ranking request that adds a closeout situation type.
 */
namespace LanvaLix.Basketball
{
    public class GetPlayerCloseoutFeedEventRankings : GetPlayerFeedEventRankings
    {
        public CloseoutSituationType SituationType { get; set; }
    }
}
