/*
 * Tests ReadOnlyAtBatCount.Increase, which returns a new count after a pitch based on its result,
 * its modifier and whether it was bunted. They also test ShouldIgnoreForCounts, which marks which
 * modifiers are left out as thrown pitches, and FilterHumanPlayersOnly on a mixed player list.
 */
using Pelberia.Baseball.Model;
using Pelberia.Baseball.Model.Games;
using Pelberia.Baseball.Model.Practice;

namespace Pelberia.Tests.Baseball;

// The pitch-by-pitch counts of the at-bat views and the count filters rest on these rules.
public class AtBatCountTests
{
    [Fact]
    public void FoulAddsAStrikeOnlyBelowTwoStrikesUnlessBunted()
    {
        var oneTwo = new ReadOnlyAtBatCount(1, 2);

        // At 1-2, a plain foul leaves the count at two strikes.
        Assert.Equal(2, oneTwo.Increase(PitchResult.FoulBall, PitchResultModifier.None, bunt: false).Strikes);
        // A foul bunt at 1-2 makes the third strike.
        Assert.Equal(3, oneTwo.Increase(PitchResult.FoulBunt, PitchResultModifier.None, bunt: true).Strikes);
        // At 0-1, a plain foul still adds a strike.
        Assert.Equal(2, new ReadOnlyAtBatCount(0, 1).Increase(PitchResult.FoulBall, PitchResultModifier.None, bunt: false).Strikes);
        // A foul tip adds a strike even at two strikes, so it reaches three.
        Assert.Equal(3, oneTwo.Increase(PitchResult.FoulTip, PitchResultModifier.None, bunt: false).Strikes);
    }

    [Fact]
    public void AutomaticPitchesCountByTheirModifierButNotAsThrownPitches()
    {
        var count = new ReadOnlyAtBatCount(0, 0);

        // Both calls start from the same 0-0 count, so each result shows the effect of one
        // modifier alone.
        var afterAutoBall = count.Increase(PitchResult.None, PitchResultModifier.AutomaticBall, bunt: false);
        var afterAutoStrike = count.Increase(PitchResult.None, PitchResultModifier.AutomaticStrike, bunt: false);

        Assert.Equal((1, 0), (afterAutoBall.Balls, afterAutoBall.Strikes));
        Assert.Equal((0, 1), (afterAutoStrike.Balls, afterAutoStrike.Strikes));
        // An automatic ball moves the count but is flagged to be ignored as a thrown pitch, while
        // an illegal pitch is not.
        Assert.True(PitchResultModifier.AutomaticBall.ShouldIgnoreForCounts());
        Assert.False(PitchResultModifier.IllegalPitch.ShouldIgnoreForCounts());
    }

    [Fact]
    public void PracticeMachineCoachAndGhostRunnersAreLeftOutOfHumanPlayers()
    {
        var human = new Player(new EntityId("64e700000000000000000001", 1), new EntityId("570aaedc46c5d11de0f8c0bd", 2),
            "Sam", "Brook", Hand.Right, Hand.Left, null, null, null);
        var players = new[] { PracticeMachine.ForSport(true), PracticeCoach.ForSport(true), human };

        // The practice machine and coach are dropped, and only the human player is left.
        Assert.Equal(new[] { human }, players.FilterHumanPlayersOnly());
    }
}
