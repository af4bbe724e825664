using System;
using LanvaLix.Baseball;
using LanvaLix.Baseball.Consolidated.Source;
using PitchKind = LanvaLix.Baseball.Consolidated.Source.PitchKind;

namespace Pelberia.Baseball.DataContracts.Source
{
    /// <summary>
    /// Pitch tracking measurements, mutable through setters. Every numeric member is a non-nullable
    /// double, so a measurement that is absent cannot be told apart from a real 0.
    /// </summary>
    public interface IPitchBase
    {
        double PitchSpeedMph { get; set; }
        double Px { get; set; }
        double Pz { get; set; }
        /// <summary>
        /// release_speed_mph - "data.release_speed_mph": { "$ref": "velocity-mph.json#" }
        /// </summary>
        double ReleaseSpeedMph { get; set; }

        /// <summary>
        /// spin_rpm - "data.spin_rpm": { "$ref": "spin-rpm.json#" }
        /// </summary>
        double SpinRpm { get; set; }
        /// <summary>
        /// strike_zone_inches_bottom - "data.strike_zone_inches_bottom": { "$ref": "strike-zone-inches.json#" }
        /// </summary>
        double StrikeZoneInchesBottom { get; set; }
        /// <summary>
        /// strike_zone_inches_top - "data.strike_zone_inches_top": { "$ref": "strike-zone-inches.json#" }
        /// </summary>
        double StrikeZoneInchesTop { get; set; }
        /// <summary>
        /// Scalar zone number; IntendedPitchZone below is an array, so the two cannot be compared
        /// directly.
        /// </summary>
        int PitchZone { get; set; }
        PitchZoneGroup PitchZoneGroup { get; set; }
        PitchKind PitchKind { get; set; }
        /// <summary>
        /// Stored beside PitchKind so that the automatic classification and the assigned kind are
        /// both kept.
        /// </summary>
        PitchKind PitchKindAuto { get; set; }
        PitchResult PitchResult { get; set; }

        /// <summary>
        /// pitchEvent - "data.pitchEvent": 
        /// ['undefined'] 
        /// b (Ball), c (Called Strike), l (Ball in Dirt), u (
        /// foul), v (Foul Bunt), s (
        /// Swinging Strike), t (Foul Tip), hb (Hit by Pitch), ball_swinging (Ball swinging), f (
        /// Foul), x (World Series Challenge), wp (Wild Pitch), pb (PassedBall), i (Intentional Ball), bd (Bolted Down Bunt), d (De
        /// fensive
        /// Shift), foul_ball_2strikes (FoulBall--2Strikes)
        /// </summary>
        PitchType LegacyEvent { get; set; }

        /// <summary>
        /// pitchResultModifier - "data.pitchResultModifier": { "$ref": "source/pitch-result-modifier.json#" },
        /// </summary>
        PitchResultModifier PitchResultModifier { get; set; }

        /// <summary>
        /// break_length - "data.break_length": { "$ref": "break-length.json#" }
        /// </summary>
        double BreakLength { get; set; }

        /// <summary>
        /// last_in_plate_appearance - boolean
        /// </summary>
        bool LastInPlateAppearance { get; set; }
        /// <summary>
        /// An int here, while IEventEntity.Score is a bool.
        /// </summary>
        int Score { get; set; }
        double ExtensionFeet { get; set; }
        PitchExecution PitchExecution { get; set; }

        /// <summary>
        /// intended_pitch_zone - intended_pitch_zone - an array, this is new
        /// </summary>
        int[] IntendedPitchZone { get; set; }
        SwingResult SwingResult { get; set; }
        /// <summary>
        /// Any code that still sets or reads SpinTilt draws a compiler warning from Obsolete; new
        /// code should use Tilt.
        /// </summary>
        [Obsolete("Deprecated by Tilt.")]
        double SpinTilt { get; set; }
        /// <summary>
        /// Nullable TimeSpan, so a tilt that is absent is distinct from zero; SpinAxis3dTilt at the
        /// end uses the same form.
        /// </summary>
        TimeSpan? Tilt { get; set; }
        double EffectiveSpeedMph { get; set; }
        double BreakInchesHorizontal { get; set; }
        double BreakInchesVertical { get; set; }
        /// <summary>
        /// Duration held as a long count of milliseconds; PitchReleaseTimeUtc is a DateTime, so the
        /// two need a conversion before they can be combined.
        /// </summary>
        long PitchTimeToPlateMillis { get; set; }
        DateTime PitchReleaseTimeUtc { get; set; }

