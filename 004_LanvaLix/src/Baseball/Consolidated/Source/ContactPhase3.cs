/*
 * Holds a subset of Contact's fields with the same names and types. These are positions, spin
 * axis, the 27 hit-trajectory coefficients, height, duration, launch and exit angles, spin,
 * distance, horizontal bearing, hang and zone times, exit speed and the automatic contact type. It
 * leaves out the logged judgements (ContactType, impact, intent, field zone), the fielded and
 * landing locations, ground-ball time and the broken-bat flag.
 */
namespace LanvaLix.Baseball.Consolidated.Source
{
    public class ContactPhase3
    {
        public double PositionAt110X { get; set; }
        public double PositionAt110Y { get; set; }
        public double PositionAt110Z { get; set; }
        public double DistanceLastTracked { get; set; }
        public double ContactPositionX { get; set; }
        public double ContactPositionY { get; set; }
        public double ContactPositionZ { get; set; }
        public double HitSpinAxis { get; set; }
        /// <summary>
        /// The nine coefficients per axis, c0 to c8, match Contact one for one, so copying is a
        /// field-by-field assignment.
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
        public long MeasuredDurationMillis { get; set; }
        /// <summary>
        /// These scalar fields come after the trajectory here but appear in a different order in
        /// Contact, so only the names line them up.
        /// </summary>
        public double LaunchAngleDegrees { get; set; }
        public double ExitDirectionAngle { get; set; }
        public double SpinRpm { get; set; }
        public double DistanceFeet { get; set; }
        public double BearingFeetHorizontal { get; set; }
        public long BallHangTimeMillis { get; set; }
        public double ExitSpeedMph { get; set; }
        public long ZoneTimeMillis { get; set; }
        /// <summary>
        /// Only the automatic contact type is kept here, not the logged ContactType.
        /// </summary>
        public Trajectory ContactTypeAuto { get; set; }
    }
}
