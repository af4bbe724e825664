using Pelberia.Baseball.Model.Games;

namespace Pelberia.Baseball.Model.MultiGame;

/// <summary>
/// A multi-game at-bat event that carries video.
/// </summary>
public interface IMultiGameAtBatVideoEventBase : IMultiGameAtBatEventBase, IReadOnlyAtBatVideoEvent, IComparable<IMultiGameAtBatVideoEventBase>
{
}
