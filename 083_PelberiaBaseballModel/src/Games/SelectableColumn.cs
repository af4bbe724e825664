
/*
 * Names the columns a pitch table can show, from count and pitch type through tracking
 * measurements to swing and execution fields.
 */
namespace Pelberia.Baseball.Model.Games
{
    public enum SelectableColumn
    {
        /// <summary>
        /// None is 0, so an unset column reads as None.
        /// </summary>
        None,
      

        /// <summary>
        /// Values are implicit and follow order, so inserting or moving a member renumbers every
        /// column after it.
        /// </summary>
        Count,
        PitchType,
        PitchResultIcon,
        PitchVelocity,
        PitchResult,
        BaserunnerMovement,
        BipType,
        BipResult,
        BipHardness,
        NonBipResult,




        /// <summary>
        /// Blank lines between groups do not skip numbers: VerticalReleaseAngle is 11, right after
        /// NonBipResult at 10.
        /// </summary>
        VerticalReleaseAngle,
        HorizontalReleaseAngle,
        SpinRate,
        SpinAxis,
        Tilt,

        ReleaseHeight,
        ReleaseSide,
        Extension,
        VerticalBreak,
        InducedVerticalBreak,
        HorizontalBreak,
        HomePlateSpeed,
        VerticalApproachAngle,
        HorizontalApproachAngle,
        TimeToHomePlate,
        EffectiveVelocity,
        ExitVelocity,
        LaunchAngle,
        Direction,
        HitSpinRate,
        EstimatedHitDistance,
        LastTrackedDistance,
        Bearing,
        HangTime,
        CatcherPopTime,

        SwingResultIcon,
        SwingResult,
        SessionBipType,

        PitchExecution,
        PitchExecutionIcon,
        IntendedLocation,
        PitchDelivery,

        // Named by the baseball app's converters (087).
        VeloCv,
        VeloStdMph,
        VeloVarMph,
    };
}
