using Pelberia.Baseball.Model.Games;

namespace Pelberia.Baseball.Model.MultiGame;

/// <summary>
/// The multi-game inning half.
/// </summary>
public interface IMultiGameInningHalf : IReadOnlyInningHalf, IComparable<IMultiGameInningHalf>
{
    /// <summary>
    /// The inning, the inning half belongs to.
    /// </summary>
    IMultiGameInning Inning { get; }
}
