/*
 * Lists pitch-result filter choices. The individual results are 1 to 9, and AllStrikes (10) and
 * AllSwings (11) are groupings.
 */
namespace Pelberia.Baseball.Model.DataFilters
{
    /// <summary>
    /// Represents pitch-by-pitch outcome filters.
    /// </summary>
    public enum PitchResultFilterOption : int
    {
        None = 0,
        Ball,
        StrikeTaken,
        StrikeSwing,
        Foul,
        BallInPlay,
        Other,
        AutoBall,
        AutoStrike,
        IllegalPitch,
        AllStrikes,
        AllSwings,
    }
}
