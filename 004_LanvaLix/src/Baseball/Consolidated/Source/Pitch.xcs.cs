/*
 * Per-pitch measurement record: speeds, release and plate positions and velocities, break, spin,
 * strike-zone bounds, timing, and the pitch's classification and result. Units are spelled in the
 * property names (inches, mph, feet, degrees, rpm, milliseconds). PitchPhase2 and PitchPhase3 each
 * declare a subset of these properties with identical names and types, and PracticePitch derives
 * from this class. Most values are non-nullable doubles, so an unset value reads as 0 and cannot
 * be told apart from a measured zero.
 */
using System;

namespace LanvaLix.Baseball.Consolidated.Source
{
    public class Pitch
    {
        public double PitchSpeedMph { get; set; }
        public double Px { get; set; }
        public double Pz { get; set; }
        public double LocationInchesHorizontal { get; set; }
        public double LocationInchesVertical { get; set; }
        public double LocationInchesDepth { get; set; }
        public double ArmAngleDegrees { get; set; }
        public double ReleasePositionInchesHorizontal { get; set; }       
        public double ReleasePositionInchesVertical { get; set; }
        public double ReleasePositionInchesDepth { get; set; }
        public double ReleaseSpeedMph { get; set; }
        public double ReleaseVelocityMphHorizontal { get; set; }
        public double ReleaseVelocityMphVertical { get; set; }
        public double ReleaseVelocityMphDepth { get; set; }
        public double EffectiveSpeedMph { get; set; }
        public double BreakInchesHorizontal { get; set; }
        public double BreakInchesVertical { get; set; }
        public double PlateSpeedMph { get; set; }
        public double PlateVelocityMphHorizontal { get; set; }
        public double PlateVelocityMphVertical { get; set; }
        public double PlateVelocityMphDepth { get; set; }
        public double SpinRpm { get; set; }
        /// <summary>
        /// Marked obsolete in favour of Tilt; using it still compiles but raises a compiler
        /// warning, since the attribute does not set the error flag.
        /// </summary>
        [Obsolete("Deprecated by Tilt.")]
        public double SpinTilt { get; set; }
        /// <summary>
        /// Tilt is a nullable TimeSpan, so unlike SpinTilt it can be null, which stays distinct
        /// from a zero tilt.
        /// </summary>
        public TimeSpan? Tilt { get; set; }
        public double StrikeZoneInchesBottom { get; set; }
        public double StrikeZoneInchesTop { get; set; }
        public int PitchZone { get; set; }
        public long PitchTimeToPlateMillis { get; set; }
        /// <summary>
        /// A plain DateTime, so an unset release time reads as DateTime.MinValue.
        /// </summary>
        public DateTime PitchReleaseTimeUtc { get; set; }
        public bool BallInDirt { get; set; }
        public PitchZoneGroup PitchZoneGroup { get; set; }
        /// <summary>
        /// PitchKind and PitchKindAuto share one type, so two classifications can be held side by
        /// side; setting one leaves the other unchanged.
        /// </summary>
        public PitchKind PitchKind { get; set; }
        public PitchKind PitchKindAuto { get; set; }
        public PitchResult PitchResult { get; set; }
        /// <summary>
        /// LegacyEvent holds the pitch as a PitchType, the type HittingReportResult and
        /// PitchBoxscoreReportResult use for their Type.
        /// </summary>
        public PitchType LegacyEvent { get; set; }
        public PitchResultModifier PitchResultModifier { get; set; }
        public double X { get; set; }
        public double Y { get; set; }
        public double Pfxx { get; set; }
        public double Pfxz { get; set; }
        public double X0 { get; set; }
        public double Y0 { get; set; }
        public double Z0 { get; set; }
        public double Vx0 { get; set; }
        public double Vy0 { get; set; }
        public double Vz0 { get; set; }
        public double Ax { get; set; }
        public double Ay { get; set; }
        public double Az { get; set; }
        public double BreakAngle { get; set; }
        public double BreakLength { get; set; }
        public double TypeConfidence { get; set; }
        public int Nasty { get; set; }
        public bool RunnerGoing { get; set; }
        public bool LastInPlateAppearance { get; set; }
        public int Score { get; set; }
        public double ExtensionFeet { get; set; }
        public double ReleaseVerticalAngle { get; set; }
        public double ReleaseHorizontalAngle { get; set; }
        public double BreakInchesVerticalInduced { get; set; }
        public double VerticalApproachAngle { get; set; }
        public double HorizontalApproachAngle { get; set; }
        public double PitchLastMeasuredX { get; set; }
        public double PitchLastMeasuredY { get; set; }
        public double PitchLastMeasuredZ { get; set; }
        /// <summary>
        /// Trajectory coefficients come three per axis, c0 to c2 for X, Y and Z; they are stored as
        /// given and nothing here derives them.
        /// </summary>
        public double PitchTrajectoryXc0 { get; set; }
        public double PitchTrajectoryXc1 { get; set; }
        public double PitchTrajectoryXc2 { get; set; }
        public double PitchTrajectoryYc0 { get; set; }
        public double PitchTrajectoryYc1 { get; set; }
        public double PitchTrajectoryYc2 { get; set; }
        public double PitchTrajectoryZc0 { get; set; }
        public double PitchTrajectoryZc1 { get; set; }
        public double PitchTrajectoryZc2 { get; set; }
        public double PitchSpeedDrop { get; set; }
        public double SpinAxis { get; set; }
        public double SpinAxis3dTransverseAngle { get; set; }
        public double SpinAxis3dLongitudinalAngle { get; set; }
        public double SpinAxis3dActiveSpinRate { get; set; }
        public double SpinAxis3dSpinEfficiency { get; set; }
        /// <summary>
        /// A second nullable TimeSpan tilt, independent of Tilt; setting one does not set the
        /// other.
        /// </summary>
        public TimeSpan? SpinAxis3dTilt { get; set; }
    }
}
