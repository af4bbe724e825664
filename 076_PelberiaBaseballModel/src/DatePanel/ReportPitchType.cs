/*
 * Report pitch types with explicit numbers: None is 0, Overall is -1 and Unknown is 1. Values then
 * run consecutively up to Pitchout (18), and Riseball restarts at 20, so no member has the value
 * 19.
 */
namespace Pelberia.Baseball.Model.DatePanel;
public enum ReportPitchType
{
    None = 0,
    Overall = -1,
    Unknown = 1,
    Changeup,
    Curveball,
    Cutter,
    EephusPitch,
    Fastball,
    Forkball,
    FourSeam,
    KnuckleCurve,
    Knuckleball,
    Screwball,
    Sinker,
    Slider,
    Splitter,
    TwoSeam,
    AutomaticBall,
    IntentionalBall,
    Pitchout,
    Riseball = 20,
    DropBall,
    BackdoorCurve,
    DropCurve,
    OffSpeed,
    Slurve,
    Sweeper,
}
