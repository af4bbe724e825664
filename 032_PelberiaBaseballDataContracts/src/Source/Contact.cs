/*
 * Batted-ball contact for one play: manual and automatic contact types, impact, field zone, a
 * broken-bat flag, exit and launch measurements, landing and fielding locations, timings and
 * per-axis hit trajectory values. Every numeric member is a non-nullable double or long, so an
 * unmeasured value reads as 0.
 */
using LanvaLix.Baseball;
using LanvaLix.Baseball.Consolidated.Source;
using FieldZone = LanvaLix.Baseball.Consolidated.Source.FieldZone;

namespace Pelberia.Baseball.DataContracts.Source
{
    public class Contact
    {
        /// <summary>
        /// ContactTypeAuto and ContactType share the Trajectory type and are stored independently;
        /// nothing here copies one into the other.
        /// </summary>
        public Trajectory ContactTypeAuto {
            get;
            set;
        }

        public Trajectory ContactType {
            get;
            set;
        }

        public HardSoft ContactImpact {
            get;
            set;
        }

        /// <summary>
        /// The file's alias fixes this to the Consolidated.Source FieldZone even though
        /// LanvaLix.Baseball is imported too.
        /// </summary>
        public FieldZone FieldZone {
            get;
            set;
        }

        public bool BrokenBat {
            get;
            set;
        }

        /// <summary>
        /// ExitDirectionAngle and LaunchAngleDegrees are separate angles, and only the second names
        /// its unit.
        /// </summary>
        public double ExitSpeedMph {
            get;
            set;
        }

        public double ExitDirectionAngle {
            get;
            set;
        }

        public double BearingFeetHorizontal {
            get;
            set;
        }

        /// <summary>
        /// Landing and fielding locations are two separate X/Y points with no Z value.
        /// </summary>
        public double LandingLocationX {
            get;
            set;
        }

        public double LandingLocationY {
            get;
            set;
        }

        public double FieldingLocationX {
            get;
            set;
        }

        public double FieldingLocationY {
            get;
            set;
        }

        public double LaunchAngleDegrees {
            get;
            set;
        }

        public double SpinRpm {
            get;
            set;
        }

        /// <summary>
        /// DistanceFeet and DistanceLastTracked are stored independently, and the second carries no
        /// unit in its name.
        /// </summary>
        public double DistanceFeet {
            get;
            set;
        }

        /// <summary>
        /// Hang, zone and ground-ball times are longs named in milliseconds.
        /// </summary>
        public long BallHangTimeMillis {
            get;
            set;
        }

        public long ZoneTimeMillis {
            get;
            set;
        }

        public long GroundBallTimeMillis {
            get;
            set;
        }

        /// <summary>
        /// The three PositionAt110 values form one X, Y, Z point.
        /// </summary>
        public double PositionAt110X {
            get;
            set;
        }

        public double PositionAt110Y {
            get;
            set;
        }

        public double PositionAt110Z {
            get;
            set;
        }

        public double DistanceLastTracked {
            get;
            set;
        }

        /// <summary>
        /// Contact position is a full X, Y, Z point, unlike the two-axis landing and fielding
        /// locations.
        /// </summary>
        public double ContactPositionX {
            get;
            set;
        }

        public double ContactPositionY {
            get;
            set;
        }

        public double ContactPositionZ {
            get;
            set;
        }

        /// <summary>
        /// HitSpinAxis sits apart from SpinRpm, and neither is derived from the trajectory values
        /// below.
        /// </summary>
        public double HitSpinAxis {
            get;
            set;
        }

        /// <summary>
        /// Hit trajectory holds nine values per axis, indexed 0 to 8, for X, Y and Z: 27 doubles,
        /// against three per axis for the pitch and catcher throw trajectories.
        /// </summary>
        public double HitTrajectoryXc0 {
            get;
            set;
        }

        public double HitTrajectoryXc1 {
            get;
            set;
        }

        public double HitTrajectoryXc2 {
            get;
            set;
        }

        public double HitTrajectoryXc3 {
            get;
            set;
        }

        public double HitTrajectoryXc4 {
            get;
            set;
        }

        public double HitTrajectoryXc5 {
            get;
            set;
        }

        public double HitTrajectoryXc6 {
            get;
            set;
        }

        public double HitTrajectoryXc7 {
            get;
            set;
        }

        public double HitTrajectoryXc8 {
            get;
            set;
        }

        public double HitTrajectoryYc0 {
            get;
            set;
        }

        public double HitTrajectoryYc1 {
            get;
            set;
        }

        public double HitTrajectoryYc2 {
            get;
            set;
        }

        public double HitTrajectoryYc3 {
            get;
            set;
        }

        public double HitTrajectoryYc4 {
            get;
            set;
        }

        public double HitTrajectoryYc5 {
            get;
            set;
        }

        public double HitTrajectoryYc6 {
            get;
            set;
        }

        public double HitTrajectoryYc7 {
            get;
            set;
        }

        public double HitTrajectoryYc8 {
            get;
            set;
        }

        public double HitTrajectoryZc0 {
            get;
            set;
        }

        public double HitTrajectoryZc1 {
            get;
            set;
        }

        public double HitTrajectoryZc2 {
            get;
            set;
        }

        public double HitTrajectoryZc3 {
            get;
            set;
        }

        public double HitTrajectoryZc4 {
            get;
            set;
        }

        public double HitTrajectoryZc5 {
            get;
            set;
        }

        public double HitTrajectoryZc6 {
            get;
            set;
        }

        public double HitTrajectoryZc7 {
            get;
            set;
        }

        public double HitTrajectoryZc8 {
            get;
            set;
        }

        /// <summary>
        /// MaxHeight carries no unit in its name; MeasuredDurationMillis is a long named in
        /// milliseconds.
        /// </summary>
        public double MaxHeight {
            get;
            set;
        }

        public long MeasuredDurationMillis {
            get;
            set;
        }
    }
}
