/*
 * Describes batted-ball contact for an event. It mixes measurements such as exit speed, launch
 * angle, spin, distance, hang and ground times, positions, maximum height and hit trajectory with
 * logged judgements such as contact type, impact, intent and field zone. ContactTypeAuto and
 * ContactType are both Trajectory values kept side by side, so the two can differ. All numbers are
 * value types, so unset ones read as zero.
 */
namespace LanvaLix.Baseball.Consolidated.Source
{
    public class Contact
    {
        public long BallHangTimeMillis { get; set; }

        public double BearingFeetHorizontal { get; set; }

        public double BearingFeetDepth { get; set; }

        /// <summary>
        /// BrokenBat reads as false when it is not set.
        /// </summary>
        public bool BrokenBat { get; set; }

        public double DistanceFeet { get; set; }

        public double ExitSpeedMph { get; set; }

        public double ExitDirectionAngle { get; set; }

        public double FieldedFeetHorizontal { get; set; }

        public double FieldedFeetVertical { get; set; }

        public double FieldedFeetDepth { get; set; }

        public long GroundBallTimeMillis { get; set; }

        public double LaunchAngleDegrees { get; set; }

        public double SpinRpm { get; set; }

        public Trajectory ContactTypeAuto { get; set; }

        /// <summary>
        /// ContactType shares the Trajectory type with ContactTypeAuto, and nothing here copies one
        /// into the other.
        /// </summary>
        public Trajectory ContactType { get; set; }

        public HardSoft ContactImpact { get; set; }

        public ContactIntent ContactIntent { get; set; }

        public FieldZone FieldZone { get; set; }

        /// <summary>
        /// The landing and fielding locations are two-coordinate pairs, while the FieldedFeet
        /// values and the contact position carry three coordinates.
        /// </summary>
        public double LandingLocationX { get; set; }

        public double LandingLocationY { get; set; }

        public double FieldingLocationX { get; set; }
        
        public double FieldingLocationY { get; set; }

        public long ZoneTimeMillis { get; set; }

        public double PositionAt110X { get; set; }
        public double PositionAt110Y { get; set; }
        public double PositionAt110Z { get; set; }
        public double DistanceLastTracked { get; set; }
        public double ContactPositionX { get; set; }
        public double ContactPositionY { get; set; }
        public double ContactPositionZ { get; set; }
        public double HitSpinAxis { get; set; }
        /// <summary>
        /// The hit trajectory is 27 separate doubles, nine per axis named c0 to c8, so code that
        /// needs them together must collect them by name.
        /// </summary>
        public double HitTrajectoryXc0 { get; set; }
        public double HitTrajectoryXc1 { get; set; }
        public double HitTrajectoryXc2 { get; set; }
        public double HitTrajectoryXc3 { get; set; }
        public double HitTrajectoryXc4 { get; set; }
        public double HitTrajectoryXc5 { get; set; }
        public double HitTrajectoryXc6 { get; set; }
        public double HitTrajectoryXc7 { get; set; }
        public double HitTrajectoryXc8 { get; set; }
        public double HitTrajectoryYc0 { get; set; }
        public double HitTrajectoryYc1 { get; set; }
        public double HitTrajectoryYc2 { get; set; }
        public double HitTrajectoryYc3 { get; set; }
        public double HitTrajectoryYc4 { get; set; }
        public double HitTrajectoryYc5 { get; set; }
        public double HitTrajectoryYc6 { get; set; }
        public double HitTrajectoryYc7 { get; set; }
        public double HitTrajectoryYc8 { get; set; }
        public double HitTrajectoryZc0 { get; set; }
        public double HitTrajectoryZc1 { get; set; }
        public double HitTrajectoryZc2 { get; set; }
        public double HitTrajectoryZc3 { get; set; }
        public double HitTrajectoryZc4 { get; set; }
        public double HitTrajectoryZc5 { get; set; }
        public double HitTrajectoryZc6 { get; set; }
        public double HitTrajectoryZc7 { get; set; }
        public double HitTrajectoryZc8 { get; set; }
        public double MaxHeight { get; set; }
        /// <summary>
        /// MeasuredDurationMillis is a long, like the other time fields here, so only whole values
        /// fit.
        /// </summary>
        public long MeasuredDurationMillis { get; set; }
    }
}
