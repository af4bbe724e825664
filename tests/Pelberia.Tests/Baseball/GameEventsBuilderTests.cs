/*
 * Feeds GameEventsBuilder hand-made stored pitch events for a fresh game and checks the at-bats it
 * builds on that game. The tests cover grouping and ordering, the outs and score each at-bat
 * starts with, events lacking runners, and an empty fielding location. PitchEvent places every
 * event in the top of the first inning against the same pitcher, with the at-bat id in EventId.
 */
using LanvaLix.Baseball.Consolidated.Source;
using Pelberia.Baseball.DataBuilders;
using Pelberia.Baseball.DataContracts;
using Pelberia.Baseball.DataContracts.Source;
using Pelberia.Baseball.Model;
using Pelberia.Baseball.Model.Games;
using Contact = Pelberia.Baseball.DataContracts.Source.Contact;
using DbPitch = Pelberia.Baseball.DataContracts.Source.Pitch;
using Defense = Pelberia.Baseball.DataContracts.Source.Defense;
using DefensiveLineup = Pelberia.Baseball.DataContracts.Source.DefensiveLineup;
using EventType = LanvaLix.Baseball.Consolidated.Source.EventType;
using LineupEntry = Pelberia.Baseball.DataContracts.Source.LineupEntry;
using PitchResultModifier = LanvaLix.Baseball.Consolidated.Source.PitchResultModifier;
using Position = LanvaLix.Baseball.Consolidated.Source.Position;
using Runners = Pelberia.Baseball.DataContracts.Source.Runners;
using PitchResult = Pelberia.Baseball.Model.Games.PitchResult;
using StoredPitchResult = LanvaLix.Baseball.Consolidated.Source.PitchResult;

namespace Pelberia.Tests.Baseball;

public class GameEventsBuilderTests
{
    private static readonly LineupEntry Pitcher = new() { Id = "p1", NameLast = "Pitcher", Position = Position.Pitcher, GamePlayerRef = new DocumentRef { Id = "gp1" } };
    private static readonly LineupEntry Batter1 = new() { Id = "b1", NameLast = "First", BattingOrder = 1, Position = Position.Catcher, GamePlayerRef = new DocumentRef { Id = "gb1" } };
    private static readonly LineupEntry Batter2 = new() { Id = "b2", NameLast = "Second", BattingOrder = 2, Position = Position.FirstBase, GamePlayerRef = new DocumentRef { Id = "gb2" } };

    /// <summary>
    /// A minimal game with teams, a season and a competition; the tests read its Errors and AtBats
    /// after building.
    /// </summary>
    private static Game NewGame()
    {
        var league = new League(new EntityId("l", 1), "League", "L");
        return new Game(new EntityId("g", 1), new DateTime(2024, 5, 1), new Team(new EntityId("a", 1), "Away", "Away", "AW"),
            new Team(new EntityId("h", 1), "Home", "Home", "HO"), new Season(new EntityId("s", 1), "2024", league), new Competition(new EntityId("c", 1), "Season"));
    }

    private static BatballEventEntity PitchEvent(int eventNum, string atBatId, int plateAppearance, LineupEntry batter, StoredPitchResult result, PitchResultModifier modifier = PitchResultModifier.None) => new()
    {
        Id = $"e{eventNum}", EventType = EventType.Pitch, EventId = atBatId, Inning = 1, InningTop = true,
        EventNumInGame = eventNum, InningHalfPlateAppearanceNumber = plateAppearance, Batter = batter,
        Defense = new Defense { Lineup = new DefensiveLineup { Pitcher = Pitcher } }, Runners = new Runners(),
        Pitch = new DbPitch { PitchResult = result, PitchResultModifier = modifier },
    };

