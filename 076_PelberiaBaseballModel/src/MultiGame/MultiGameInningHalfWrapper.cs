/*
 * Exposes an InningHalf as IMultiGameInningHalf, building wrappers for its inning and its at-bats
 * whenever they are read.
 */
using Pelberia.Baseball.Model.Games;

namespace Pelberia.Baseball.Model.MultiGame;

public sealed class MultiGameInningHalfWrapper : IMultiGameInningHalf
{
    private readonly InningHalf _source;

    internal MultiGameInningHalfWrapper(InningHalf half)
    {
        _source = half;
        // As with innings, list position i maps to at-bat number i + 1 on the half's indexer.
        AtBats = new MultiGameCollectionWrapper<AtBat, MultiGameAtBatWrapper>(
            half.AtBats,
            i => (MultiGameAtBatWrapper)half[i + 1],
            ab => new MultiGameAtBatWrapper(ab));
    }

    public MultiGameAtBatWrapper this[int atBatNumber] => new(_source[atBatNumber]);

    public IReadOnlyList<MultiGameAtBatWrapper> AtBats { get; }

    /// <summary>
    /// Returns a new wrapper on every read, so two reads give distinct objects.
    /// </summary>
    public IMultiGameInning Inning => new MultiGameInningWrapper(_source.Inning);
    public InningHalfKind Kind => _source.Kind;
    IReadOnlyInning IReadOnlyInningHalf.Inning => Inning;
    /// <summary>
    /// Team members are reachable only through the IReadOnlyInningHalf interface.
    /// </summary>
    IReadOnlyGameTeam IReadOnlyInningHalf.OffenseTeam => _source.OffenseTeam;
    IReadOnlyGameTeam IReadOnlyInningHalf.DefenseTeam => _source.DefenseTeam;

    /// <summary>
    /// Both overloads pass this wrapper itself to InningHalf.Comparer rather than the wrapped half.
    /// </summary>
    public int CompareTo(IReadOnlyInningHalf other)
        => InningHalf.Comparer.Compare(this, other);
    public int CompareTo(IMultiGameInningHalf other)
        => InningHalf.Comparer.Compare(this, other);

    public static implicit operator MultiGameInningHalfWrapper(InningHalf half) => new(half);
}
