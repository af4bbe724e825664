/*
 * Names what a runner did on a play; None is the zero default.
 */
namespace Pelberia.Baseball.Model.Games
{
    public enum RunKind
    {
        None,
        Score,
        To,
        OutAt,
        DoubledOff,
        Steal,
        BatterInterference,
        CaughtStealing
    }
}
