/*
 * Wraps an Inning as IMultiGameInning, giving access to its two halves and its game through new
 * wrappers on each read.
 */
using Pelberia.Baseball.Model.Games;

namespace Pelberia.Baseball.Model.MultiGame;

public sealed class MultiGameInningWrapper : IMultiGameInning
{
    private readonly Inning _source;

    internal MultiGameInningWrapper(Inning source)
    {
        _source = source;
    }

    /// <summary>
    /// Only Top and Bottom are accepted; any other kind throws NotSupportedException.
    /// </summary>
    public MultiGameInningHalfWrapper this[InningHalfKind kind] => kind switch
    {
        InningHalfKind.Top => Top,
        InningHalfKind.Bottom => Bottom,
        _ => throw new NotSupportedException<InningHalfKind>(kind)
    };

    public MultiGameInningHalfWrapper Top => new(_source.Top);
    public MultiGameInningHalfWrapper Bottom => new(_source.Bottom);
    public IMultiGameGame Game => new MultiGameGameWrapper(_source.Game);
    IReadOnlyGame IReadOnlyInning.Game => Game;
    public int DisplayIndex => _source.DisplayIndex;

    /// <summary>
    /// Ordering uses DisplayIndex alone, so innings from different games with the same index
    /// compare as equal.
    /// </summary>
    public int CompareTo(IReadOnlyInning other) => DisplayIndex.CompareTo(other.DisplayIndex);
    public int CompareTo(IMultiGameInning other) => DisplayIndex.CompareTo(other.DisplayIndex);

    public static implicit operator MultiGameInningWrapper(Inning inning) => new(inning);
}
