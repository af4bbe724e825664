/*
 * Full measured and logged data for one pitch, implementing IPitchBase: speeds, strike-zone
 * bounds, zone and result classifications, release, break, approach and spin values, and per-axis
 * trajectory values. All members are independent auto-properties, so values that sound derived,
 * such as PitchSpeedDrop or BreakInchesVerticalInduced, are stored as given and never computed.
 * Apart from Tilt and SpinAxis3dTilt, every member is non-nullable, so an unmeasured number reads
 * as 0.
 */
using LanvaLix.Baseball;
using LanvaLix.Baseball.Consolidated.Source;
using System;
using PitchKind = LanvaLix.Baseball.Consolidated.Source.PitchKind;

namespace Pelberia.Baseball.DataContracts.Source
{
    public class Pitch : IPitchBase
    {
        /// <summary>
        /// PitchSpeedMph, ReleaseSpeedMph, EffectiveSpeedMph and PlateSpeedMph are four separate
        /// speeds, and none is filled from another.
        /// </summary>
        public double PitchSpeedMph
        {
            get;
            set;
        }

        public double Px
        {
            get;
            set;
        }

        public double Pz
        {
            get;
            set;
        }

        public double ReleaseSpeedMph
        {
            get;
            set;
        }

        public double SpinRpm
        {
            get;
            set;
        }
        /// <summary>
        /// The strike zone has bottom and top values named in inches; nothing here checks that the
        /// bottom is below the top.
        /// </summary>
        public double StrikeZoneInchesBottom
        {
            get;
            set;
        }

        public double StrikeZoneInchesTop
        {
            get;
            set;
        }

        /// <summary>
        /// PitchZone is a single int, while IntendedPitchZone is an array that may be null or list
        /// several zones.
        /// </summary>
        public int PitchZone {
            get;
            set;
        }

        public PitchZoneGroup PitchZoneGroup {
            get;
            set;
        }

        /// <summary>
        /// PitchKind and PitchKindAuto share the Consolidated.Source type through the alias and are
        /// set independently.
        /// </summary>
        public PitchKind PitchKind {
            get;
            set;
        }

        public PitchKind PitchKindAuto {
            get;
            set;
        }

        public PitchResult PitchResult {
            get;
            set;
        }

        /// <summary>
        /// LegacyEvent keeps a PitchType value beside PitchResult and PitchResultModifier; the
        /// three are not reconciled here.
        /// </summary>
        public PitchType LegacyEvent {
            get;
            set;
        }

        public PitchResultModifier PitchResultModifier {
            get;
            set;
        }

        public double BreakLength {
            get;
            set;
        }

        public bool LastInPlateAppearance {
            get;
            set;
        }

        public int Score {
            get;
            set;
        }

        public double ExtensionFeet {
            get;
            set;
        }

        public bool BallInDirt {
            get;
            set;
        }

        //sometimes a pitch can be determined to be "fat" or "good", which is an important metric like PitchZone
        //to explain the result of a pitch.
        public PitchExecution PitchExecution {
            get;
            set;
        }

        public int[] IntendedPitchZone {
            get;
            set;
        }

        public SwingResult SwingResult{
            get;
            set;
        }

        /// <summary>
        /// The Obsolete attribute makes any use of SpinTilt raise a compiler warning and names Tilt
        /// in its place.
        /// </summary>
        [Obsolete("Deprecated by Tilt.")]
        public double SpinTilt {
            get;
            set;
        }

        /// <summary>
        /// Tilt is nullable, so unlike the numeric fields an absent tilt is null rather than a zero
        /// TimeSpan.
        /// </summary>
        public TimeSpan? Tilt
        {
            get;
            set;
        }

        public double EffectiveSpeedMph
        {
            get;
            set;
        }

        public double BreakInchesHorizontal
        {
            get;
            set;
        }

        public double BreakInchesVertical
        {
            get;
            set;
        }

