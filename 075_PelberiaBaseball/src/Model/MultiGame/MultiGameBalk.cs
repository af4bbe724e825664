/*
 * Represents a balk inside a multi-game at-bat; the base event holds its position and players,
 * while this type fixes the event kind and its debug text.
 */
namespace Pelberia.Baseball.Model.MultiGame;

using Pelberia.Baseball.Model.Games;

internal sealed class MultiGameBalk : MultiGameEvent
{
    internal MultiGameBalk(MultiGameAtBat ab, int atBatEventIndex, int pitchNumberInAtBat)
        : base(ab, atBatEventIndex, pitchNumberInAtBat)
    {
    }

    public override AtBatEventType AtBatEventType => 
        AtBatEventType.Balk;

    public override string ToString()
    {
        // The text reads: at-bat abbreviation, ".P" and event DisplayIndex, both last names, then
        // the kind.
        return $"{this.AtBat.Abbreviation}.P{this.DisplayIndex} {this.PitcherShift?.GamePlayer.Player.LastName} vs {this.BatterShift?.GamePlayer.Player.LastName} / {this.AtBatEventType}";
    }
}
