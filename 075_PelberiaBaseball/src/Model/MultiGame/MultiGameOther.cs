/*
 * An at-bat event of the Other kind, built by the shared MultiGameEvent constructor; its text form
 * gives the at-bat, the pitch index, pitcher versus batter and the unlocalized event type.
 */
using Pelberia.Baseball.Model.Games;

namespace Pelberia.Baseball.Model.MultiGame
{
	internal sealed class MultiGameOther :
		MultiGameEvent
	{
		internal MultiGameOther(MultiGameAtBat ab, int atBatEventIndex, int pitchNumberInAtBat)
			: base(ab, atBatEventIndex, pitchNumberInAtBat){}

		public override AtBatEventType AtBatEventType => AtBatEventType.Other;
		public override string ToString()
		{
			return $"{AtBat.Abbreviation}.P{DisplayIndex} {PitcherShift?.GamePlayer.Player.LastName} vs {BatterShift?.GamePlayer.Player.LastName} / {AtBatEventType}";
		}
	}
}
