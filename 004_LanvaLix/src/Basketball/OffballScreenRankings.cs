/*
 * Abstract rankings for off-ball screens, used unchanged by the player and team subclasses. The
 * entries hold only a rank and a percentile. They fall into three groups: totals and time shares
 * split into direct and indirect, outcome rankings for the cutter, and matching outcome rankings
 * for the screener, with efficiency measured per chance.
 */
using Newtonsoft.Json;

namespace LanvaLix.Basketball
{
    public abstract class OffballScreenRankings : RankingsBase
    {
        public RankingValues TotalScreensRanking { get; set; }

        public RankingValues DirectScreensRanking { get; set; }

        public RankingValues IndirectScreensRanking { get; set; }

        public RankingValues PercentTimeRanking { get; set; }

        public RankingValues DirectPercentTimeRanking { get; set; }

        public RankingValues IndirectPercentTimeRanking { get; set; }

        /// <summary>
        /// Efficiency here is named PointsPerChance, whereas the pick, post and isolation rankings
        /// use PointsPerPossession. Code that maps rankings by property name must allow for both
        /// spellings.
        /// </summary>
        public RankingValues PointsPerChanceRanking { get; set; }

        public RankingValues CutterToBasketPercentTimeRanking { get; set; }

        public RankingValues CutterToBasketPointsPerChanceRanking { get; set; }

        public RankingValues Cutter2PJumperPercentTimeRanking { get; set; }

        public RankingValues Cutter2PJumperPointsPerChanceRanking { get; set; }

        public RankingValues Cutter3PJumperPercentTimeRanking { get; set; }

        public RankingValues Cutter3PJumperPointsPerChanceRanking { get; set; }

        public RankingValues CutterFoulPercentTimeRanking { get; set; }

        public RankingValues CutterFoulPointsPerChanceRanking { get; set; }

        public RankingValues CutterTurnoverPercentTimeRanking { get; set; }

        public RankingValues PassToScreenerPercentTimeRanking { get; set; }

        public RankingValues PassToScreenerPointsPerChanceRanking { get; set; }

        /// <summary>
        /// These three rankings split the indirect share by what happened next, and none of them
        /// has a points-per-chance partner.
        /// </summary>
        public RankingValues IndirectPassToCutterPercentTimeRanking { get; set;  }

        public RankingValues IndirectPassToScreenerPercentTimeRanking { get; set; }

        public RankingValues IndirectOtherPercentTimeRanking { get; set; }

        /// <summary>
        /// From here the cutter breakdown is repeated for the screener, with PassToCutter in place
        /// of PassToScreener. Jumpers are split into 2P and 3P rather than midrange and
        /// three-point.
        /// </summary>
        public RankingValues PassToCutterPercentTimeRanking { get; set; }

        public RankingValues PassToCutterPointsPerChanceRanking { get; set; }

        public RankingValues ScreenerToBasketPercentTimeRanking { get; set; }

        public RankingValues ScreenerToBasketPointsPerChanceRanking { get; set; }

        public RankingValues Screener2PJumperPercentTimeRanking { get; set; }

        public RankingValues Screener2PJumperPointsPerChanceRanking { get; set; }

        public RankingValues Screener3PJumperPercentTimeRanking { get; set; }

        public RankingValues Screener3PJumperPointsPerChanceRanking { get; set; }

        public RankingValues ScreenerFoulPercentTimeRanking { get; set; }

        public RankingValues ScreenerFoulPointsPerChanceRanking { get; set; }

        public RankingValues ScreenerTurnoverPercentTimeRanking { get; set; }
    }
}
