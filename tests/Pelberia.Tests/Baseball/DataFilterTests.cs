using System.Windows.Input;
using Pelberia.Baseball.Core.Services;
using Pelberia.Baseball.Core.ViewModels.DataFilters;
using Pelberia.Baseball.Model;
using Pelberia.Baseball.Model.DataFilters;
using Pelberia.Baseball.Model.DataFilters.Persistance;
using Pelberia.Baseball.Model.Games;
using Pelberia.Baseball.Model.MultiGame;
using Pelberia.Baseball.Model.Practice;
using Pelberia.Common;
using DbFieldZone = LanvaLix.Baseball.Consolidated.Source.FieldZone;
using DbTrajectory = LanvaLix.Baseball.Trajectory;

namespace Pelberia.Tests.Baseball;

// The multi-game charts and the data panel show only the events the data filter lets through.
public class DataFilterTests
{
    private static Player NewPlayer(string id, uint iid) => new(new EntityId(id, iid), new EntityId("570aaedc46c5d11de0f8c0bd", 2),
        "Sam", "Brook" + iid, Hand.Right, Hand.Left, null, null, null);

    // The divisions the division filter names, each under its own id.
    internal static IDbConstantsService DbConstants() => FakeOf.Create<IDbConstantsService>(
        new[] { "AmericanLeagueEast", "AmericanLeagueCentral", "AmericanLeagueWest", "NationalLeagueEast", "NationalLeagueCentral", "NationalLeagueWest", "NpbCnt", "NpbPac" }
            .Select((name, i) => (name, (object?)new Division(new EntityId($"64e7000000000000000001{i:00}", (uint)i + 1), name, name, null!)))
            .Concat(new[] { "College", "JuniorCollege" }.Select((name, i) => (name, (object?)new League(new EntityId($"l-{name}", 90u + (uint)i), name, name))))
            .ToArray());

    private static IMultiGameAtBatEvent Pitch(int pitcherPitches = 0, Player? batter = null) => FakeOf.Create<IMultiGameAtBatEvent>(
        ("AtBatEventType", AtBatEventType.Pitch),
        ("TotalPitcherPitchesAfter", pitcherPitches),
        ("BatterShift.Player", batter));

    [Fact]
    public void PitchCountRangeKeepsOnlyPitchesInsideTheChosenRange()
    {
        var events = new[] { Pitch(10), Pitch(50), Pitch(120) };
        var filter = new PitchCountFilter();
        filter.CreateFacets(events, false);

        // The first range spans the data, so the filter is empty and lets everything through.
        Assert.True(filter.IsEmpty);
        Assert.All(events, e => Assert.False(filter.IsFiltered(e)));

        var range = (RangeFilterFacet<int>)filter.AllFacets[0];
        range.Minimum = 40;
        range.Maximum = 100;

        Assert.False(filter.IsEmpty);
        Assert.Equal(new[] { true, false, true }, events.Select(filter.IsFiltered).ToArray());
    }

    // The score filter's Tie keeps the pitches thrown with the score level (their ScoreDiff, the stored pitch's score).
    [Fact]
    public void ScoreTieKeepsThePitchesThrownWithTheScoreLevel()
    {
        IMultiGameAtBatEvent Thrown(int scoreDiff) => FakeOf.Create<IMultiGameAtBatEvent>(("AtBatEventType", AtBatEventType.Pitch), ("ScoreDiff", scoreDiff));
        var dataFilter = DataFilter.CreateNew(DbConstants(), DataSourceType.Server, DataFilterMode.MultiGame);
        dataFilter.ScoreFilter.Tie.IsSelected = true;

        Assert.Equal(new[] { false, true }, new[] { Thrown(0), Thrown(-1) }.Select(dataFilter.ScoreFilter.IsFiltered).ToArray());
    }

    [Fact]
    public void PracticeScreenIntendedZoneMenuOffersEveryOptionAndNamesTheChosenOne()
    {
        // The multi-practice filter menu titles each menu by its short summary.
        var dataFilter = DataFilter.CreateNew(DbConstants(), DataSourceType.Server, DataFilterMode.MultiPractice);
        var zones = dataFilter.IntendedPitchZoneFilter;

        Assert.Equal(9, zones.IntendedPitchZoneByOption.AllFacets.Count);
        Assert.Equal(string.Empty, zones.ShortSummary);

        zones.IntendedPitchZoneByOption.AllFacets[1].IsSelected = true;
        Assert.Equal(Pelberia.Baseball.Resources.Model.MultiGame.DataFilter.Up, zones.ShortSummary);
    }

