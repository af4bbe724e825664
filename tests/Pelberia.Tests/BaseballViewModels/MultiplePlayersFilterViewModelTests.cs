/*
 * Drives the multiple players filter view model the way its Batters screen opens. A data filter
 * gets one loaded pitch event and a LoadedToken, the filter is assigned as Model, and the
 * non-public OnNavigated is called by reflection with the Batters item. The tests then read the
 * listed player seasons, tick the single one, and check the batter's name in the PDF summary and
 * in the filter panel's Batters entry. The fake event carries the batter, his team and his season
 * along property paths, so one event is enough to produce a player season line.
 */
using System.Reflection;
using Pelberia.Baseball.Core.Services;
using Pelberia.Baseball.Core.Services.StateProvider.Localization;
using Pelberia.Baseball.Core.ViewModels.DataFilters;
using Pelberia.Baseball.Core.ViewModels.DataFilters.Players;
using Pelberia.Baseball.Data.Service;
using Pelberia.Baseball.Model;
using Pelberia.Baseball.Model.DataFilters;
using Pelberia.Baseball.Model.Games;
using Pelberia.Baseball.Model.MultiGame;
using Pelberia.Common;
using Pelberia.Common.Services;
using Pelberia.Tests.Baseball;
using ReactiveUI;

namespace Pelberia.Tests.BaseballViewModels;

// The Batters screen of a filter whose pitcher is applied lists the batters he faced in the loaded
// events, to pick and search among.
public class MultiplePlayersFilterViewModelTests
{
    [Fact]
    public void Batters_opened_after_the_pitcher_is_applied_lists_the_batters_he_faced()
    {
        // The same season is given to both the batter's game and the at-bat's game, so the two
        // paths agree.
        var season = new Season(new EntityId("s-baseball-2025", 2025), "2025", new League(new EntityId("lg-college", 90), "College", "NCAA"));
        var walsh = new Player(new EntityId("bp-nfc-9", 9), new EntityId("sport"), "Cole", "Walsh", Hand.Right, Hand.Right);
        var moss = new Player(new EntityId("bp-riv-7", 7), new EntityId("sport"), "Reid", "Moss", Hand.Right, Hand.Left);
        var bus = new MessageBus();
        // The filter state and the multi-game state share one bus. Notification and data services
        // are fakes.
        var vm = new MultiplePlayersFilterViewModel(new MessageBusDataFilterStateProvider(bus),
            FakeOf.Create<INotificationService>(), FakeOf.Create<IDataService>(), new MessageBusMultiGameStateProvider(bus));
        // Walsh applied: the screen's events are loaded for him, one a pitch to Moss.
        var filter = DataFilter.CreateNew(DataFilterTests.DbConstants(), DataSourceType.Server, DataFilterMode.MultiGame);
        // The main player filter names Walsh as a pitcher before any events are added.
        filter.MainPlayerFilter.PlayerType = PlayerFilterType.Pitcher;
        filter.MainPlayerFilter.PlayerId = walsh.Id;
        // In this single pitch event Walsh pitches and Moss bats. Moss is given both directly and
        // through his game player, along with his team and season.
        filter.Pitches.Source.Add(FakeOf.Create<IMultiGameAtBatEvent>(("AtBatEventType", AtBatEventType.Pitch),
            ("PitcherShift.Player", walsh), ("BatterShift.Player", moss), ("BatterShift.GamePlayer.Player", moss),
            ("BatterShift.GamePlayer.GameTeam.Team", new Team(new EntityId("t-riverton", 503), "Riverton State", "Riverton", "RSU")),
            ("BatterShift.GamePlayer.GameTeam.Game.Season", season), ("AtBat.InningHalf.Inning.Game.Season", season)));
        // CreateLoadedToken is called only after the event is in Pitches, so the token is made
        // with the event already there.
        filter.LoadedToken = filter.CreateLoadedToken();
        vm.Model = filter;

        // OnNavigated is non-public, so it is invoked by reflection with the Batters menu item.
        typeof(MultiplePlayersFilterViewModel).GetMethod("OnNavigated", BindingFlags.Instance | BindingFlags.NonPublic)!
            .Invoke(vm, new object[] { DataFilterMenuItem.Batters });

        // The expected line shows the first name, then the last.
        Assert.Equal(new[] { "Reid Moss" }, vm.MultiplePlayersSharedFilterControlViewModel.PlayerSeasons.OfType<PlayerSeasonLineViewModel>().Select(p => p.PlayerName).ToArray());
    }

