/*
 * Represents an interruption of play inside a multi-game at-bat, with the base event supplying
 * position and players while this type sets the kind.
 */
namespace Pelberia.Baseball.Model.MultiGame;

using Pelberia.Baseball.Model.Games;
using Pelberia.Baseball.Resources;

internal sealed class MultiGameInterruptionOfPlay : MultiGameEvent
{
    internal MultiGameInterruptionOfPlay(MultiGameAtBat ab, int atBatEventIndex, int pitchNumberInAtBat)
        : base(ab, atBatEventIndex, pitchNumberInAtBat)
    {
    }

    public override AtBatEventType AtBatEventType => 
        AtBatEventType.InterruptionOfPlay;

    public override string ToString()
    {
        // Unlike the sibling event types, the kind is shown through EnumLocalization's name for it
        // rather than the raw enum text.
        return $"{this.AtBat.Abbreviation}.P{this.DisplayIndex} {this.PitcherShift?.GamePlayer.Player.LastName} vs {this.BatterShift?.GamePlayer.Player.LastName} / {EnumLocalization.GetName(this.AtBatEventType)}";
    }
}
