/*
 * Splits drive totals and points into all, direct and indirect groups, plus counts of indirect
 * fouls and passes to dead balls, on top of FeedEventReport's keys.
 */
namespace LanvaLix.Basketball
{
    public class IndirectDriveFeedEventReport : FeedEventReport
    {
        public uint AllTotalDrives { get; set; }

        public uint AllPointsScored { get; set; }

        public uint DirectTotalDrives { get; set; }

        public uint DirectPointsScored { get; set; }

        public uint IndirectTotalDrives { get; set; }

        public uint IndirectPointsScored { get; set; }

        public uint IndirectFoul { get; set; }

        public uint IndirectPassDeadBall { get; set; }
    }
}
