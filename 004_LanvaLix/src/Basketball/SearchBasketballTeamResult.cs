/*
 * Team hit from a basketball search, scoped to a season and league.
 */
namespace LanvaLix.Basketball
{
    public class SearchBasketballTeamResult
    {
        public BasicMonikerRef Season { get; set; }
        public MonikerRef League { get; set; }
        public Sport.TeamRef Team { get; set; }
    }
}
