/*
 * Lists catcher pickoff throw positions, numbered as FromKnees 1, Running 2 and Standing 3.
 */
namespace LanvaLix.Baseball.Consolidated.Source;

public enum PickoffAttemptTypeCatcher
{
    FromKnees = 1,
    Running,
    Standing
}
