/*
 * Holds the cut rankings shared by PlayerCutRankings and TeamCutRankings, each one a RankingValues
 * property that stays null until set. Scoring is ranked per chance, not per possession as in the
 * drive and closeout classes.
 */
namespace LanvaLix.Basketball
{
    public abstract class CutRankings : RankingsBase
    {
        public RankingValues TotalCutsRanking { get; set; }

        public RankingValues PercentTimeRanking { get; set; }
        
        /// <summary>
        /// Direct and indirect shares split the cut total.
        /// </summary>
        public RankingValues DirectPercentTimeRanking { get; set; }
        public RankingValues IndirectPercentTimeRanking { get; set; }

        public RankingValues PointsPerChanceRanking { get; set; }

        /// <summary>
        /// Each cutter outcome pairs PercentTime with PointsPerChance; turnover has only
        /// PercentTime.
        /// </summary>
        public RankingValues CutterShotAtRimPercentTimeRanking { get; set; }
        public RankingValues CutterShotAtRimPointsPerChanceRanking { get; set; }

        public RankingValues CutterFloaterPercentTimeRanking { get; set; }
        public RankingValues CutterFloaterPointsPerChanceRanking { get; set; }

        public RankingValues CutterJumperPercentTimeRanking { get; set; }
        public RankingValues CutterJumperPointsPerChanceRanking { get; set; }

        public RankingValues CutterFoulPercentTimeRanking { get; set; }
        public RankingValues CutterFoulPointsPerChanceRanking { get; set; }

        public RankingValues CutterTurnoverPercentTimeRanking { get; set; }
        
        /// <summary>
        /// The two indirect pass groupings rank only a PercentTime share.
        /// </summary>
        public RankingValues IndirectPassToCutterPercentTimeRanking { get; set; }
        public RankingValues IndirectNoPassToCutterPercentTimeRanking { get; set; }
    }
}
