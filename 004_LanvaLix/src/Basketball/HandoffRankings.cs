/*
 * Holds the handoff rankings shared by PlayerHandoffRankings and TeamHandoffRankings, each one a
 * RankingValues property that stays null until assigned. The first half covers the handoff as a
 * whole: totals, then shot zones and assisted attempts, each pairing PercentTime with
 * PointsPerPossession. The Passer-prefixed rankings that follow repeat some of those outcomes as
 * separate values.
 */
namespace LanvaLix.Basketball
{
    public abstract class HandoffRankings : RankingsBase
    {
        public RankingValues TotalHandoffsRanking { get; set; }

        public RankingValues PercentTimeRanking { get; set; }
        public RankingValues PointsPerPossessionRanking { get; set; }

        /// <summary>
        /// This one has only a PercentTime ranking, with no points partner.
        /// </summary>
        public RankingValues PassToPasserPercentTimeRanking { get; set; }

        public RankingValues AtRimPercentTimeRanking { get; set; }
        public RankingValues AtRimPointsPerPossessionRanking { get; set; }

        public RankingValues MidrangePercentTimeRanking { get; set; }
        public RankingValues MidrangePointsPerPossessionRanking { get; set; }

        public RankingValues ThreePointAttemptPercentTimeRanking { get; set; }
        public RankingValues ThreePointAttemptPointsPerPossessionRanking { get; set; }

        /// <summary>
        /// Assisted attempts are split by two and three points, each with its own pair of rankings.
        /// </summary>
        public RankingValues Assist2AttemptPercentTimeRanking { get; set; }
        public RankingValues Assist2AttemptPointsPerPossessionRanking { get; set; }

        public RankingValues Assist3AttemptPercentTimeRanking { get; set; }
        public RankingValues Assist3AttemptPointsPerPossessionRanking { get; set; }

        public RankingValues FoulPercentTimeRanking { get; set; }
        public RankingValues FoulPointsPerPossessionRanking { get; set; }

        /// <summary>
        /// Turnover has only a PercentTime ranking.
        /// </summary>
        public RankingValues TurnoverPercentTimeRanking { get; set; }

        /// <summary>
        /// The passer's three-point, foul, at-rim and midrange outcomes keep the PercentTime and
        /// PointsPerPossession pairing, while the passer's turnover has only PercentTime.
        /// </summary>
        public RankingValues PasserShot3AttemptPercentTimeRanking { get; set; }
        public RankingValues PasserShot3AttemptPointsPerPossessionRanking { get; set; }

        public RankingValues PasserFoulPercentTimeRanking { get; set; }
        public RankingValues PasserFoulPointsPerPossessionRanking { get; set; }

        public RankingValues PasserTurnoverPercentTimeRanking { get; set; }

        public RankingValues PasserAtRimPercentTimeRanking { get; set; }
        public RankingValues PasserAtRimPointsPerPossessionRanking { get; set; }

        public RankingValues PasserMidrangePercentTimeRanking { get; set; }
        public RankingValues PasserMidrangePointsPerPossessionRanking { get; set; }
    }
}
