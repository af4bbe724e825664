/*
 * Ranked drive statistics, one RankingValues entry per measure: a uint total, then nullable
 * percent-of-time and points-per-possession rates split by how the drive ended. Unlike most
 * sibling report classes it is concrete rather than abstract, so it can be created and
 * deserialized directly without a player or team subclass.
 */
namespace LanvaLix.Basketball
{
    public class DriveReportWithRanks : FeedReportWithRanks
    {
        public RankingValues<uint> TotalDrives { get; set; }

        /// <summary>
        /// A null Value means there is no rate, which is not the same as a rate of zero, so check
        /// it before doing arithmetic. Because the property returns a struct copy, assigning to
        /// PercentTime.Value in place does not compile.
        /// </summary>
        public RankingValues<double?> PercentTime { get; set; }

        public RankingValues<double?> PointsPerPossession { get; set; }

        public RankingValues<double?> AtRimPercentTime { get; set; }

        public RankingValues<double?> AtRimPointsPerPossession { get; set; }

        public RankingValues<double?> FloaterPercentTime { get; set; }

        public RankingValues<double?> FloaterPointsPerPossession { get; set; }

        public RankingValues<double?> JumperPercentTime { get; set; }

        public RankingValues<double?> JumperPointsPerPossession { get; set; }

        public RankingValues<double?> PassToShot2AttemptPercentTime { get; set; }

        public RankingValues<double?> PassToShot2AttemptPointsPerPossession { get; set; }

        public RankingValues<double?> PassToShot3AttemptPercentTime { get; set; }

        public RankingValues<double?> PassToShot3AttemptPointsPerPossession { get; set; }

        public RankingValues<double?> FoulPercentTime { get; set; }

        public RankingValues<double?> FoulPointsPerPossession { get; set; }

        public RankingValues<double?> TurnoverPercentTime { get; set; }

        public RankingValues<double?> PassPercentTime { get; set; }

        public RankingValues<double?> DeadBallPercentTime { get; set; }

        public RankingValues<double?> TimeoutPercentTime { get; set; }

        public RankingValues<double?> DefensiveFoulDrawnPercentTime { get; set; }

        public RankingValues<double?> IndirectOtherPercentTime { get; set; }
    }
}
