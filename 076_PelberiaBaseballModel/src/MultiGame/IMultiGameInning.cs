using Pelberia.Baseball.Model.Games;

namespace Pelberia.Baseball.Model.MultiGame;

/// <summary>
/// The multi-game inning.
/// </summary>
public interface IMultiGameInning : IReadOnlyInning, IComparable<IMultiGameInning>
{
    /// <summary>
    /// The game, the inning belongs to.
    /// </summary>
    IMultiGameGame Game { get; }
}