    [Fact]
    public void NewScreenFilterHasNoMainPlayerUntilOneIsChosen()
    {
        // The multi-game screen opens over a new filter: its player menus open the main player editor.
        var dataFilter = DataFilter.CreateNew(DbConstants(), DataSourceType.Server, DataFilterMode.MultiGame);

        Assert.True(dataFilter.MainPlayerFilter.IsEmpty);
        Assert.False(dataFilter.MainPlayerFilter.IsFiltered(Pitch()));
    }

    // A new screen's camera angle menu offers every camera angle before any game is loaded.
    [Fact]
    public void NewFilterCameraAngleMenuOffersTheAnglesBeforeAnyGameLoads()
    {
        var dataFilter = DataFilter.CreateNew(DbConstants(), DataSourceType.Server, DataFilterMode.MultiGame);

        Assert.Equal(Enum.GetValues<VideoCameraAngle>().Length - 2, dataFilter.CameraAngleFilter.AllFacets.Count);
    }

    [Fact]
    public void MainPlayerFilterKeepsTheEventsOfThePlayerInTheChosenRoleAndSurvivesSaveAndLoad()
    {
        var sam = NewPlayer("64e700000000000000000001", 1);
        var other = NewPlayer("64e700000000000000000002", 2);
        var dataFilter = new DataFilter(DbConstants());
        dataFilter.MainPlayerFilter.PlayerType = PlayerFilterType.Batter;
        dataFilter.MainPlayerFilter.PlayerId = sam.Id;

        Assert.False(dataFilter.MainPlayerFilter.IsFiltered(Pitch(batter: sam)));
        Assert.True(dataFilter.MainPlayerFilter.IsFiltered(Pitch(batter: other)));

        var state = new DataFilterSelectionState();
        dataFilter.MainPlayerFilter.SaveSelectionState(state);
        var reloaded = new DataFilter(DbConstants());
        reloaded.MainPlayerFilter.LoadFrom(new DataFilterSelectionSource(state, null, null));

        Assert.Equal((PlayerFilterType.Batter, sam.Id), (reloaded.MainPlayerFilter.PlayerType, reloaded.MainPlayerFilter.PlayerId));
        Assert.True(reloaded.MainPlayerFilter.IsFiltered(Pitch(batter: other)));
    }

    // The multi-game screen's filter with a pitcher applied over his season: a pitch result chosen after it
    // keeps only his balls in play, as all of the screen's filters must let an event through.
    [Fact]
    public void AppliedPitchResultKeepsOnlyTheAppliedPitchersBallsInPlay()
    {
        var walsh = NewPlayer("bp-nfc-9", 9);
        var other = NewPlayer("bp-riv-9", 10);
        var season = new Season(new EntityId("s-baseball-2025", 2025), "2025", new League(new EntityId("lg-college", 90), "College", "NCAA"));
        walsh.History.Seasons.Add(season, new Team(new EntityId("t-northfield", 502), "Northfield College", "Northfield", "NFC"));
        var dataFilter = DataFilter.CreateNew(DbConstants(), DataSourceType.Server, DataFilterMode.MultiGame);
        dataFilter.MainPlayerFilter.PlayerType = PlayerFilterType.Pitcher;
        dataFilter.MainPlayerFilter.PlayerId = walsh.Id;
        dataFilter.MainPlayerFilter.Facet.IsSelected = true;
        dataFilter.PlayerSeasonsFilter.CreateFacets(walsh.History.Seasons.GetIds());
        dataFilter.PlayerSeasonsFilter.AllFacets.ToList().ForEach(f => f.IsSelected = true);
        IMultiGameAtBatEvent Thrown(Player pitcher, PitchResult result) => FakeOf.Create<IMultiGameAtBatEvent>(
            ("AtBatEventType", AtBatEventType.Pitch), ("Result", result), ("PitcherShift.Player", pitcher),
            ("AtBat.InningHalf.Inning.Game.Season", season));
        var events = new[] { Thrown(walsh, PitchResult.HitIntoPlay), Thrown(walsh, PitchResult.Ball), Thrown(other, PitchResult.HitIntoPlay) };
        dataFilter.PitchResultFilter.CreateFacets(events, false);
        dataFilter.PitchResultFilter[PitchResultFilterOption.BallInPlay] = true;
        dataFilter.EndEdit();

        Assert.False(dataFilter.IsNew);
        Assert.Equal(new[] { false, true, true }, events.Select(dataFilter.FilterPredicate.IsFiltered).ToArray());
    }
    // The zone options match the zones the stored balls in play carry (the data contract's zones, cast as the
    // multi-game pitch casts them): the infield right side keeps a ball hit to the right of the infield only.
    [Fact]
    public void BipZoneOptionKeepsTheBallsInPlayOfItsStoredZones()
    {
        IMultiGameAtBatEvent Hit(DbFieldZone zone) => FakeOf.Create<IMultiGameAtBatEvent>(
            ("AtBatEventType", AtBatEventType.Pitch), ("FieldZone", (FieldZone)zone));
        var events = new[] { Hit(DbFieldZone.InfieldRight), Hit(DbFieldZone.InfieldCenter) };
        var zones = DataFilter.CreateNew(DbConstants(), DataSourceType.Server, DataFilterMode.MultiGame).BipZoneFilter;
        zones.BipZoneByOption.AllFacets[1].IsSelected = true;

        Assert.Equal(new[] { false, true }, events.Select(zones.IsFiltered).ToArray());
        Assert.Equal(Pelberia.Baseball.Resources.Model.MultiGame.DataFilter.InfieldRightSide, zones.ShortSummary);
    }

