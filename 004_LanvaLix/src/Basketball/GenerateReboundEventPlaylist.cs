/*
 * Rebound form of the playlist request, adding a team side that defaults to Unknown.
 */
namespace LanvaLix.Basketball
{
    public class GenerateReboundEventPlaylist : GenerateFeedEventPlaylist<FeedReboundStatistic>
    {
        public FeedReboundTeamSide ReboundTeamSide { get; set; }
    }
}
