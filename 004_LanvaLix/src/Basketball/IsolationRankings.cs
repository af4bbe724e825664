/*
 * Abstract rankings for isolation plays, shared unchanged by the player and team subclasses. Every
 * entry is a plain RankingValues, so it records where a subject ranks and its percentile, but the
 * underlying statistic is not stored here.
 */
using Newtonsoft.Json;

namespace LanvaLix.Basketball
{
    public abstract class IsolationRankings : RankingsBase
    {
        public RankingValues TotalIsolationsRanking { get; set; }

        public RankingValues PercentTimeRanking { get; set; }

        public RankingValues PointsPerPossessionRanking { get; set; }

        public RankingValues AtRimPercentTimeRanking { get; set; }

        public RankingValues AtRimPointsPerPossessionRanking { get; set; }

        public RankingValues MidrangePercentTimeRanking { get; set; }

        public RankingValues MidrangePointsPerPossessionRanking { get; set; }

        public RankingValues ThreePointAttemptPercentTimeRanking { get; set; }

        public RankingValues ThreePointAttemptPointsPerPossessionRanking { get; set; }

        /// <summary>
        /// PassToShot entries come in percent-of-time and points-per-possession pairs for two- and
        /// three-point attempts. TurnoverPercentTime below is the only ranking with no efficiency
        /// partner.
        /// </summary>
        public RankingValues PassToShot2AttemptPercentTimeRanking { get; set; }

        public RankingValues PassToShot2AttemptPointsPerPossessionRanking { get; set; }

        public RankingValues PassToShot3AttemptPercentTimeRanking { get; set; }

        public RankingValues PassToShot3AttemptPointsPerPossessionRanking { get; set; }

        public RankingValues FoulPercentTimeRanking { get; set; }

        public RankingValues FoulPointsPerPossessionRanking { get; set; }

        public RankingValues TurnoverPercentTimeRanking { get; set; }
    }
}
