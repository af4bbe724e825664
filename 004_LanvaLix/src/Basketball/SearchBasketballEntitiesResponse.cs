/*
 * Search result lists of teams and players, both initialised empty so a new response has empty
 * lists rather than null.
 */
using System.Collections.Generic;

namespace LanvaLix.Basketball
{
    public class SearchBasketballEntitiesResponse
    {
        public List<SearchBasketballTeamResult> Teams { get; set; } = new List<SearchBasketballTeamResult>();
        public List<SearchBasketballPlayerResult> Players { get; set; } = new List<SearchBasketballPlayerResult>();
    }
}