    // The Bunts menu's pop-up option asks the servers for the stored pop-ups (the data contract's trajectories, cast as
    // the multi-game at-bat casts them) and keeps them, not the ground balls, on the charts.
    [Fact]
    public void BuntPopupOptionAsksForAndKeepsTheStoredPopups()
    {
        IMultiGameAtBatEvent Hit(DbTrajectory trajectory) => FakeOf.Create<IMultiGameAtBatEvent>(
            ("AtBatEventType", AtBatEventType.Pitch), ("Result", PitchResult.HitIntoPlay), ("AtBat.HitTrajectory", (HitTrajectory)trajectory));
        var events = new[] { Hit(DbTrajectory.Popup), Hit(DbTrajectory.GroundBall) };
        var bunts = DataFilter.CreateNew(DbConstants(), DataSourceType.Server, DataFilterMode.MultiGame).BuntsFilter;
        bunts.BuntBip.AllFacets.Cast<ISelectableModel<BuntBipFilterOption>>().Single(f => f.Model == BuntBipFilterOption.BuntPopup).IsSelected = true;

        Assert.Contains($"trajectory eq {(int)DbTrajectory.Popup}", bunts.GetStringExpression());
        Assert.Equal(new[] { false, true }, events.Select(bunts.IsFiltered).ToArray());
    }

    // A range filter saved without a range (as a report saves an untouched one) is loaded without one: a saved
    // report opened again does not narrow its charts to the filter's bounds before any data (exit velocity 70-0).
    [Fact]
    public void A_range_filter_saved_empty_is_loaded_empty()
    {
        var saved = DataFilter.CreateNew(DbConstants(), DataSourceType.Server, DataFilterMode.MultiGame).CreateSelectionSource();
        var opened = DataFilter.CreateNew(DbConstants(), DataSourceType.Server, DataFilterMode.MultiGame);

        opened.BatterExitVelocityFilter.LoadFrom(saved);

        Assert.Equal(string.Empty, opened.BatterExitVelocityFilter.ShortSummary);
        Assert.True(opened.BatterExitVelocityFilter.IsEmpty);
    }
    // The multi-practice filter's Practice type menu offers the session types it names, and a ticked one
    // keeps only the events of sessions of that type.
    [Fact]
    public void Practice_type_offers_the_session_types_and_keeps_the_ticked_ones_events()
    {
        var dataFilter = DataFilter.CreateNew(DbConstants(), DataSourceType.Server, DataFilterMode.MultiPractice);
        var types = dataFilter.PracticeTypeFilter;
        Assert.Equal(new[] { PracticeSessionType.SimGame, PracticeSessionType.BattingPractice, PracticeSessionType.Bullpen },
            types.AllFacets.Cast<ISelectableModel<PracticeSessionType>>().Select(f => f.Model).ToArray());

        IMultiGameAtBatEvent In(PracticeSessionType type) => FakeOf.Create<IMultiGameAtBatEvent>(
            ("AtBatEventType", AtBatEventType.Pitch), ("AtBat.InningHalf.Inning.Game.SessionType", type));
        var events = new[] { In(PracticeSessionType.SimGame), In(PracticeSessionType.Bullpen) };
        types[PracticeSessionType.Bullpen] = true;
        dataFilter.EndEdit();

        Assert.Equal(Pelberia.Baseball.Resources.Model.MultiGame.DataFilter.Bullpen, types.ShortSummary);
        Assert.Equal(new[] { true, false }, events.Select(dataFilter.FilterPredicate.IsFiltered).ToArray());
    }

