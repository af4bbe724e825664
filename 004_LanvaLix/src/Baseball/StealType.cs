/*
 * Lists steal attempt kinds, including the double-steal variants, with Unknown at zero.
 */
namespace LanvaLix.Baseball;

public enum StealType
{
    Unknown = 0,
    StraightSteal = 1,
    DelayedSteal = 2,
    DoubleSteal = 3,
    DoubleStealLeadRunner = 4,
    DoubleStealTrainRunner = 5
}
