/*
 * Immutable record of one runner's movement on a play: the base left, the base reached, how the
 * move ended and which game player ran, all fixed at construction.
 */
namespace Pelberia.Baseball.Model.MultiGame
{
    internal sealed class ReadOnlyBaseRunning :
        Games.IReadOnlyBaseRunning
    {
        internal ReadOnlyBaseRunning(int startBase, int endBase, Games.BaseRunningType result,
            Games.IReadOnlyGamePlayer runner)
        {
            FromBase = startBase;
            ToBase = endBase;
            Result = result;
            Runner = runner;
        }

        public int FromBase { get; }

        public int ToBase { get; }

        public Games.BaseRunningType Result { get; }

        public Games.IReadOnlyGamePlayer Runner { get; }
    }
}
