/*
 * Covers game loading, date and inning text, and the game chooser. Games subclasses
 * GamesDataServiceBase over a provider built with Answers.Of, which pairs member names with
 * answers. This lets LoadGameWithDetails be checked for the data source it asks for, and for the
 * MLB game it builds from a JSON data file found above the test output folder. The chooser tests
 * build ChooseGameViewModel and pump Avalonia's dispatcher while picking league, season and team
 * in order, waiting each time for the list the previous pick loads. The static LastState is set
 * before construction to fix the month the chooser opens on.
 */
using System.Globalization;
using LanvaLix.Baseball.Consolidated;
using LanvaLix.Baseball.Consolidated.Source;
using Pelberia.Baseball.Core.Services;
using Pelberia.Baseball.Data.Provider;
using Pelberia.Baseball.Data.Service;
using Pelberia.Baseball.Model;
using static Pelberia.Tests.BaseballApp.PlayerHistoryTests;

namespace Pelberia.Tests.BaseballApp;

/// <summary>
/// ChooseGameViewModel.LastState is static, so the month test's write outlives that test.
/// </summary>
public class GamePickTests
{
    /// <summary>
    /// The subclass makes the base's loading code runnable; it passes an assets service with no
    /// answers and null as the third argument.
    /// </summary>
    sealed class Games(IBaseballDataProvider provider) : GamesDataServiceBase(provider, Answers.Of<IAssetsDataServiceBase>(), null!);

    // A game picked in the game chooser (its Schedule source) loads the game with the events its
    // team logged.
    [Fact]
    public async Task APickedGameLoadsItsLoggedEvents()
    {
        // asked records the second argument of the events provider's GetByGame call, which is the
        // data source the load requests.
        Datasource? asked = null;
        var events = Answers.Of<IGameEventDataProvider>(("GetByGame", a => { asked = (Datasource)a[1]!; return Task.FromResult<IEnumerable<BaseballEventEntity>>([]); }));
        var provider = Answers.Of<IBaseballDataProvider>(("get_GameEvents", _ => events),
            ("get_GamePlayers", _ => Answers.Of<IGamePlayerDataProvider>()), ("get_GameUmpires", _ => Answers.Of<IGameUmpireDataProvider>()));

        // Record.ExceptionAsync swallows any failure later in the load, because only the data
        // source requested matters; GetByGame must be reached before such a failure for asked to
        // be set.
        await Record.ExceptionAsync(() => new Games(provider).LoadGameWithDetails(false, "g1", DataSourceType.Schedule));

        // A pick from the Schedule source must ask for its events from Datasource.Pelberia.
        Assert.Equal(Datasource.Pelberia, asked);
    }

    // A game opened by its id with its MLB data as well (the stand-in servers' Jun 20 game) loads,
    // and its MLB game is built from the events that source gave (the load failed on the game it
    // had not been handed).
    [Fact]
    public async Task AGameLoadedByIdBuildsItsAdditionalSourcesGame()
    {
        // Walks up from the test output folder until an ancestor holds
        // stubs/Servers/Data/baseball.json; if none does, the walk goes past the root and fails.
        var dir = new DirectoryInfo(AppContext.BaseDirectory);
        while (!File.Exists(Path.Combine(dir.FullName, "stubs", "Servers", "Data", "baseball.json"))) dir = dir.Parent!;
        var docs = Newtonsoft.Json.Linq.JObject.Parse(File.ReadAllText(Path.Combine(dir.FullName, "stubs", "Servers", "Data", "baseball.json")));
        // Stored keeps the entries of one kind whose Game.Id, or their own Id when they have no
        // Game, is "g-bb-3". It turns them back into JSON and deserializes them as List<T> with
        // the transport's JsonSerializer.
        IEnumerable<T> Stored<T>(string kind) => new Pelberia.Client.Web.Transport.JsonSerializer().Deserialize<List<T>>(
            new Newtonsoft.Json.Linq.JArray(docs[kind]!.Where(d => (string?)(d["Game"]?["Id"] ?? d["Id"]) == "g-bb-3")).ToString());
        var events = Answers.Of<IGameEventDataProvider>(("GetByGame", _ => Task.FromResult(Stored<BaseballEventEntity>("baseballevents"))));
        var players = Answers.Of<IGamePlayerDataProvider>(("GetByGame", _ => Task.FromResult(Stored<global::LanvaLix.Sport.BaseballGamePlayer>("baseballgameplayers"))));
        // GetByIds returns the stored BaseballGame entries typed as Game, while umpires and
        // annotations come back empty.
        var provider = Answers.Of<IBaseballDataProvider>(("get_GameEvents", _ => events), ("get_GamePlayers", _ => players),
            ("get_Games", _ => Answers.Of<IGameDataProvider>(("GetByIds", _ => Task.FromResult<IEnumerable<global::LanvaLix.Sport.Game>>(Stored<global::LanvaLix.Sport.Baseball.BaseballGame>("games"))))),
            ("get_GameUmpires", _ => Answers.Of<IGameUmpireDataProvider>(("GetByGame", _ => Task.FromResult<IEnumerable<global::LanvaLix.Sport.BaseballGameUmpire>>([])))),
            ("get_GameAnnotations", _ => Answers.Of<IGameAnnotationDataProvider>(("GetByGame", _ => Task.FromResult<IEnumerable<global::LanvaLix.Annotation.BaseballTeamLoggerBaseballGameAnnotation>>([])))));

        // Pelberia is the main source and Mlb the one additional source, so the Mlb game has to be
        // built from the same stored events.
        var game = await new Games(provider).LoadGameWithDetails(false, "g-bb-3", DataSourceType.Pelberia, [DataSourceType.Mlb], isLogger: false);

        Assert.NotEmpty(game.AdditionalDataSourceGames[DataSourceType.Mlb].Events);
    }