        /// <summary>
        /// release_position_inches_horizontal - "data.release_position_inches_horizontal": { "$ref": "release-position-inches-horizontal.json#" }
        /// </summary>
        double ReleasePositionInchesHorizontal { get; set; }

        /// <summary>
        /// release_position_inches_vertical - "data.release_position_inches_vertical": { "$ref": "release-position-inches-vertical.json#" }
        /// </summary>
        double ReleasePositionInchesVertical { get; set; }

        /// <summary>
        /// release_vertical_angle - "data.release_vertical_angle": { "$ref": "release-angle.json#" }
        /// </summary>
        double ReleaseVerticalAngle { get; set; }

        /// <summary>
        /// release_horizontal_angle - "data.release_horizontal_angle": { "$ref": "release-angle.json#" }
        /// </summary>
        double ReleaseHorizontalAngle { get; set; }

        /// <summary>
        /// break_inches_vertical_induced - "data.break_inches_vertical_induced": { "$ref": "break-inches-vertical-induced.json#" }
        /// </summary>
        double BreakInchesVerticalInduced { get; set; }

        /// <summary>
        /// vertical_approach_angle - "data.vertical_approach_angle": { "$ref": "approach-angle.json#" }
        /// </summary>
        double VerticalApproachAngle { get; set; }

        /// <summary>
        /// horizontal_approach_angle - "data.horizontal_approach_angle": { "$ref": "approach-angle.json#" }
        /// </summary>
        double HorizontalApproachAngle { get; set; }

        /// <summary>
        /// pitch_last_measured_x - "data.pitch_last_measured_x": { "$ref": "pitch-last-measured.json#" }
        /// </summary>
        double PitchLastMeasuredX { get; set; }

        /// <summary>
        /// pitch_last_measured_y - "data.pitch_last_measured_y": { "$ref": "pitch-last-measured.json#" }
        /// </summary>
        double PitchLastMeasuredY { get; set; }

        /// <summary>
        /// pitch_last_measured_z - "data.pitch_last_measured_z": { "$ref": "pitch-last-measured.json#" }
        /// </summary>
        double PitchLastMeasuredZ { get; set; }

        /// <summary>
        /// pitch_trajectory_xc0 - "data.pitch_trajectory_xc0": { "$ref": "pitch-trajectory-xc0.json#" }
        /// </summary>
        double PitchTrajectoryXc0 { get; set; }

        /// <summary>
        /// pitch_trajectory_xc1 - "data.pitch_trajectory_xc1": { "$ref": "pitch-trajectory-xc1.json#" }
        /// </summary>
        double PitchTrajectoryXc1 { get; set; }

        /// <summary>
        /// pitch_trajectory_xc2 - "data.pitch_trajectory_xc2": { "$ref": "pitch-trajectory-xc2.json#" }
        /// </summary>
        double PitchTrajectoryXc2 { get; set; }

        /// <summary>
        /// pitch_trajectory_yc0 - "data.pitch_trajectory_yc0": { "$ref": "pitch-trajectory-yc0.json#" }
        /// </summary>
        double PitchTrajectoryYc0 { get; set; }

        /// <summary>
        /// pitch_trajectory_yc1 - "data.pitch_trajectory_yc1": { "$ref": "pitch-trajectory-yc1.json#" }
        /// </summary>
        double PitchTrajectoryYc1 { get; set; }

        /// <summary>
        /// pitch_trajectory_yc2 - "data.pitch_trajectory_yc2": { "$ref": "pitch-trajectory-yc2.json#" }
        /// </summary>
        double PitchTrajectoryYc2 { get; set; }

