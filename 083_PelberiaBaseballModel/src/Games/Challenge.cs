/*
 * Represents a replay challenge during an at-bat as a non-pitch video event with a settable
 * database id, event number and result; when asked to become a challenge it returns itself.
 */
using System;

namespace Pelberia.Baseball.Model.Games
{
    public sealed class Challenge : AtBatVideoEventBase, IDatabaseIdEvent
    {
        internal Challenge(AtBat atBat, Int32 atBatEventIndex) : base(atBat, atBatEventIndex) {
        }
        public override AtBatEventType AtBatEventType => AtBatEventType.Challenge;
        public EntityId Id { get; set; }
        [Obsolete("Use AtBatEventType.IsPitchEvent() or check is IPitchEventEvent instead.", false)]
        public override Boolean IsPitchEvent => false;

        public Int32 EventNum { get; set; }
        public ChallengeResult Result { get; set; }
        public override Challenge ReplaceWithChallenge() {
            return this;
        }
        public override String ShortAbbreviation => "Ch";
    }
}
