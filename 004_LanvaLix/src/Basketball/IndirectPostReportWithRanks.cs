/*
 * Abstract ranked post statistics with a uint total for All and nullable rate pairs for the All,
 * Direct and Indirect groups. The indirect group also carries foul and pass or dead-ball shares.
 */
using Newtonsoft.Json;

namespace LanvaLix.Basketball
{
    public abstract class IndirectPostReportWithRanks : FeedReportWithRanks
    {
        public RankingValues<uint> AllTotalPosts { get; set; }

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
