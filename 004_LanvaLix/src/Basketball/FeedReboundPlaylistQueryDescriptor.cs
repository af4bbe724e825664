/*
 * Specializes the playlist query to rebound statistics and adds a team side.
 */
namespace LanvaLix.Basketball
{
    public class FeedReboundPlaylistQueryDescriptor : FeedEventPlaylistQueryDescriptor<FeedReboundStatistic>
    {
        public FeedReboundTeamSide ReboundTeamSide { get; set; }
    }
}
