/*
 * Lists who takes part in a practice session; Human is the zero default.
 */
namespace LanvaLix.Baseball.Practice;

public enum PracticeSessionPlayerType
{
    Human = 0,
    Machine = 1,
    Coach = 2,
    GhostRunnerA = 3,
    GhostRunnerB = 4,
    GhostRunnerC = 5,
}
