
/*
 * Names the move or throw used in a pickoff attempt; None is 0.
 */
namespace Pelberia.Baseball.Model.Games
{
    public enum PickOffAttemptThrowType
    {
        None,
        StepOff,
        DirectStep,
        JumpTurn,
        NoStep,
        FromKnees,
        Standing,
        Running
    }
}