    // The game list's date column reads the game's day of the week, month and day.
    [Fact]
    public void TheGameListShowsTheGamesDate()
    {
        // The date given falls on a Saturday, so the expected text opens with DayOfWeekShortSat,
        // followed by the current culture's abbreviated name for month 6 and the day without a
        // leading zero.
        var date = new UsaLocalizationService().GetCustomShortDate(new DateTime(2025, 6, 7));

        Assert.Equal($"{Pelberia.Baseball.Resources.Core.Master.DayOfWeekShortSat}, {CultureInfo.CurrentCulture.DateTimeFormat.GetAbbreviatedMonthName(6)} 7", date);
    }

    // A play's title in the video playlist (and a player's later shift) names its half inning by its number.
    [Fact]
    public void APlaysHalfInningReadsTopOrBottomAndItsNumber()
    {
        // Top gives the prefix T and Bottom gives B, each followed by the inning number.
        Assert.Equal("T3", new UsaLocalizationService().GetInningHalf(Pelberia.Baseball.Model.Games.InningHalfKind.Top, 3));
        Assert.Equal("B3", new UsaLocalizationService().GetInningHalf(Pelberia.Baseball.Model.Games.InningHalfKind.Bottom, 3));
    }

    // The game chooser's Refresh reloads the leagues and puts back the picked league, season and
    // team (the refresh dropped the season and team, leaving their lists empty).
    [Avalonia.Headless.XUnit.AvaloniaFact]
    public async Task RefreshKeepsThePickedSeasonAndTeam()
    {
        var league = new Pelberia.Baseball.Model.Games.League(new EntityId("l", 1), "College", "C");
        var season = new Pelberia.Baseball.Model.Games.Season(new EntityId("s", 1), "2025", league);
        var team = new Pelberia.Baseball.Model.Games.Team(new EntityId("t", 1), "Northfield College", "Northfield", "NFC");
        // The sport service returns the same single league, season and team whatever it is asked,
        // which is what lets Assert.Same hold after the refresh.
        var sport = Answers.Of<ISportDataService>(("GetScopedLeagues", _ => Task.FromResult<IEnumerable<Pelberia.Baseball.Model.Games.League>>([league])),
            ("GetScopedSeasons", _ => Task.FromResult<IEnumerable<Pelberia.Baseball.Model.Games.Season>>([season])),
            ("GetScopedTeamsBySeason", _ => Task.FromResult<IEnumerable<Pelberia.Baseball.Model.Games.Team>>([team])));
        var games = Answers.Of<IGamesDataService>(("SearchGames", _ => Task.FromResult<IEnumerable<Pelberia.Baseball.Model.Games.Game>>([])));
        var chooser = new Pelberia.Baseball.Core.ViewModels.Games.ChooseGameViewModel(Answers.Of<IDataService>(("get_Sport", _ => sport), ("get_Games", _ => games)),
            new UsaLocalizationService(), new MessageBusGameStateProvider(new ReactiveUI.MessageBus()), Pelberia.Tests.Baseball.FakeOf.Create<IConfigurationProvider>(),
            System.Reflection.DispatchProxy.Create<Pelberia.Baseball.App.IApplicationStateProvider, Pelberia.Tests.BaseballViewModels.SavedReportsTests.SignedIn>(),
            Pelberia.Tests.Baseball.FakeOf.Create<Pelberia.Baseball.Core.Services.Telemetry.ISingleGameTelemetry>());
        // Until runs pending dispatcher jobs and waits 25 ms, up to 80 times (about two seconds),
        // then returns without failing so the assertions report the outcome.
        async Task Until(Func<bool> done) { for (var i = 0; i < 80 && !done(); i++) { Avalonia.Threading.Dispatcher.UIThread.RunJobs(); await Task.Delay(25); } }
        await chooser.InitializeAsync();
        // Each pick is made only after its list has loaded, because a season or team list fills
        // only from the pick before it.
        await Until(() => chooser.Leagues.Any());
        chooser.Leagues.Selected = league;
        await Until(() => chooser.Seasons.Any());
        chooser.Seasons.Selected = season;
        await Until(() => chooser.Teams.Any());
        chooser.Teams.Selected = team;
        await Until(() => !chooser.LoadingGames);
        // The extra wait and job run let any work left after the games load finish before Refresh
        // starts.
        await Task.Delay(300);
        Avalonia.Threading.Dispatcher.UIThread.RunJobs();

        chooser.RefreshCommand.Execute(null);
        // Refresh counts as done once a team is selected again, which happens only if the league
        // and season lists are restored first.
        await Until(() => chooser.Teams.Selected != null);

        Assert.Same(league, chooser.Leagues.Selected);
        Assert.Same(season, chooser.Seasons.Selected);
        Assert.Same(team, chooser.Teams.Selected);
    }

