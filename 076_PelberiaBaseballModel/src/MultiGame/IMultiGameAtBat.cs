/*
 * A read-only at bat that adds runs batted in, its inning half, an id and a baseball flag, and can
 * be compared with other at bats.
 */
using Pelberia.Baseball.Model.Games;

namespace Pelberia.Baseball.Model.MultiGame;
public interface IMultiGameAtBat : IReadOnlyAtBat, IComparable<IReadOnlyAtBat>, IComparable<IMultiGameAtBat>
{
    int RunsBattedIn { get; }

    IMultiGameInningHalf InningHalf { get; }

    EntityId Id { get; }

    bool IsBaseball { get; }
}