        /// <summary>
        /// pitch_trajectory_zc0 - "data.pitch_trajectory_zc0": { "$ref": "pitch-trajectory-zc0.json#" }
        /// </summary>
        double PitchTrajectoryZc0 { get; set; }

        /// <summary>
        /// pitch_trajectory_zc1 - "data.pitch_trajectory_zc1": { "$ref": "pitch-trajectory-zc1.json#" }
        /// </summary>
        double PitchTrajectoryZc1 { get; set; }

        /// <summary>
        /// pitch_trajectory_zc2 - "data.pitch_trajectory_zc2": { "$ref": "pitch-trajectory-zc2.json#" }
        /// </summary>
        double PitchTrajectoryZc2 { get; set; }
        /// <summary>
        /// pitch_speed_drop - "data.pitch_speed_drop": { "$ref": "pitch-speed-drop.json#" }
        /// </summary>
        double PitchSpeedDrop { get; set; }

        /// <summary>
        /// spin_axis - "data.spin_axis": { "$ref": "spin-axis.json#" }
        /// </summary>
        double SpinAxis { get; set; }

        /// <summary>
        /// plate_speed_mph - "data.plate_speed_mph": { "$ref": "velocity-mph.json#" }
        /// </summary>
        double PlateSpeedMph { get; set; }

        /// <summary>
        /// pfxx - "data.pfxx": { "$ref": "pfxx.json#" }
        /// </summary>
        double Pfxx { get; set; }

        /// <summary>
        /// pfxz - "data.pfxz": { "$ref": "pfxz.json#" }
        /// </summary>
        double Pfxz { get; set; }

        /// <summary>
        /// x0 - "data.x0": { "$ref": "pitch-start.json#" }
        /// </summary>
        double X0 { get; set; }

        /// <summary>
        /// y0 - "data.y0": { "$ref": "pitch-start.json#" }
        /// </summary>
        double Y0 { get; set; }

        /// <summary>
        /// z0 - "data.z0": { "$ref": "pitch-start.json#" }
        /// </summary>
        double Z0 { get; set; }

        /// <summary>
        /// vx0 - "data.vx0": { "$ref": "pitch-start.json#" }
        /// </summary>
        double Vx0 { get; set; }

        /// <summary>
        /// vy0 - "data.vy0": { "$ref": "pitch-start.json#" }
        /// </summary>
        double Vy0 { get; set; }

        /// <summary>
        /// vz0 - "data.vz0": { "$ref": "pitch-start.json#" }
        /// </summary>
        double Vz0 { get; set; }

        /// <summary>
        /// ax - "data.ax": { "$ref": "pitch-start.json#" }
        /// </summary>
        double Ax { get; set; }

        /// <summary>
        /// ay - "data.ay": { "$ref": "pitch-start.json#" }
        /// </summary>
        double Ay { get; set; }

        /// <summary>
        /// az - "data.az": { "$ref": "pitch-start.json#" }
        /// </summary>
        double Az { get; set; }

        /// <summary>
        /// spin_axis_3d_transverse_angle - "data.spin_axis_3d_transverse_angle": { "$ref": "spin-axis.json#" }
        /// </summary>
        double SpinAxis3dTransverseAngle { get; set; }

        /// <summary>
        /// spin_axis_3d_longitudinal_angle - "data.spin_axis_3d_longitudinal_angle": { "$ref": "spin-axis.json#" }
        /// </summary>
        double SpinAxis3dLongitudinalAngle { get; set; }

        /// <summary>
        /// spin_axis_3d_active_spin_rate - "data.spin_axis_3d_active_spin_rate": { "$ref": "spin-rate.json#" }
        /// </summary>
        double SpinAxis3dActiveSpinRate { get; set; }

        /// <summary>
        /// spin_axis_3d_spin_efficiency - "data.spin_axis_3d_spin_efficiency": { "$ref": "spin-efficiency.json#" }
        /// </summary>
        double SpinAxis3dSpinEfficiency { get; set; }

        /// <summary>
        /// spin_axis_3d_tilt - "data.spin_axis_3d_tilt": { "$ref": "tilt.json#" }
        /// </summary>
        TimeSpan? SpinAxis3dTilt { get; set; }
    }
}