    // The game chooser opens on the month it remembers (opening it saved the current month over the
    // remembered one, so the games list came back empty and a league's default month never held).
    [Avalonia.Headless.XUnit.AvaloniaFact]
    public async Task TheChooserOpensOnTheRememberedMonth()
    {
        // month % 12 + 1 is next month, so December gives 1 and June gives 7; it can never equal
        // the current month, so saving the current month would show up.
        var month = DateTime.UtcNow.Month % 12 + 1;
        // LastState must be set before the chooser is built, since opening the chooser reads it.
        Pelberia.Baseball.Core.ViewModels.Games.ChooseGameViewModel.LastState = new() { DataSourceType = DataSourceType.Schedule, Month = month, ExcludedGamesList = [] };
        var sport = Answers.Of<ISportDataService>(("GetScopedLeagues", _ => Task.FromResult<IEnumerable<Pelberia.Baseball.Model.Games.League>>([])));
        var games = Answers.Of<IGamesDataService>(("SearchGames", _ => Task.FromResult<IEnumerable<Pelberia.Baseball.Model.Games.Game>>([])));
        var chooser = new Pelberia.Baseball.Core.ViewModels.Games.ChooseGameViewModel(Answers.Of<IDataService>(("get_Sport", _ => sport), ("get_Games", _ => games)),
            new UsaLocalizationService(), new MessageBusGameStateProvider(new ReactiveUI.MessageBus()), Pelberia.Tests.Baseball.FakeOf.Create<IConfigurationProvider>(),
            System.Reflection.DispatchProxy.Create<Pelberia.Baseball.App.IApplicationStateProvider, Pelberia.Tests.BaseballViewModels.SavedReportsTests.SignedIn>(),
            Pelberia.Tests.Baseball.FakeOf.Create<Pelberia.Baseball.Core.Services.Telemetry.ISingleGameTelemetry>());

        await chooser.InitializeAsync();
        // Twenty rounds of dispatcher jobs with 25 ms waits give the initialization time to settle
        // before the month is read.
        for (var i = 0; i < 20; i++) { Avalonia.Threading.Dispatcher.UIThread.RunJobs(); await Task.Delay(25); }

        Assert.Equal(month, chooser.SelectedMonth);
        // The remembered month must survive in LastState as well as in the chooser's
        // SelectedMonth.
        Assert.Equal(month, Pelberia.Baseball.Core.ViewModels.Games.ChooseGameViewModel.LastState.Month);
    }
}
