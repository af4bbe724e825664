/*
 * Represents a challenge inside a multi-game at-bat; the base event keeps its index and players,
 * and this type sets the Challenge kind and its debug text.
 */
namespace Pelberia.Baseball.Model.MultiGame;

using Pelberia.Baseball.Model.Games;

internal sealed class MultiGameChallenge : MultiGameEvent
{
    internal MultiGameChallenge(MultiGameAtBat ab, int atBatEventIndex, int pitchNumberInAtBat)
        : base(ab, atBatEventIndex, pitchNumberInAtBat)
    {
    }

    public override AtBatEventType AtBatEventType => 
        AtBatEventType.Challenge;

    public override string ToString()
    {
        // The format is at-bat abbreviation, ".P" plus DisplayIndex, pitcher and batter last
        // names, then the raw kind.
        return $"{this.AtBat.Abbreviation}.P{this.DisplayIndex} {this.PitcherShift?.GamePlayer.Player.LastName} vs {this.BatterShift?.GamePlayer.Player.LastName} / {this.AtBatEventType}";
    }
}
