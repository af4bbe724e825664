/*
 * Holds the isolation rankings split three ways, All, Direct and Indirect, and shared by the
 * player and team subclasses. Each way has a total, a PercentTime ranking and a
 * PointsPerPossession ranking.
 */
namespace LanvaLix.Basketball
{
    public abstract class IndirectIsolationRankings : RankingsBase
    {
        public RankingValues AllTotalIsolationsRanking { get; set; }
        public RankingValues AllPercentTimeRanking { get; set; }
        public RankingValues AllPointsPerPossessionRanking { get; set; }

        public RankingValues DirectTotalIsolationsRanking { get; set; }
        public RankingValues DirectPercentTimeRanking { get; set; }
        public RankingValues DirectPointsPerPossessionRanking { get; set; }

        /// <summary>
        /// Only the Indirect group adds foul and pass-dead-ball PercentTime rankings beyond its
        /// total, PercentTime and PointsPerPossession.
        /// </summary>
        public RankingValues IndirectTotalIsolationsRanking { get; set; }
        public RankingValues IndirectPercentTimeRanking { get; set; }
        public RankingValues IndirectPointsPerPossessionRanking { get; set; }
        public RankingValues IndirectFoulPercentTimeRanking { get; set; }
        public RankingValues IndirectPassDeadBallPercentTimeRanking { get; set; }
    }
}