    // The stored events of one plate appearance make one at-bat, with its pitches in event order
    // and each stored result read as the model's pitch result.
    [Fact]
    public void EventsOfAPlateAppearanceMakeOneAtBatWithItsPitchesInOrder()
    {
        var game = NewGame();
        // Event 3 comes first, so the assertions below also show that pitches and at-bats are
        // ordered by event number, not by input order.
        var events = new[]
        {
            PitchEvent(3, "ab2", 2, Batter2, StoredPitchResult.Bip),
            PitchEvent(1, "ab1", 1, Batter1, StoredPitchResult.Ball),
            PitchEvent(2, "ab1", 1, Batter1, StoredPitchResult.Foul, PitchResultModifier.FoulTip),
        };

        // BuildEvents fills the game passed to the constructor, which the assertions then read.
        new GameEventsBuilder(DataSourceType.Pelberia, game, null, events).BuildEvents();

        Assert.Empty(game.Errors);
        var atBats = game.AtBats.ToArray();
        Assert.Equal(2, atBats.Length);
        // A foul with the foul-tip modifier reads as FoulTip, and a stored ball in play reads as
        // HitIntoPlay.
        Assert.Equal(new[] { PitchResult.Ball, PitchResult.FoulTip }, atBats[0].Pitches.Select(p => p.Result));
        Assert.Equal(new[] { PitchResult.HitIntoPlay }, atBats[1].Pitches.Select(p => p.Result));
        // Each at-bat's batter is read through its first pitch's batter shift, whose player id is
        // the lineup entry's Id rather than its game player ref.
        Assert.Equal(new[] { "b1", "b2" }, atBats.Select(ab => ab.Pitches[0].BatterShift.Player.Id.Id));
    }

    // Each at-bat starts with the outs and the score its first stored event holds (the single game's
    // rows and the quick select read every at-bat at 0 outs, 0 - 0).
    [Fact]
    public void AnAtBatStartsWithTheStoredOutsAndScore()
    {
        var game = NewGame();
        var first = PitchEvent(1, "ab1", 1, Batter1, StoredPitchResult.Bip);
        // The first event ends with 1 out. The second stores 1 out before and after, with the
        // score at away 1, home 2.
        first.Outs = 1;
        var second = PitchEvent(2, "ab2", 2, Batter2, StoredPitchResult.Ball);
        (second.PrevOuts, second.Outs, second.AwayTeamScore, second.HomeTeamScore) = (1, 1, 1, 2);

        new GameEventsBuilder(DataSourceType.Pelberia, game, null, new[] { first, second }).BuildEvents();

        var atBat = game.AtBats.ToArray()[1];
        // Both values come from the second event's stored fields: 1 out, away 1 and home 2.
        Assert.Equal(1, atBat.OutsCountBefore);
        Assert.Equal((1, 2), (atBat.ScoreBefore.Away, atBat.ScoreBefore.Home));
    }

    // Events stored without runners are built like the others: the game keeps all its pitches
    // and reports no error.
    [Fact]
    public void EventsStoredWithoutRunnersAreStillBuilt()
    {
        var game = NewGame();
        // The second and third events have their runners set to null just below, while the first
        // keeps its empty runners.
        var second = PitchEvent(2, "ab1", 1, Batter1, StoredPitchResult.Ball);
        var third = PitchEvent(3, "ab1", 1, Batter1, StoredPitchResult.Ball);
        (second.Runners, third.Runners) = (null, null);

        new GameEventsBuilder(DataSourceType.Pelberia, game, null, new[] { PitchEvent(1, "ab1", 1, Batter1, StoredPitchResult.Ball), second, third }).BuildEvents();

        Assert.Empty(game.Errors);
        // All three pitches land in the single at-bat they share.
        Assert.Equal(3, game.AtBats.Single().Pitches.Count);
    }

    // A softball ball in play stored with the logger's empty fielding location (0 across, the
    // softball offset deep) gets no field position.
    [Fact]
    public void ASoftballBallInPlayWithoutAFieldingLocationHasNoFieldPosition()
    {
        var game = NewGame();
        game.SportId = "5e1fac20b57e1521c892accb";
        var bip = PitchEvent(1, "ab1", 1, Batter1, StoredPitchResult.Bip);
        // Only the depth coordinates are set; the across coordinates keep their default of 0.
        bip.Contact = new Contact { FieldingLocationY = -17.5, LandingLocationY = -17.5 };

        new GameEventsBuilder(DataSourceType.Pelberia, game, null, new[] { bip }).BuildEvents();

        var atBat = game.AtBats.Single();
        // Neither coordinate is filled from the stored contact, so both read 0.
        Assert.Equal((0d, 0d), (atBat.FieldPositionX, atBat.FieldPositionY));
    }
}
