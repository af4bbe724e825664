/*
 * Lists pitch types with explicit values from None at 0 to Sweeper at 26. None and Unknown are
 * separate values, and AutomaticBall, IntentionalBall and Pitchout share the enum with the thrown
 * pitch kinds.
 */
namespace LanvaLix.Baseball.Consolidated.Source
{
    public enum PitchKind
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
        Riseball = 20,
        DropBall = 21,
        BackdoorCurve = 22,
        DropCurve = 23,
        OffSpeed = 24,
        Slurve = 25,
        Sweeper = 26
    }
}
