/*
 * Lists infield shift alignments; values after None are implicit, so Unknown is 10, and inserting
 * a member would renumber every later one.
 */
namespace LanvaLix.Baseball.Consolidated.Source;

public enum DefensiveAlignmentInfield
{
    None = 0,
    StraightUp,
    ShiftLeft,
    ExtremeShiftLeft,
    ShiftRight,
    ExtremeShiftRight,
    OverShift,
    ExtremeShift,
    PartialShiftLeft,
    PartialShiftRight,
    Unknown
}
