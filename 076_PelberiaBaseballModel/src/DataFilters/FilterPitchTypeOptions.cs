/*
 * Lists pitch-type filter choices. Single pitch types use explicit values from 1 to 26, and
 * grouped choices start at 10000.
 */
namespace Pelberia.Baseball.Model.DataFilters
{
    /// <summary>
    /// Represents pitch-type filter options, including standard, advanced, and grouped values.
    /// </summary>
    public enum FilterPitchTypeOptions
    {
        None = 0,
        Unknown = 1,
        Changeup = 2,
        Curveball = 3,
        Cutter = 4,
        Eephus = 5,
        Fastball = 6,
        Forkball = 7,
        FastballFourSeam = 8,
        KnuckleCurve = 9,
        Knuckleball = 10,
        Screwball = 11,
        Sinker = 12,
        Slider = 13,
        Splitter = 14,
        FastballTwoSeam = 15,
        AutomaticBall = 16,
        IntentionalBall = 17,
        Pitchout = 18,
        Gyroball = 19,
        /// <summary>
        /// Slurve and Sweeper are declared before Riseball, but their explicit values are 25 and
        /// 26. Declaration order therefore does not match numeric order.
        /// </summary>
        Slurve = 25,
        Sweeper = 26,
        Riseball = 20,
        DropBall = 21,
        BackdoorCurve = 22,
        DropCurve = 23,
        OffSpeed = 24,
        /// <summary>
        /// All is fixed at 10000, so the members after it count up implicitly: AllFastballs is
        /// 10001 and AllExcludingUnknown is 10004. This leaves 27 to 9999 unused.
        /// </summary>
        All = 10000,
        AllFastballs,
        AllBreakingBalls,
        AllOffSpeed,
        AllExcludingUnknown,
    }
}
