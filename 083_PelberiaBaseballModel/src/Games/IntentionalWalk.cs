/*
 * Represents an intentional walk as a pitch event built from the at-bat, its event indexes and the
 * pitcher and batter shifts; it reports fixed walk types, abbreviates as "IW" and returns itself
 * when asked to become an intentional walk.
 */
using System;

namespace Pelberia.Baseball.Model.Games
{
    public sealed class IntentionalWalk : PitchEventBase
    {
        internal IntentionalWalk(AtBat atBat, Int32 atBatEventIndex, Int32 pitchEventIndex, IGamePlayerShift pitcherShift, IGamePlayerShift batterShift) : base(atBat, atBatEventIndex, pitchEventIndex, pitcherShift, batterShift) {
        }
        public override AtBatEventType AtBatEventType => AtBatEventType.IntentionalWalk;
        public override PitchEventType PitchEventType => PitchEventType.IntentionalWalk;
        public override IntentionalWalk ReplaceWithIntentionalWalk() {
            return this;
        }
        public override String ShortAbbreviation => "IW";
    }
}
