using System.ComponentModel.DataAnnotations;

namespace Pelberia.Baseball.Model.Games
{
    /// <summary>
    /// Values follow declaration order, so new members must be appended to keep stored numbers
    /// stable. AutomaticBall, IntentionalBall and Pitchout are listed alongside real pitch types,
    /// so code reading this field can receive them.
    /// </summary>
    public enum PitchType
    {
        None,
        Unknown,
        Changeup,
        Curveball,
        Cutter,
        Eephus,
        Fastball,
        Forkball,
        FastballFourSeam,
        KnuckleCurve,
        Knuckleball,
        Screwball,
        Sinker,
        Slider,
        Splitter,
        FastballTwoSeam,
        AutomaticBall,
        IntentionalBall,
        Pitchout,
        Gyroball,
        Riseball,
        DropBall,
        BackdoorCurve,
        DropCurve,
        OffSpeed,
        Slurve,
        Sweeper,

        // Named by the data filters and reports of the baseball model.
        Fastball1Seam,
        Fastball2Seam,
        Fastball4Seam,
        FastSlider,
        Pitchout1,

        // Named by the chart model's pitch type rows (104).
        Palmball,
        Shoot,

        // Named by the baseball app's converters (087).
        Other,
        Overall,
        Ball,
        FoulBall,
        Hit,
        Homerun,
        InPlay,
        Looking,
        PitchOver,
        StikeoutLooking,
        StikeoutSwinging,
        Swinging,
    }
}