    [Fact]
    public void ResettingAllFiltersKeepsTheScreensDataSourceAndLeavesItsRangesUnchosen()
    {
        // Reset all filters loads the screen's charts again, asked for from the screen's source,
        // and its ranges stay unchosen over the events that come next, wherever they lie.
        var dataFilter = DataFilter.CreateNew(DbConstants(), DataSourceType.Server, DataFilterMode.MultiGame);
        dataFilter.PitchCountFilter.CreateFacets(new[] { Pitch(10), Pitch(50) }, true);
        dataFilter.Reset();
        dataFilter.PitchCountFilter.CreateFacets(new[] { Pitch(60), Pitch(120) }, true);

        Assert.Equal(DataSourceType.Server, dataFilter.DataSourceType);
        Assert.Equal(global::LanvaLix.Source.Baseball, dataFilter.DataSourceType.ToSynergyClient());
        Assert.True(dataFilter.PitchCountFilter.IsEmpty);
    }

    // The games filter's summary names a picked game as "away vs home".
    [Fact]
    public void GamesSummaryNamesAPickedGameAsAwayVsHome()
    {
        var game = FakeOf.Create<IMultiGameGame>(("AggregateRootType", AggregateRootType.Game), ("Date", new DateTime(2025, 6, 6)),
            ("AwayTeam.Team", new Team(new EntityId("t-riverton", 503), "Riverton State", "Riverton", "RSU")),
            ("HomeTeam.Team", new Team(new EntityId("t-northfield", 502), "Northfield College", "Northfield", "NFC")));
        var dataFilter = DataFilter.CreateNew(DbConstants(), DataSourceType.Server, DataFilterMode.MultiGame);
        dataFilter.GamesFilter.CreateFacets([FakeOf.Create<IMultiGameAtBatEvent>(("AtBatEventType", AtBatEventType.Pitch), ("AtBat.InningHalf.Inning.Game", game))]);
        dataFilter.GamesFilter.AllFacets[0].IsSelected = true;

        Assert.EndsWith("Riverton State vs Northfield College", dataFilter.GamesFilter.Summary);
    }

    // Switching the zone screen to the catcher's view mirrors each picked zone, so a picked zone
    // and its mirror both stay picked.
    [Fact]
    public void CatchersViewKeepsBothZonesOfAMirroredPairPicked()
    {
        var dataFilter = DataFilter.CreateNew(DbConstants(), DataSourceType.Server, DataFilterMode.MultiGame);
        var vm = new InZoneFilterViewModel(new MessageBusDataFilterStateProvider(new ReactiveUI.MessageBus()),
            FakeOf.Create<IConfigurationProvider>(("IsBaseball", true))) { Model = dataFilter };
        var zones = dataFilter.InZoneFilter.InZoneById.AllFacets;
        zones[(int)PitchZone.Zone1 - 1].IsSelected = true;
        zones[(int)PitchZone.Zone3 - 1].IsSelected = true;

        ((ICommand)vm.SwitchToCatchersViewCommandInZone).Execute(null);

        Assert.Equal(new[] { PitchZone.Zone1, PitchZone.Zone3 }, dataFilter.InZoneFilter.InZoneById.Selected.OrderBy(z => z));
    }

    // With a batter chosen, the swing type menu leaves out a pitch with no batter on record instead of failing.
    [Fact]
    public void SwingTypeWithAChosenBatterLeavesOutAPitchWithNoBatter()
    {
        var sam = NewPlayer("64e700000000000000000001", 1);
        var dataFilter = new DataFilter(DbConstants());
        dataFilter.MainPlayerFilter.PlayerType = PlayerFilterType.Batter;
        dataFilter.MainPlayerFilter.PlayerId = sam.Id;
        dataFilter.BatterSwingTypeFilter[SwingType.Full] = true;
        var events = new[]
        {
            FakeOf.Create<IMultiGameAtBatEvent>(("AtBatEventType", AtBatEventType.Pitch), ("SwingType", SwingType.Full), ("BatterShift.Player", sam)),
            FakeOf.Create<IMultiGameAtBatEvent>(("AtBatEventType", AtBatEventType.Pitch), ("SwingType", SwingType.Full), ("BatterShift", null)),
        };

        Assert.Equal(new[] { false, true }, events.Select(dataFilter.BatterSwingTypeFilter.IsFiltered).ToArray());
    }
}