    // The chart's filter summary names the batter picked on the Batters screen.
    [Fact]
    public void Batters_summary_names_the_picked_batter()
    {
        var season = new Season(new EntityId("s-baseball-2025", 2025), "2025", new League(new EntityId("lg-college", 90), "College", "NCAA"));
        var moss = new Player(new EntityId("bp-riv-7", 7), new EntityId("sport"), "Reid", "Moss", Hand.Right, Hand.Left);
        var bus = new MessageBus();
        var vm = new MultiplePlayersFilterViewModel(new MessageBusDataFilterStateProvider(bus),
            FakeOf.Create<INotificationService>(), FakeOf.Create<IDataService>(), new MessageBusMultiGameStateProvider(bus));
        // No main player is set here; this test needs only a batter in the loaded events.
        var filter = DataFilter.CreateNew(DataFilterTests.DbConstants(), DataSourceType.Server, DataFilterMode.MultiGame);
        filter.Pitches.Source.Add(FakeOf.Create<IMultiGameAtBatEvent>(("AtBatEventType", AtBatEventType.Pitch),
            ("BatterShift.Player", moss), ("BatterShift.GamePlayer.Player", moss),
            ("BatterShift.GamePlayer.GameTeam.Team", new Team(new EntityId("t-riverton", 503), "Riverton State", "Riverton", "RSU")),
            ("BatterShift.GamePlayer.GameTeam.Game.Season", season), ("AtBat.InningHalf.Inning.Game.Season", season)));
        filter.LoadedToken = filter.CreateLoadedToken();
        vm.Model = filter;
        typeof(MultiplePlayersFilterViewModel).GetMethod("OnNavigated", BindingFlags.Instance | BindingFlags.NonPublic)!
            .Invoke(vm, new object[] { DataFilterMenuItem.Batters });

        // Ticking the only listed line picks Moss.
        vm.MultiplePlayersSharedFilterControlViewModel.PlayerSeasons.OfType<PlayerSeasonLineViewModel>().Single().IsSelected = true;

        // The summary text is a newline, then the localized Batters label, a colon, a space and
        // the picked name.
        Assert.Equal($"\n{Pelberia.Baseball.Resources.Model.MultiGame.DataFilter.Batters}: Reid Moss", vm.PlayersFilter.PdfSummary);
    }

    // After a pitcher is applied, the filter panel's Batters entry names the batter applied on the
    // Batters screen, whose players filter is added only when that screen first opens.
    [Fact]
    public void Batters_entry_names_the_applied_batter()
    {
        var season = new Season(new EntityId("s-baseball-2025", 2025), "2025", new League(new EntityId("lg-college", 90), "College", "NCAA"));
        var walsh = new Player(new EntityId("bp-nfc-9", 9), new EntityId("sport"), "Cole", "Walsh", Hand.Right, Hand.Right);
        var moss = new Player(new EntityId("bp-riv-7", 7), new EntityId("sport"), "Reid", "Moss", Hand.Right, Hand.Left);
        var bus = new MessageBus();
        // This state provider is kept in a variable so that the view model and the menu entry
        // share it and both receive the same CompleteFilter message.
        var state = new MessageBusDataFilterStateProvider(bus);
        var vm = new MultiplePlayersFilterViewModel(state,
            FakeOf.Create<INotificationService>(), FakeOf.Create<IDataService>(), new MessageBusMultiGameStateProvider(bus));
        var filter = DataFilter.CreateNew(DataFilterTests.DbConstants(), DataSourceType.Server, DataFilterMode.MultiGame);
        filter.MainPlayerFilter.PlayerType = PlayerFilterType.Pitcher;
        filter.MainPlayerFilter.PlayerId = walsh.Id;
        filter.Pitches.Source.Add(FakeOf.Create<IMultiGameAtBatEvent>(("AtBatEventType", AtBatEventType.Pitch),
            ("PitcherShift.Player", walsh), ("BatterShift.Player", moss), ("BatterShift.GamePlayer.Player", moss),
            ("BatterShift.GamePlayer.GameTeam.Team", new Team(new EntityId("t-riverton", 503), "Riverton State", "Riverton", "RSU")),
            ("BatterShift.GamePlayer.GameTeam.Game.Season", season), ("AtBat.InningHalf.Inning.Game.Season", season)));
        filter.LoadedToken = filter.CreateLoadedToken();
        vm.Model = filter;
        // The entry's constructor is non-public, so Activator builds it. It gets the shared state,
        // the Batters item, a localization fake, more providers on the same bus, and false as its
        // last argument.
        var entry = (DataFilterMenuItemViewModel)Activator.CreateInstance(typeof(DataFilterMenuItemViewModel), BindingFlags.Instance | BindingFlags.NonPublic, null,
            new object[] { state, DataFilterMenuItem.Batters, FakeOf.Create<ILocalizationService>(), new MessageBusLocalizationStateProvider(bus),
                new MessageBusDataPanelStateProvider(bus), new MessageBusNavigationStateProvider(bus), false }, null)!;
        // DataFilter is set through its non-public setter, so the entry watches the same filter as
        // the view model.
        typeof(DataFilterMenuItemViewModel).GetProperty("DataFilter", BindingFlags.Instance | BindingFlags.NonPublic)!.SetValue(entry, filter);
        string? shown = null;
        // Every change to ModifiedString is captured, so shown ends up holding the latest text.
        entry.WhenAnyValue(e => e.ModifiedString).Subscribe(s => shown = s);

        // The screen is opened before any batter is ticked, because the pick can only be made once
        // its players filter exists.
        typeof(MultiplePlayersFilterViewModel).GetMethod("OnNavigated", BindingFlags.Instance | BindingFlags.NonPublic)!
            .Invoke(vm, new object[] { DataFilterMenuItem.Batters });
        vm.MultiplePlayersSharedFilterControlViewModel.PlayerSeasons.OfType<PlayerSeasonLineViewModel>().Single().IsSelected = true;
        // Sending CompleteFilter for the Batters item is the step that applies the pick and makes
        // the entry refresh its text.
        state.CompleteFilter.Send(DataFilterMenuItem.Batters, filter);

        // The entry's text starts with a space before the name.
        Assert.Equal(" Reid Moss", shown);
    }
}
