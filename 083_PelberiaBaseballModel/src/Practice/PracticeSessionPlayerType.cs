
/*
 * Names the kind of participant in a practice session; Human is 0.
 */
namespace Pelberia.Baseball.Model.Practice
{
    public enum PracticeSessionPlayerType
    {
        Human,
        Machine,
        Coach,
        GhostRunnerA,
        GhostRunnerB,
        GhostRunnerC,
    }
}
