/*
 * Abstract report shape for cut plays. Each statistic is paired with its rank and percentile, and
 * the player and team cut reports inherit it unchanged. The total is a uint count, while every
 * rate is a nullable double, so a rate with no data can be null while its rank and percentile
 * still exist.
 */
namespace LanvaLix.Basketball
{
    public abstract class CutReportWithRanks : FeedReportWithRanks
    {
        /// <summary>
        /// RankingValues is a struct, so an unset property is never null: it reads as Rank 0, a
        /// null Percentile and a Value of 0.
        /// </summary>
        public RankingValues<uint> TotalCuts { get; set; }

        public RankingValues<double?> PercentTime { get; set; }

        public RankingValues<double?> DirectPercentTime { get; set; }

        public RankingValues<double?> IndirectPercentTime { get; set; } 

        public RankingValues<double?> PointsPerChance { get; set; }

        public RankingValues<double?> CutterShotAtRimPercentTime { get; set; }

        public RankingValues<double?> CutterShotAtRimPointsPerChance { get; set; }

        public RankingValues<double?> CutterFloaterPercentTime { get; set; }

        public RankingValues<double?> CutterFloaterPointsPerChance { get; set; }

        public RankingValues<double?> CutterJumperPercentTime { get; set; }

        public RankingValues<double?> CutterJumperPointsPerChance { get; set; }

        public RankingValues<double?> CutterFoulPercentTime { get; set; }

        public RankingValues<double?> CutterFoulPointsPerChance { get; set; }

        public RankingValues<double?> CutterTurnoverPercentTime { get; set; }

        public RankingValues<double?> IndirectPassToCutterPercentTime { get; set; }

        public RankingValues<double?> IndirectNoPassToCutterPercentTime { get; set; }
    }
}
