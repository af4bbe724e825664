/*
 * Extends the at-bat event base with a video asset collection that is created empty for each event
 * and bound to it. Each BuildEventDetails override first runs the base build and then asks the
 * matching events builder to try to attach video assets from the same game or practice entity.
 */
using Pelberia.Baseball.DataBuilders;
using Pelberia.Baseball.DataContracts;
using Pelberia.Baseball.DataContracts.Baseball.Practice;
using Pelberia.Baseball.Model.Games;
using Pelberia.Baseball.Model.Practice;
using PracticeSession = Pelberia.Baseball.Model.Practice.PracticeSession;

namespace Pelberia.Baseball.Model.MultiGame;

internal abstract class MultiGameAtBatVideoEventBase : MultiGameAtBatEventBase, IMultiGameAtBatVideoEventBase
{
    internal MultiGameAtBatVideoEventBase(MultiGameAtBat ab, int atBatEventIndex)
        : base(ab, atBatEventIndex)
    {
        Assets = new EventAssetsCollection(this);
    }

    public IEventAssetsCollection Assets { get; }

    /// <summary>
    /// Both comparisons use the shared event comparer, so video events order together with other
    /// events.
    /// </summary>
    public int CompareTo(IReadOnlyAtBatVideoEvent other) => AtBatEventBase.Comparer.Compare(this, other);

    public int CompareTo(IMultiGameAtBatVideoEventBase other) => AtBatEventBase.Comparer.Compare(this, other);

    internal override void BuildEventDetails(BatballEventEntity dbEvent, bool includeTrackManFields = true)
    {
        base.BuildEventDetails(dbEvent, includeTrackManFields);

        // build videoAssets
        GameEventsBuilder<Game, BatballEventEntity>.TryToBuildVideoAssets(this, dbEvent);
    }

    internal override void BuildEventDetails(PracticeEventEntity dbSessionEvent)
    {
        base.BuildEventDetails(dbSessionEvent);

        // build videoAssets
        GameEventsBuilder<PracticeSession, PracticeEventEntity>.TryToBuildVideoAssets(this, dbSessionEvent);
    }
}
