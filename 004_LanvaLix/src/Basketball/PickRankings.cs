/*
 * Abstract rankings for pick plays, shared unchanged by the player and team subclasses. Each entry
 * is a rank with a nullable percentile and no raw value. The groups cover totals and finishes by
 * location, passes split by receiver and by two- or three-point attempt, fouls and turnovers for
 * both sides, and an at-rim and midrange breakdown for passes to the screener.
 */
using Newtonsoft.Json;

namespace LanvaLix.Basketball
{
    public abstract class PickRankings : RankingsBase
    {
        public RankingValues TotalPicksRanking { get; set; }

        public RankingValues PercentTimeRanking { get; set; }

        public RankingValues PointsPerPossessionRanking { get; set; }

        public RankingValues TouchPercentTimeRanking { get; set; }

        public RankingValues AtRimPercentTimeRanking { get; set; }

        public RankingValues AtRimPointsPerPossessionRanking { get; set; }

        public RankingValues MidrangePercentTimeRanking { get; set; }

        public RankingValues MidrangePointsPerPossessionRanking { get; set; }

        public RankingValues ThreePointAttemptPercentTimeRanking { get; set; }

        public RankingValues ThreePointAttemptPointsPerPossessionRanking { get; set; }

        /// <summary>
        /// PassToScreener and PassToOther split pass outcomes by receiver, each with a two- and
        /// three-point pair. The at-rim and midrange split for the screener comes at the end of the
        /// class.
        /// </summary>
        public RankingValues PassToScreenerShot2AttemptPercentTimeRanking { get; set; }

        public RankingValues PassToScreenerShot2AttemptPointsPerPossessionRanking { get; set; }

        public RankingValues PassToScreenerShot3AttemptPercentTimeRanking { get; set; }

        public RankingValues PassToScreenerShot3AttemptPointsPerPossessionRanking { get; set; }

        public RankingValues PassToOtherShot2AttemptPercentTimeRanking { get; set; }

        public RankingValues PassToOtherShot2AttemptPointsPerPossessionRanking { get; set; }

        public RankingValues PassToOtherShot3AttemptPercentTimeRanking { get; set; }

        public RankingValues PassToOtherShot3AttemptPointsPerPossessionRanking { get; set; }

        public RankingValues FoulPercentTimeRanking { get; set; }

        public RankingValues TurnoverPercentTimeRanking { get; set; }

        /// <summary>
        /// The foul and turnover rankings have no points-per-possession partner; ScreenerPass, just
        /// below, does have one.
        /// </summary>
        public RankingValues ScreenerFoulPercentTimeRanking { get; set; }

        public RankingValues ScreenerTurnoverPercentTimeRanking { get; set; }

        public RankingValues ScreenerPassPercentTimeRanking { get; set; }

        public RankingValues ScreenerPassPointsPerPossessionRanking { get; set; }

        public RankingValues PassToScreenerAtRimPercentTimeRanking { get; set; }

        public RankingValues PassToScreenerAtRimPointsPerPossessionRanking { get; set; }

        public RankingValues PassToScreenerMidrangePercentTimeRanking { get; set; }

        public RankingValues PassToScreenerMidrangePointsPerPossessionRanking { get; set; }
    }
}
