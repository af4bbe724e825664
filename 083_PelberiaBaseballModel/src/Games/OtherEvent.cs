/*
 * Covers at-bat video events of type Other that fit no more specific kind; it has a settable
 * database id and event number, reports itself as non-pitch, and ReplaceWithOther returns the same
 * instance.
 */
using System;

namespace Pelberia.Baseball.Model.Games
{
    public sealed class OtherEvent : AtBatVideoEventBase, IDatabaseIdEvent
    {
        internal OtherEvent(AtBat atBat, Int32 atBatEventIndex) : base(atBat, atBatEventIndex) {
        }
        public override AtBatEventType AtBatEventType => AtBatEventType.Other;
        public EntityId Id { get; set; }
        [Obsolete("Use AtBatEventType.IsPitchEvent() or check is IPitchEventEvent instead.", false)]
        public override Boolean IsPitchEvent => false;

        public Int32 EventNum { get; set; }
        public override OtherEvent ReplaceWithOther() {
            return this;
        }
        public override String ShortAbbreviation => "O";
    }
}
