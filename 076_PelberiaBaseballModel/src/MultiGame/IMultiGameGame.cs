using Pelberia.Baseball.Model.Games;

namespace Pelberia.Baseball.Model.MultiGame;

/// <summary>
/// Interface for a multi-session game, with a database ID.
/// </summary>
public interface IMultiGameGame : IReadOnlyGame, IMultiSessionSession, IEquatable<IMultiGameGame>
{
    /// <summary>
    /// The score of the game.
    /// </summary>
    IReadOnlyScore Score { get; }

    /// <summary>
    /// All events for the game. Each event represents a fully played at-bat, that ended in an out or a reach safely base.
    /// </summary>
    IEnumerable<IMultiGameAtBatEvent> Events { get; }
}
