/*
 * Adds player and team ids to the shared ranking filters.
 */
namespace LanvaLix.Basketball
{
    public class GetPlayerFeedEventRankings : GetFeedEventRankings
    {
        public string PlayerId { get; set; }
        public string TeamId { get; set; }
    }
}
