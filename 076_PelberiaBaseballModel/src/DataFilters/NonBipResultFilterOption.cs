/*
 * Lists plate-appearance outcomes that involve no ball in play. None is 0 and Strikeout through
 * Other are 1 to 7.
 */
using Pelberia.Baseball.Model.Games;
namespace Pelberia.Baseball.Model.DataFilters
{
    /// <summary>
    /// Represents non-ball-in-play event outcomes.
    /// </summary>
    public enum NonBipResultFilterOption : int
    {
        None = 0,
        Strikeout,
        Walk,
        IntentionalWalk,
        HitByPitch,
        Interference,
        BatterOutOfBox,
        Other,
    }
}
