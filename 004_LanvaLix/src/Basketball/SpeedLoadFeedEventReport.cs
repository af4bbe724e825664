/*
 * Speed and load totals for a feed event report: a speed-load count, total time, distance and
 * average speed, maximum speeds overall and on the ball, load and power sums, and transition speed
 * with its count.
 */
namespace LanvaLix.Basketball
{
    public class SpeedLoadFeedEventReport : FeedEventReport
    {
        public uint SpeedLoadCount { get; set; }

        public double TotalTime { get; set; }

        public double TotalDistance { get; set; }

        public double TotalAverageSpeed { get; set; }

        public double MaxSpeed { get; set; }
        
        public double MaxSpeedOnBall { get; set; }

        public double TotalRawLoad { get; set; }

        public double TotalLoadVertical { get; set; }

        public double TotalLoad { get; set; }

        public double TotalAcceleratingPower { get; set; }

        public double TotalTransitionSpeed { get; set; }

        public uint TransitionCount { get; set; }
    }
}
