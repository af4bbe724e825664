/*
 * Represents an intentional walk inside a multi-game at-bat; the base event stores its indexes and
 * players, and this type sets the kind and its debug text.
 */
namespace Pelberia.Baseball.Model.MultiGame;

using Pelberia.Baseball.Model.Games;

internal sealed class MultiGameIntentionalWalk : MultiGameEvent
{
    internal MultiGameIntentionalWalk(MultiGameAtBat ab, int atBatEventIndex, int pitchNumberInAtBat)
        : base(ab, atBatEventIndex, pitchNumberInAtBat)
    {
    }

    public override AtBatEventType AtBatEventType => 
        AtBatEventType.IntentionalWalk;

    public override string ToString()
    {
        // Builds the at-bat abbreviation, ".P" with DisplayIndex, pitcher versus batter last
        // names, and the enum name of the kind.
        return $"{this.AtBat.Abbreviation}.P{this.DisplayIndex} {this.PitcherShift?.GamePlayer.Player.LastName} vs {this.BatterShift?.GamePlayer.Player.LastName} / {this.AtBatEventType}";
    }
}
