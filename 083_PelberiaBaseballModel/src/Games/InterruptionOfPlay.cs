/*
 * Records a stoppage during an at-bat as a non-pitch video event with a settable database id,
 * event number and reason. Because the event already has the requested type,
 * ReplaceWithInterruptionOfPlay returns the same instance instead of creating a new one.
 */
using System;

namespace Pelberia.Baseball.Model.Games
{
    public sealed class InterruptionOfPlay : AtBatVideoEventBase, IDatabaseIdEvent
    {
        internal InterruptionOfPlay(AtBat atBat, Int32 atBatEventIndex) : base(atBat, atBatEventIndex) {
        }
        public override AtBatEventType AtBatEventType => AtBatEventType.InterruptionOfPlay;
        public EntityId Id { get; set; }
        [Obsolete("Use AtBatEventType.IsPitchEvent() or check is IPitchEventEvent instead.", false)]
        public override Boolean IsPitchEvent => false;

        public Int32 EventNum { get; set; }
        public InterruptionOfPlayReason Reason { get; set; }
        public override InterruptionOfPlay ReplaceWithInterruptionOfPlay() {
            return this;
        }
        public override String ShortAbbreviation => "IofP";
    }
}
