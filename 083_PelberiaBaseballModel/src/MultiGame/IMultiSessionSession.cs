/*
 * Gives a session's practice type and the array of groups it holds.
 */
using Pelberia.Baseball.Model.Practice;

namespace Pelberia.Baseball.Model.MultiGame
{
    public interface IMultiSessionSession
    {
        PracticeSessionType SessionType { get; }

        PracticeSessionGroup[] SessionGroups { get; }
    }
}
