/*
 * Holds the closeout rankings shared by the player and team subclasses, each one a RankingValues
 * property added to RankingsBase. There is a total ranking but no points-scored ranking. Each shot
 * zone pairs PercentTime with PointsPerPossession.
 */
namespace LanvaLix.Basketball
{
    public abstract class CloseoutRankings : RankingsBase
    {
        public RankingValues TotalCloseoutsRanking { get; set; }

        public RankingValues PercentTimeRanking { get; set; }
        public RankingValues PointsPerPossessionRanking { get; set; }

        public RankingValues AtRimPercentTimeRanking { get; set; }
        public RankingValues AtRimPointsPerPossessionRanking { get; set; }

        public RankingValues NonRimPaintPercentTimeRanking { get; set; }
        public RankingValues NonRimPaintPointsPerPossessionRanking { get; set; }

        public RankingValues NonPaintShot2AttemptPercentTimeRanking { get; set; }
        public RankingValues NonPaintShot2AttemptPointsPerPossessionRanking { get; set; }

        public RankingValues ThreePointAttemptPercentTimeRanking { get; set; }
        public RankingValues ThreePointAttemptPointsPerPossessionRanking { get; set; }

        /// <summary>
        /// Foul and turnover have only a PercentTime ranking, unlike the shot zones above.
        /// </summary>
        public RankingValues FoulPercentTimeRanking { get; set; }

        public RankingValues TurnoverPercentTimeRanking { get; set; }
    }
}
