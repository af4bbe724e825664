using Pelberia.Baseball.Model.Games;

namespace Pelberia.Baseball.Model.MultiGame;

/// <summary>
/// The multi-game event base.
/// </summary>
public interface IMultiGameEventBase : IMultiGameAtBatVideoEventBase, IReadOnlyPitchEvent, IDatabaseIdEvent, IComparable<IMultiGameEventBase>
{
    /// <summary>
    /// The fielders that were part of this play.
    /// </summary>
    IEnumerable<IReadOnlyFielder> Fielders { get; }

    /// <summary>
    /// Read-only information about the pitcher and pitches.
    /// </summary>
    IReadOnlyPitcherAdvancedTags PitcherInfo { get; }

    /// <summary>
    /// Read-only information about the batter.
    /// </summary>
    IReadOnlyBatterAdvancedTags BatterInfo { get; }

    /// <summary>
    /// Read-only information about the catcher.
    /// </summary>
    IReadOnlyCatcherAdvancedTags CatcherInfo { get; }
}
