/*
 * Abstract ranked isolation statistics grouped into All, Direct and Indirect rates. A single uint
 * total belongs to the All group, and the indirect side adds foul and pass or dead-ball shares.
 */
namespace LanvaLix.Basketball
{
    public abstract class IndirectIsolationReportWithRanks : FeedReportWithRanks
    {
        public RankingValues<uint> AllTotalIsolations { get; set; }

        public RankingValues<double?> AllPercentTime { get; set; }

        public RankingValues<double?> AllPointsPerPossession { get; set; }

        public RankingValues<double?> DirectPercentTime { get; set; }

        public RankingValues<double?> DirectPointsPerPossession { get; set; }

        public RankingValues<double?> IndirectPercentTime { get; set; }

        public RankingValues<double?> IndirectPointsPerPossession { get; set; }

        public RankingValues<double?> IndirectFoulPercentTime { get; set; }

        public RankingValues<double?> IndirectPassDeadBallPercentTime { get; set; }
    }
}