        public long PitchTimeToPlateMillis
        {
            get;
            set;
        }

        /// <summary>
        /// The name says UTC, but a DateTime's Kind is not checked here; left unset it holds
        /// DateTime.MinValue.
        /// </summary>
        public DateTime PitchReleaseTimeUtc
        {
            get;
            set;
        }

        /// <summary>
        /// Release position has horizontal and vertical values named in inches, and the release
        /// angles are separate doubles.
        /// </summary>
        public double ReleasePositionInchesHorizontal
        {
            get;
            set;
        }

        public double ReleasePositionInchesVertical
        {
            get;
            set;
        }

        public double ReleaseVerticalAngle {
            get;
            set;
        }

        public double ReleaseHorizontalAngle {
            get;
            set;
        }

        /// <summary>
        /// Stored next to BreakInchesVertical and BreakLength; none of the three is derived from
        /// another.
        /// </summary>
        public double BreakInchesVerticalInduced
        {
            get;
            set;
        }

        public double VerticalApproachAngle {
            get;
            set;
        }

        public double HorizontalApproachAngle {
            get;
            set;
        }

        public double PitchLastMeasuredX {
            get;
            set;
        }

        public double PitchLastMeasuredY {
            get;
            set;
        }

        public double PitchLastMeasuredZ {
            get;
            set;
        }

        /// <summary>
        /// Pitch trajectory holds three values per axis, indexed 0 to 2, for X, Y and Z: nine
        /// doubles.
        /// </summary>
        public double PitchTrajectoryXc0 {
            get;
            set;
        }

        public double PitchTrajectoryXc1 {
            get;
            set;
        }

        public double PitchTrajectoryXc2 {
            get;
            set;
        }

        public double PitchTrajectoryYc0 {
            get;
            set;
        }

        public double PitchTrajectoryYc1 {
            get;
            set;
        }

        public double PitchTrajectoryYc2 {
            get;
            set;
        }

        public double PitchTrajectoryZc0 {
            get;
            set;
        }

        public double PitchTrajectoryZc1 {
            get;
            set;
        }

        public double PitchTrajectoryZc2 {
            get;
            set;
        }

        public double PitchSpeedDrop
        {
            get;
            set;
        }

        /// <summary>
        /// SpinAxis is a single double, separate from the SpinAxis3d group below.
        /// </summary>
        public double SpinAxis
        {
            get;
            set;
        }

        public double PlateSpeedMph
        {
            get;
            set;
        }

        /// <summary>
        /// Pfxx, Pfxz and the group that follows carry no unit in their names, unlike the Mph,
        /// Inches and Feet fields above.
        /// </summary>
        public double Pfxx
        {
            get;
            set;
        }

        public double Pfxz
        {
            get;
            set;
        }

        public double X0
        {
            get;
            set;
        }

        public double Y0
        {
            get;
            set;
        }

        public double Z0
        {
            get;
            set;
        }
        public double Vx0
        {
            get;
            set;
        }

        public double Vy0
        {
            get;
            set;
        }

        public double Vz0
        {
            get;
            set;
        }

        public double Ax
        {
            get;
            set;
        }

        public double Ay
        {
            get;
            set;
        }

        public double Az
        {
            get;
            set;
        }

        /// <summary>
        /// The five SpinAxis3d members are the transverse and longitudinal angles, active spin
        /// rate, spin efficiency and a nullable tilt.
        /// </summary>
        public double SpinAxis3dTransverseAngle
        {
            get;
            set;
        }

        public double SpinAxis3dLongitudinalAngle
        {
            get;
            set;
        }

        public double SpinAxis3dActiveSpinRate
        {
            get;
            set;
        }

        public double SpinAxis3dSpinEfficiency
        {
            get;
            set;
        }

        /// <summary>
        /// Nullable like Tilt, and the two are stored independently.
        /// </summary>
        public TimeSpan? SpinAxis3dTilt
        {
            get;
            set;
        }
    }
}
