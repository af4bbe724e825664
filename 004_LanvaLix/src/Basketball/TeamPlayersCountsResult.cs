/*
 * Player counts held in a dictionary keyed by a string per team.
 */
using System.Collections.Generic;

namespace LanvaLix.Basketball
{
    public class TeamPlayersCountsResult 
    {
        public Dictionary<string, int> TeamPlayersCounts { get; set; }
    }
}
