/*
 * Adds a team id to the shared ranking filters.
 */
namespace LanvaLix.Basketball
{
    public class GetTeamFeedEventRankings : GetFeedEventRankings
    {
        public string TeamId { get; set; }
    }
}
