/*
 * Abstract rebound rankings shared by the player and team types. They hold only a rank and a
 * percentile for team opportunities, rebound share and the per-behavior averages.
 */
using Newtonsoft.Json;

namespace LanvaLix.Basketball
{
    public abstract class ReboundRankings : RankingsBase
    {
        public RankingValues TeamReboundsOpportunitiesRanking { get; set; }

        public RankingValues TeamReboundsOpportunitiesPercentTimeRanking { get; set; }

        public RankingValues TeamReboundsPercentRanking {  get; set; }

        /// <summary>
        /// These average rankings correspond by name to the Total counts in ReboundFeedEventReport;
        /// the averages themselves are not stored here.
        /// </summary>
        public RankingValues AverageDefPlayerContestedCountRanking { get; set; }

        public RankingValues AverageOffPlayerContestedCountRanking { get; set;}

        public RankingValues AveragePlayerBoxingOutCountRanking { get; set; }

        public RankingValues AveragePlayerLeakingOutCountRanking { get; set; }

        public RankingValues AveragePlayerWentForOrebCountRanking { get; set; }

        public RankingValues AveragePlayerGettingBackCountRanking { get; set; }

        public RankingValues AveragePlayerCrashingCountRanking { get; set; }
    }
}
