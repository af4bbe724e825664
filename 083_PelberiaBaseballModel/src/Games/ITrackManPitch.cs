/*
 * Extends the read-only pitch contract with settable tracking values for one pitch. These cover
 * release, spin, movement and approach, then the exit, flight and distance of a batted ball, plus
 * catcher pop time. Every member has both get and set, so any holder of this interface can
 * overwrite any value.
 */
using System;

namespace Pelberia.Baseball.Model.Games
{
    public interface ITrackManPitch : IReadOnlyPitch
    {
        double SpinRate { get; set; }

        double ExtensionFeet { get; set; }

        /// <summary>
        /// Tilt is the only nullable member, so an absent tilt stays apart from a zero value.
        /// </summary>
        TimeSpan? Tilt { get; set; }

        double EffectiveSpeed { get; set; }

        double BreakInchesHorizontal { get; set; }


        double BreakInchesVertical { get; set; }

        double BreakInchesVerticalInduced { get; set; }

        double ReleaseVerticalAngle { get; set; }

        double ReleaseHorizontalAngle { get; set; }

        double SpinAxis { get; set; }

        double VerticalApproachAngle { get; set; }

        double HorizontalApproachAngle { get; set; }

        double ReleasePositionInchesVertical { get; set; }

        double ReleasePositionInchesHorizontal { get; set; }

        double PlateSpeedMph { get; set; }

        /// <summary>
        /// TimeToPlate, BallHangTime and CatcherPopTime are not nullable, so an absent value can
        /// only appear as a default such as TimeSpan.Zero.
        /// </summary>
        TimeSpan TimeToPlate { get; set; }

        double ExitSpeedMph { get; set; }

        double LaunchAngleDegrees { get; set; }

        double ExitDirectionAngle { get; set; }

        double ContactSpinRpm { get; set; }

        double BearingFeetHorizontal { get; set; }

        double ContactDistanceFeet { get; set; }

        double DistanceLastTracked { get; set; }

        TimeSpan BallHangTime { get; set; }

        TimeSpan CatcherPopTime { get; set; }
    }
}
