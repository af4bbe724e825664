/*
 * Player hit from a basketball search, with the season, league and team it matched.
 */
namespace LanvaLix.Basketball
{
    public class SearchBasketballPlayerResult
    {
        public Sport.PlayerRef Player { get; set; }
        public BasicMonikerRef Season { get; set; }
        public MonikerRef League { get; set; }
        public Sport.TeamRef Team { get; set; }
    }
}
