using Pelberia.Baseball.Model.Games;

namespace Pelberia.Baseball.Model.MultiGame;

/// <summary>
/// An interface that can be used to represent an object that holds data about an at-bat for a multi-game.
/// </summary>
public interface  IMultiGameAtBatEventBase : IReadOnlyAtBatEvent, IComparable<IMultiGameAtBatEventBase>
{
    /// <summary>
    /// The at-bat, the event is a part of.
    /// </summary>
    IMultiGameAtBat AtBat { get; }
}
