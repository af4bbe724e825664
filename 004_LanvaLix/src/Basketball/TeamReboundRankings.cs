/*
 * Team rebound rankings, which add only an opponent rebound share ranking.
 */
using Newtonsoft.Json;

namespace LanvaLix.Basketball
{
    public class TeamReboundRankings : ReboundRankings
    {
        public RankingValues TeamOpponentReboundsPercentRanking { get; set; }
    }
}
