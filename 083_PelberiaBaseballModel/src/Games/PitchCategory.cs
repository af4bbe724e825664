
/*
 * Groups pitches into three broad kinds, with None as the zero default.
 */
namespace Pelberia.Baseball.Model.Games
{
    public enum PitchCategory
    {
        None,
        Fastball,
        Offspeed,
        Special
    }
}
