namespace LanvaLix.Basketball
{
    /// <summary>
    /// Base for player and team off-ball screen reports; every metric is wrapped in RankingValues
    /// so a value travels with its league ranking. Counts are unsigned and cannot go negative,
    /// while rates are nullable so an entity with no screens can report no value instead of zero.
    /// </summary>
    public abstract class OffballScreenReportWithRanks : FeedReportWithRanks
    {
        /// <summary>
        /// Number of total screens
        /// </summary>
        public RankingValues<uint> TotalScreens { get; set; }

        /// <summary>
        /// Number of direct screens
        /// </summary>
        public RankingValues<uint> DirectScreens { get; set; }

        /// <summary>
        /// Number of indirect screens
        /// </summary>
        public RankingValues<uint> IndirectScreens { get; set; }

        /// <summary>
        /// Percentage of time on a total set screens
        /// </summary>
        public RankingValues<double?> PercentTime { get; set; }

        /// <summary>
        /// Percentage of time on a direct set screens
        /// </summary>
        public RankingValues<double?> DirectPercentTime { get; set; }

        /// <summary>
        /// Percentage of time on an indirect set screens
        /// </summary>
        public RankingValues<double?> IndirectPercentTime { get; set; }

        /// <summary>
        /// Points per chance on all screens.
        /// </summary>
        public RankingValues<double?> PointsPerChance { get; set; }


        /// <summary>
        /// Combined percent time, when screener was screening for Cutters that reached the basket.
        /// </summary>
        public RankingValues<double?> CutterToBasketPercentTime { get; set; }
        /// <summary>
        /// Combined points per chance, when screener was screening for Cutters that reached the basket.
        /// </summary>
        public RankingValues<double?> CutterToBasketPointsPerChance { get; set; }
        /// <summary>
        /// Combined percent time, when screener was screening for Cutters that reached the 2Approach (2Point Jumpshot).
        /// </summary>
        public RankingValues<double?> Cutter2PJumperPercentTime { get; set; }
        /// <summary>
        /// Combined points per chance, when screener was screening for Cutters that reached the 2Approach (2Point Jumpshot).
        /// </summary>
        public RankingValues<double?> Cutter2PJumperPointsPerChance { get; set; }
        /// <summary>
        /// Combined percent time, when screener was screening for Cutters that reached the 3Approach (3Point Jumpshot).
        /// </summary>
        public RankingValues<double?> Cutter3PJumperPercentTime { get; set; }
        /// <summary>
        /// Combined points per chance, when screener was screening for Cutters that reached the 3Approach (3Point Jumpshot).
        /// </summary>
        public RankingValues<double?> Cutter3PJumperPointsPerChance { get; set; }
        /// <summary>
        /// Combined percent time, when screener was screening for Cutters that were fouled.
        /// </summary>
        public RankingValues<double?> CutterFoulPercentTime { get; set; }
        /// <summary>
        /// Combined points per chance, when screener was screening for Cutters that were fouled.
        /// </summary>
        public RankingValues<double?> CutterFoulPointsPerChance { get; set; }
        /// <summary>
        /// Combined percent time, when screener was screening for Cutters that were team turnover.
        /// </summary>
        public RankingValues<double?> CutterTurnoverPercentTime { get; set; }

        /// <summary>
        /// Combined percent time, when screener was screening for Cutters that received the pass from screener.
        /// </summary>
        public RankingValues<double?> PassToScreenerPercentTime { get; set; }
        /// <summary>
        /// Combined points per chance, when screener was screening for Cutters that received the pass from screener.
        /// </summary>
        public RankingValues<double?> PassToScreenerPointsPerChance { get; set; }

        /// <summary>
        /// Combined percent time, when screener was screening for Cutters that indirectly passed the ball to the Cutter.
        /// </summary>
        public RankingValues<double?> IndirectPassToCutterPercentTime { get; set; }
        /// <summary>
        /// Combined percent time, when screener was screening for Cutters that indirectly passed the ball to the Screener.
        /// </summary>
        public RankingValues<double?> IndirectPassToScreenerPercentTime { get; set; }
        /// <summary>
        /// Combined percent time, when screener was screening for Cutters that indirect pass events that are not mutually exclusive of the above three new events. In addition, this reports all other indirect events.
        /// </summary>
        public RankingValues<double?> IndirectOtherPercentTime { get; set; }

        /// <summary>
        /// Percent time, when screener was screening for Cutters that received the pass from Cutter.
        /// </summary>
        public RankingValues<double?> PassToCutterPercentTime { get; set; }
        /// <summary>
        /// Points per chance, when screener was screening for Cutters that received the pass from Cutter.
        /// </summary>
        public RankingValues<double?> PassToCutterPointsPerChance { get; set; }

        /// <summary>
        /// Percent time, when screener was screening for Cutters that received the pass from screener and reached the basket.
        /// </summary>
        public RankingValues<double?> ScreenerToBasketPercentTime { get; set; }
        /// <summary>
        /// Points per chance, when screener was screening for Cutters that received the pass from screener and reached the basket.
        /// </summary>
        public RankingValues<double?> ScreenerToBasketPointsPerChance { get; set; }
        /// <summary>
        /// Percent time, when screener was screening for Cutters that received the pass from screener and reached the 2Approach (2Point Jumpshot).
        /// </summary>
        public RankingValues<double?> Screener2PJumperPercentTime { get; set; }
        /// <summary>
        /// Points per chance, when screener was screening for Cutters that received the pass from screener and reached the 2Approach (2Point Jumpshot).
        /// </summary>
        public RankingValues<double?> Screener2PJumperPointsPerChance { get; set; }
        /// <summary>
        /// Percent time, when screener was screening for Cutters that received the pass from screener and reached the 3Approach (3Point Jumpshot).
        /// </summary>
        public RankingValues<double?> Screener3PJumperPercentTime { get; set; }
        /// <summary>
        /// Points per chance, when screener was screening for Cutters that received the pass from screener and reached the 3Approach (3Point Jumpshot).
        /// </summary>
        public RankingValues<double?> Screener3PJumperPointsPerChance { get; set; }
        /// <summary>
        /// Percent time, when screener was screening for Cutters that received the pass from screener and were fouled.
        /// </summary>
        public RankingValues<double?> ScreenerFoulPercentTime { get; set; }
        /// <summary>
        /// Points per chance, when screener was screening for Cutters that received the pass from screener and were fouled.
        /// </summary>
        public RankingValues<double?> ScreenerFoulPointsPerChance { get; set; }
        /// <summary>
        /// Percent time, when screener was screening for Cutters that received the pass from screener and had turnover.
        /// </summary>
        public RankingValues<double?> ScreenerTurnoverPercentTime { get; set; }
    }
}
