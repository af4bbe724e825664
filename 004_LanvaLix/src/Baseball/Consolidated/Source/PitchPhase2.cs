/*
 * Subset of Pitch's properties: every one has a property of the same name and type in Pitch, so
 * values can be copied across by name. It leaves out PitchKind, PitchSpeedMph, Px, Pz,
 * ReleaseSpeedMph, EffectiveSpeedMph and the SpinAxis3d values, which PitchPhase3 does carry. The
 * properties are declared in a different order than in Pitch, which does not matter when assigning
 * by name.
 */
using System;

namespace LanvaLix.Baseball.Consolidated.Source
{
    public class PitchPhase2
    {
        public double LocationInchesHorizontal { get; set; }
        public double LocationInchesVertical { get; set; }
        public double LocationInchesDepth { get; set; }
        public double ArmAngleDegrees { get; set; }
        public double ReleasePositionInchesHorizontal { get; set; }
        public double ReleasePositionInchesVertical { get; set; }
        public double ReleasePositionInchesDepth { get; set; }
        public double ReleaseVelocityMphHorizontal { get; set; }
        public double ReleaseVelocityMphVertical { get; set; }
        public double ReleaseVelocityMphDepth { get; set; }
        public double BreakInchesHorizontal { get; set; }
        public double BreakInchesVertical { get; set; }
        public double PlateSpeedMph { get; set; }
        public double PlateVelocityMphHorizontal { get; set; }
        public double PlateVelocityMphVertical { get; set; }
        public double PlateVelocityMphDepth { get; set; }
        public double SpinRpm { get; set; }
        /// <summary>
        /// A plain double with no Obsolete marker here, although Pitch marks its SpinTilt obsolete
        /// in favour of Tilt; this class declares both, and using this one raises no warning.
        /// </summary>
        public double SpinTilt { get; set; }
        public double StrikeZoneInchesBottom { get; set; }
        public double StrikeZoneInchesTop { get; set; }
        public int PitchZone { get; set; }
        public long PitchTimeToPlateMillis { get; set; }
        /// <summary>
        /// Non-nullable, so an unset value reads as DateTime.MinValue.
        /// </summary>
        public DateTime PitchReleaseTimeUtc { get; set; }
        public bool BallInDirt { get; set; }
        public PitchZoneGroup PitchZoneGroup { get; set; }
        /// <summary>
        /// Result and modifier are present, but the pitch kind only appears as PitchKindAuto in
        /// this class.
        /// </summary>
        public PitchResult PitchResult { get; set; }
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
        public double BreakInchesVerticalInduced { get; set; }
        public double ExtensionFeet { get; set; }
        public double HorizontalApproachAngle { get; set; }
        /// <summary>
        /// The only PitchKind property in this class; Pitch and PitchPhase3 also carry a separate
        /// PitchKind.
        /// </summary>
        public PitchKind PitchKindAuto { get; set; }
        public double PitchLastMeasuredX { get; set; }
        public double PitchLastMeasuredY { get; set; }
        public double PitchLastMeasuredZ { get; set; }
        public double PitchSpeedDrop { get; set; }
        public double PitchTrajectoryXc0 { get; set; }
        public double PitchTrajectoryXc1 { get; set; }
        public double PitchTrajectoryXc2 { get; set; }
        public double PitchTrajectoryYc0 { get; set; }
        public double PitchTrajectoryYc1 { get; set; }
        public double PitchTrajectoryYc2 { get; set; }
        public double PitchTrajectoryZc0 { get; set; }
        public double PitchTrajectoryZc1 { get; set; }
        public double PitchTrajectoryZc2 { get; set; }
        public double ReleaseVerticalAngle { get; set; }
        public double ReleaseHorizontalAngle { get; set; }
        public double SpinAxis { get; set; }
        /// <summary>
        /// Nullable, so a missing tilt stays null rather than zero; this class has no
        /// SpinAxis3dTilt.
        /// </summary>
        public TimeSpan? Tilt { get; set; }
        public double VerticalApproachAngle { get; set; }
    }
}
