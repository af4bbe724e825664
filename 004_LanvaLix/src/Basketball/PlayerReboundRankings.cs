/*
 * Player rebound rankings: the shared rebound rankings plus player-only rebound shares, distance
 * covered, and contested and uncontested frequencies.
 */
using Newtonsoft.Json;

namespace LanvaLix.Basketball
{
    public class PlayerReboundRankings : ReboundRankings
    {
        public RankingValues ReboundsPercentRanking { get; set; }

        /// <summary>
        /// Like every entry in this class, this one stores no value, so the distance itself cannot
        /// be read from this type.
        /// </summary>
        public RankingValues DistanceCoveredRanking { get;set;}

        public RankingValues TeamReboundsOffPercentRanking {  get; set; }

        public RankingValues TeamReboundsOnOffPercentRanking { get; set; }

        public RankingValues ReboundsContestedFreqRanking { get; set; }

        public RankingValues ReboundsUncontestedFreqRanking { get; set; }

        public RankingValues TeamOpponentAllPlayerReboundsContestedFreqRanking { get; set; }

        public RankingValues TeamOpponentAllPlayerReboundsUncontestedFreqRanking { get; set; }
    }
}
