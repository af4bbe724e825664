/*
 * Subset of Pitch's properties with the same names and types, covering speeds, both pitch-kind
 * values, result, spin including the SpinAxis3d values, approach and release angles, trajectory
 * coefficients and timing. It omits the location, arm-angle, strike-zone and zone fields that
 * PitchPhase2 carries, and it has no SpinTilt, only the nullable Tilt.
 */
using System;

namespace LanvaLix.Baseball.Consolidated.Source
{
    public class PitchPhase3
    {
        /// <summary>
        /// PitchSpeedMph, ReleaseSpeedMph, EffectiveSpeedMph and PlateSpeedMph are four separate
        /// speeds; none is computed from another here.
        /// </summary>
        public double PitchSpeedMph { get; set; }
        public double Px { get; set; }
        public double Pz { get; set; }
        public double ReleaseSpeedMph { get; set; }
        public double EffectiveSpeedMph { get; set; }
        /// <summary>
        /// Both PitchKind and PitchKindAuto are present, unlike PitchPhase2, which has only
        /// PitchKindAuto.
        /// </summary>
        public PitchKind PitchKind { get; set; }
        public PitchResult PitchResult { get; set; }
        public PitchResultModifier PitchResultModifier { get; set; }
        public PitchType LegacyEvent { get; set; }
        public PitchKind PitchKindAuto { get; set; }
        public double SpinRpm { get; set; }
        public double SpinAxis { get; set; }
        public TimeSpan? Tilt { get; set; }
        public double ReleaseVerticalAngle { get; set; }
        public double ReleaseHorizontalAngle { get; set; }
        public double BreakInchesVerticalInduced { get; set; }
        public double VerticalApproachAngle { get; set; }
        public double HorizontalApproachAngle { get; set; }
        public double PitchLastMeasuredX { get; set; }
        public double PitchLastMeasuredY { get; set; }
        public double PitchLastMeasuredZ { get; set; }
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
        /// <summary>
        /// Non-nullable DateTime; an unset value reads as DateTime.MinValue.
        /// </summary>
        public DateTime PitchReleaseTimeUtc { get; set; }
        /// <summary>
        /// Release position has vertical and horizontal parts only; the depth part that Pitch and
        /// PitchPhase2 hold is absent.
        /// </summary>
        public double ReleasePositionInchesVertical { get; set; }
        public double ReleasePositionInchesHorizontal { get; set; }
        public double ExtensionFeet { get; set; }
        public double BreakInchesVertical { get; set; }
        public double BreakInchesHorizontal { get; set; }
        public double PlateSpeedMph { get; set; }
        public long PitchTimeToPlateMillis { get; set; }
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
        public double SpinAxis3dTransverseAngle { get; set; }
        public double SpinAxis3dLongitudinalAngle { get; set; }
        public double SpinAxis3dActiveSpinRate { get; set; }
        public double SpinAxis3dSpinEfficiency { get; set; }
        /// <summary>
        /// Nullable like Tilt; the two tilts are independent.
        /// </summary>
        public TimeSpan? SpinAxis3dTilt { get; set; }
    }
}
