using Pelberia.Baseball.Model.Games;

namespace Pelberia.Baseball.Model.MultiGame;

/// <summary>
/// Represents a multi-game, at-bat event.
/// </summary>
public interface IMultiGameAtBatEvent : IMultiGameEventBase, IReadOnlyPitch, IComparable<IMultiGameAtBatEvent>
{
    /// <summary>
    /// The total number of pitches that the pitcher has thrown after this event is over.
    /// </summary>
    int TotalPitcherPitchesAfter { get; }

    /// <summary>
    /// The score difference at the time of this event (AwayScore - HomeScore).
    /// </summary>
    int ScoreDiff { get; }
}
