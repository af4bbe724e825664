/*
 * Lists pitcher pickoff moves, numbered from DirectStep 1 to StepOff 4, with no zero.
 */
namespace LanvaLix.Baseball.Consolidated.Source;

public enum PickoffAttemptTypePitcher
{
    DirectStep = 1,
    JumpTurn,
    NoStep,
    StepOff
}
