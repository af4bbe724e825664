/*
 * Lists the ways a baserunner movement can end in an out. None is 0 and each later member is one
 * higher, so Other is 9.
 */
using Pelberia.Baseball.Model.Games;
namespace Pelberia.Baseball.Model.DataFilters
{
    /// <summary>
    /// Represents out-related baserunner movements.
    /// </summary>
    public enum BaserunnerMovementOutOption : int
    {
        None = 0,
        CaughtStealing,
        PickoffCaughtStealing,
        StretchOut,
        RunnerOut,
        RunnerInterference,
        RunnerLeftEarly,
        DoubledOff,
        ForceOut,
        Other,
    }
}
