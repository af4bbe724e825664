/*
 * An at-bat event marking a runner who left a base early, built by the shared MultiGameEvent
 * constructor with its pitch number. Its text form shows the at-bat, the pitch index, pitcher
 * versus batter and the localized event name.
 */
using Pelberia.Baseball.Model.Games;
using Pelberia.Baseball.Resources;
using LanvaLix.Baseball;
using Pelberia.Baseball.DataContracts;

namespace Pelberia.Baseball.Model.MultiGame
{
    internal sealed class MultiGameRunnerLeftEarly :
        MultiGameEvent
    {
        internal MultiGameRunnerLeftEarly(MultiGameAtBat ab, int atBatEventIndex, int pitchNumberInAtBat)
            : base(ab, atBatEventIndex, pitchNumberInAtBat)
        { }

        public override AtBatEventType AtBatEventType => AtBatEventType.RunnerLeftEarly;

        public override string ToString()
        {
            return $"{AtBat.Abbreviation}.P{DisplayIndex} {PitcherShift?.GamePlayer.Player.LastName} vs {BatterShift?.GamePlayer.Player.LastName} / {EnumLocalization.GetName(AtBatEventType)}";
        }
    }
}
