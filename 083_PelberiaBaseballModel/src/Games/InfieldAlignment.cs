
/*
 * Names how the infield is aligned; None, value 0, is the unset default.
 */
namespace Pelberia.Baseball.Model.Games
{
    public enum InfieldAlignment
    {
        None,
        StraightUp,
        ShiftLeft,
        ExtremeShiftLeft,
        ShiftRight,
        ExtremeShiftRight,
        OverShift,
        ExtremeShift
    }
}
