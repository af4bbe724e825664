using System;
using System.Collections.Generic;
using System.Linq;

namespace Pelberia.Baseball.Model.Games
{
    /// <summary>
    /// Read-only view of an at-bat event that carries video assets.
    /// </summary>
    public interface IReadOnlyAtBatVideoEvent : IReadOnlyAtBatEvent, IVideoEvent, IComparable<IReadOnlyAtBatVideoEvent>
    {
    }

    /// <summary>
    /// Read-only view of a pitch-level event (pitch, pick-off and the like).
    /// </summary>
    public interface IReadOnlyPitchEvent : IReadOnlyAtBatVideoEvent, IComparable<IReadOnlyPitchEvent>
    {
    }

    /// <summary>
    /// An at-bat event with video assets. The replays of an event are the replay events that
    /// directly follow it in its at-bat.
    /// </summary>
    public abstract class AtBatVideoEventBase : AtBatEventBase, IAtBatVideoEvent
    {
        protected AtBatVideoEventBase(AtBat atBat, int atBatEventIndex) : base(atBat, atBatEventIndex)
        {
            Assets = new EventAssetsCollection(this);
        }

        public EventAssetsCollection Assets { get; }

        IEventAssetsCollection IVideoEvent.Assets => Assets;

        public virtual bool SupportsUntilNextEventVideo => true;

        public virtual IEnumerable<Replay> Replays => NextEventsInAtBat.TakeWhile(e => e is Replay).Cast<Replay>();

        public int CompareTo(IAtBatVideoEvent other) => Comparer.Compare(this, other);

        public int CompareTo(IReadOnlyAtBatVideoEvent other) => Comparer.Compare(this, other);
    }
}
