/*
 * Abstract ranked pick statistics with All, Direct and Indirect percent-of-time and
 * points-per-possession entries. Only All has a total count, and the indirect group also ranks
 * foul and pass or dead-ball shares.
 */
using Newtonsoft.Json;

namespace LanvaLix.Basketball
{
    public abstract class IndirectPickReportWithRanks : FeedReportWithRanks
    {
        public RankingValues<uint> AllTotalPicks { get; set; }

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
