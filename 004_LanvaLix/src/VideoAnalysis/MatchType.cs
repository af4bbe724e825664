using System;

namespace LanvaLix.VideoAnalysis
{
    /// <summary>
    /// Each name gives the detected event followed by the logged one, for example PitchPickoff is a
    /// detected pitch that was logged as a pickoff.
    /// </summary>
    public enum MatchType
    {
        Action = 0, // undocumented action
        PitchPitch = 1, // correct pitch but wrong starting point
        PitchPickoff = 2, // pitch vs pickoff
        PitchNothing = 3, // pitch where there is nothing
        PickoffPitch = 4, // pickoff vs pitch
        PickoffPickoff = 5, // correct pickoff but wrong starting point
        PickoffNothing = 6, // pickoff vs nothing
        NothingPitch = 7, // no motion but logged pitch
        NothingPickoff = 8, // no motion but logged pickoff
        NothingWarmup = 9, // no motion logged warmup 
        SomethingWarmup = 10 // motion vs logged warmup
    }
}
