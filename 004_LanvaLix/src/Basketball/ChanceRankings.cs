/*
 * Holds the chance rankings shared by PlayerChanceRankings and TeamChanceRankings, each one a
 * RankingValues property added to what RankingsBase supplies. The class is abstract, so only those
 * subclasses are created. No property has an initializer, so a ranking that is never filled in
 * stays null.
 */
namespace LanvaLix.Basketball
{
    public abstract class ChanceRankings : RankingsBase
    {
        public RankingValues TotalChancesRanking { get; set; }
        public RankingValues PointsScoredRanking { get; set; }

        /// <summary>
        /// From here on, each outcome pairs a PercentTime ranking with a PointsPerPossession
        /// ranking.
        /// </summary>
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

        public RankingValues FoulPercentTimeRanking { get; set; }
        public RankingValues FoulPointsPerPossessionRanking { get; set; }

        /// <summary>
        /// These last three rankings have no PointsPerPossession partner.
        /// </summary>
        public RankingValues DefensiveFoulPercentRanking { get; set; }
        public RankingValues TurnoverPercentTimeRanking { get; set; }
        public RankingValues TurnoverPercentRanking { get; set; }
    }
}
