/*
 * Models a balk as a pitch event that reports fixed balk event types and can move forward the
 * runners who were on base when the event started.
 */
using System;
using System.Linq;

namespace Pelberia.Baseball.Model.Games
{
    public sealed class Balk : PitchEventBase
    {
        internal Balk(AtBat atBat, Int32 atBatEventIndex, Int32 pitchEventIndex, IGamePlayerShift pitcherShift, IGamePlayerShift batterShift) : base(atBat, atBatEventIndex, pitchEventIndex, pitcherShift, batterShift) {
        }
        public override AtBatEventType AtBatEventType => AtBatEventType.Balk;
        public override PitchEventType PitchEventType => PitchEventType.Balk;
        public override Balk ReplaceWithBalk() {
            return this;
        }
        /// <summary>
        /// Gives each starting runner who has no base-running entry yet a one-base advance of type
        /// Balk; existing entries are left alone, a runner on 2 ends on 3, and a runner on 3 wraps
        /// to 0 rather than 4.
        /// </summary>
        public void CalculateBaseRunnings() {
            foreach (var base_ in StartRunnersOnBase.Bases) {
                var runner = StartRunnersOnBase[base_];
                if (!BaseRunnings.Any(br => Equals(runner.Player, br.PlayerShift.Player))) {
                    Int32 end = base_ == 3 ? 0 : base_ + 1;
                    AddBaseRunning(runner, base_, end, BaseRunningType.Balk);
                }
            }
        }
        public override String ShortAbbreviation => "Blk";
    }
}
