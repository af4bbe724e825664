/*
 * Adds a video asset collection, bound to the event at construction, to an at-bat event. Its
 * BuildEventDetails fills the base details first and then tries to build video assets from the
 * same entity.
 */
using Pelberia.Baseball.DataBuilders;
using Pelberia.Baseball.DataContracts;
using Pelberia.Baseball.Model.Games;

namespace Pelberia.Baseball.Model.MultiGame
{
    internal abstract class MultiGameAtBatVideoEvent : MultiGameAtBatEvent, IMultiGameAtBatVideoEvent
    {
        internal MultiGameAtBatVideoEvent(MultiGameAtBat ab, int atBatEventIndex)
            : base(ab, atBatEventIndex)
        {
            Assets = new EventAssetsCollection(this);
        }

        public IEventAssetsCollection Assets { get; }

        public int CompareTo(IReadOnlyAtBatVideoEvent other)
        {
            return AtBatEventBase.Comparer.Compare(this, other);
        }

        public int CompareTo(IMultiGameAtBatVideoEvent other)
        {
            return AtBatEventBase.Comparer.Compare(this, other);
        }

        internal override void BuildEventDetails(BatballEventEntity dbEvent)
        {
            base.BuildEventDetails(dbEvent);
            // Runs after the base step, so shifts, score and runners are already set when the
            // assets are built.
            GameEventsBuilder.TryToBuildVideoAssets(this, dbEvent);
        }
    }
}
