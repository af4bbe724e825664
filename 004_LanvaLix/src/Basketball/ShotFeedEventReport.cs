/*
 * Shot totals for a feed event report: points, two-point, three-point and overall field goal
 * attempts, makes and misses, assists and assist chances, shooting fouls, blocks, and a closest
 * defender distance. All counts are unsigned, so none can go negative.
 */
namespace LanvaLix.Basketball
{
    public class ShotFeedEventReport : FeedEventReport
    {
        public uint TotalShots { get; set; }
        
        public uint PointsScored { get; set; }


        public uint Fg2Attempt { get; set; }
        public uint Fg2Made { get; set; }
        public uint Fg2Miss { get; set; }


        public uint Fg3Attempt { get; set; }
        public uint Fg3Made { get; set; }
        public uint Fg3Miss { get; set; }


        public uint FgAttempt { get; set; }
        public uint FgMade { get; set; }
        public uint FgMiss { get; set; }


        public uint AssistMade { get; set; }
        public uint AssistOpportunity { get; set; }
        public uint ShotFoul { get; set; }
        public uint BlockedShot { get; set; }

        public double ClosestDefenderDistance { get; set; }
    }
}
