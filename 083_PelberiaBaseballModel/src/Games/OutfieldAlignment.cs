
/*
 * Names how the outfield is shaded; None, value 0, is the default.
 */
namespace Pelberia.Baseball.Model.Games
{
    public enum OutfieldAlignment
    {
        None,
        StraightUp,
        ShadeLeft,
        ShadeRight
    }
}
