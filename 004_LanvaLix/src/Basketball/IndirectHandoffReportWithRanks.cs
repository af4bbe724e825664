/*
 * Abstract ranked handoff statistics in All, Direct and Indirect groups of rate pairs. The total
 * is named AllHandoffsTotal rather than following the AllTotal pattern of its siblings, which
 * matters to any name-based mapping.
 */
using Newtonsoft.Json;

namespace LanvaLix.Basketball
{
    public abstract class IndirectHandoffReportWithRanks : FeedReportWithRanks
    {
        public RankingValues<uint> AllHandoffsTotal { get; set; }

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
