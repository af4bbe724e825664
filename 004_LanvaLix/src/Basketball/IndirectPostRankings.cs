/*
 * Abstract rankings-only counterpart of the indirect post report: each entry holds just a rank and
 * a nullable percentile with no value, and the Updated time comes from RankingsBase. Unlike the
 * report form, it also ranks totals for the Direct and Indirect groups, not only for All.
 */
using Newtonsoft.Json;

namespace LanvaLix.Basketball
{
    public abstract class IndirectPostRankings : RankingsBase
    {
        public RankingValues AllTotalPostsRanking { get; set; }

        public RankingValues AllPercentTimeRanking { get; set; }

        public RankingValues AllPointsPerPossessionRanking { get; set; }

        public RankingValues DirectTotalPostsRanking { get; set; }

        public RankingValues DirectPercentTimeRanking { get; set; }

        public RankingValues DirectPointsPerPossessionRanking { get; set; }

        public RankingValues IndirectTotalPostsRanking { get; set; }

        public RankingValues IndirectPercentTimeRanking { get; set; }

        public RankingValues IndirectPointsPerPossessionRanking { get; set; }

        public RankingValues IndirectFoulPercentTimeRanking { get; set; }

        public RankingValues IndirectPassDeadBallPercentTimeRanking { get; set; }
    }
}
