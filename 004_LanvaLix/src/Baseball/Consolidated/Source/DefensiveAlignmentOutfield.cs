/*
 * Lists outfield alignments, numbered implicitly from None at 0 to ShadeRight at 3.
 */
namespace LanvaLix.Baseball.Consolidated.Source;

public enum DefensiveAlignmentOutfield
{
    None = 0,
    StraightUp,
    ShadeLeft,
    ShadeRight
}
