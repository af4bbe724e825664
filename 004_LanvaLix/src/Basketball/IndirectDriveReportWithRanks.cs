/*
 * Abstract ranked drive statistics split into All, Direct and Indirect groups, each with
 * percent-of-time and points-per-possession entries. Only the All group carries a total count, and
 * the indirect group adds foul and pass or dead-ball shares.
 */
using Newtonsoft.Json;

namespace LanvaLix.Basketball
{
    public abstract class IndirectDriveReportWithRanks : FeedReportWithRanks
    {
        public RankingValues<uint> AllTotalDrives { get; set; }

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
