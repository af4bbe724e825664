using System.Globalization;
using System.Reflection;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.ApplicationLifetimes;
using Avalonia.Headless.XUnit;
using Avalonia.Markup.Xaml.Styling;
using Avalonia.Themes.Fluent;
using Avalonia.Threading;
using Avalonia.VisualTree;
using Avalonia.LogicalTree;
using LightInject;
using Pelberia.Baseball.App;
using Pelberia.Baseball.Core.ViewModels;
using Pelberia.Baseball.NetCoreApp;
using Pelberia.Client;
using Pelberia.Common.Security;
using Pelberia.Security.IdentityServer;
using Pelberia.Tests.Client;
using Model = Pelberia.Baseball.Model;
using ReactiveUI;
using Avalonia.ReactiveUI;
using Splat;
using Pelberia.Baseball.App.DataPanel;
using Pelberia.Baseball.App.Game;
using Pelberia.Baseball.App.MultiGame;
using Pelberia.Baseball.App.Persistence;
using Pelberia.Baseball.App.Practice;
using Pelberia.Baseball.Core.ViewModels.Practice;
using Pelberia.Baseball.Core.ViewModels.DataPanel;
using Pelberia.Baseball.Core.ViewModels.Games;
using Pelberia.Baseball.Core.ViewModels.Persistence;
using Pelberia.Baseball.Core.ViewModels.MultiGame;
using Pelberia.Client.Communication.Interfaces;
using Pelberia.Client.Communication.Services;

namespace Pelberia.Tests.BaseballApp;

// The program as its start leaves it, started once for the tests of its collection (the start
// fills the filters' sport tables, which it may do once a process), with the identity server and
// the data server as the tests' own doubles: the program signs in through its own sign-in (its
// login dialog) at an identity server on this machine.
public sealed class BaseballProgram : IDisposable
{
    public readonly LocalIdentityServer IdentityServer = new();
    public readonly ServiceContainer Container = new();
    public readonly IReadonlyDependencyResolver Locator;
    // A bus of its own, as in its own process: the shared one carries other tests' messages.
    public readonly IMessageBus Bus = new MessageBus();

    // The addresses the program opens through the Editor's URI scheme, and whether the Editor is
    // installed on this machine.
    public readonly List<string> Opened = [];
    public bool EditorInstalled = true;

    // The program's single main window (the main view model and the window's view cache are one
    // each a run) and the desktop lifetime that keeps it.
    public MainWindow? Window;
    readonly ClassicDesktopStyleApplicationLifetime _desktop = new();

    public BaseballProgram()
    {
        var locator = Splat.Locator.GetLocator();
        var container = AppContainer.Current.Container;
        var culture = (CultureInfo.CurrentCulture, CultureInfo.CurrentUICulture, CultureInfo.DefaultThreadCurrentCulture, CultureInfo.DefaultThreadCurrentUICulture);
        var bus = MessageBus.Current;
        AppContainer.Current.Container = Container;
        MessageBus.Current = Bus;
        try
        {
            // The doubles stand in for what the start registers for the two servers: the settings
            // name the identity server on this machine, and a refresh token is kept in memory only.
            Replace<IIdentityServerConfiguration>(new Pelberia.Baseball.Core.Services.IdentityServer.IdentityServerConfiguration(
                Pelberia.Tests.VideoExpress.LoginViewModelTests.Fake<Pelberia.Baseball.Core.Services.IConfigurationProvider>(out _,
                    (m, _) => m.Name == "get_AuthorityUrl" ? IdentityServer.Authority : null)));
            Replace<ITokenProvider>(new TokenRefreshTests.StoredToken());
            Replace(DispatchProxy.Create<ISynergyClient, Server>());
            // The Editor's communication service with the tests' URL opener in place of the process
            // it would start (on its own URI scheme: the tests' configuration names none).
            Replace<IEditorCommunicationService>(new Editor(Opened, () => EditorInstalled));
            new NetCoreAppBootstrapper().Initialize(AppBuilder.Configure<App>(), isBaseball: true);
            // What App.Initialize readies before its markup loads (the rest of it needs the desktop lifetime).
            typeof(App).GetMethod("InitializeInternal", BindingFlags.NonPublic | BindingFlags.Static)!.Invoke(null, null);
            Locator = Splat.Locator.Current;
        }
        finally
        {
            MessageBus.Current = bus;
            AppContainer.Current.Container = container;
            Splat.Locator.SetLocator(locator);
            (CultureInfo.CurrentCulture, CultureInfo.CurrentUICulture, CultureInfo.DefaultThreadCurrentCulture, CultureInfo.DefaultThreadCurrentUICulture) = culture;
        }
    }

    public void Dispose() => IdentityServer.Dispose();

    static void Replace<T>(T instance) => AppContainer.Current.Container.Override(r => r.ServiceType == typeof(T),
        (_, r) => new ServiceRegistration { ServiceType = typeof(T), ServiceName = r.ServiceName, Value = instance });

    /// <summary>
    /// Runs a test against the started program: its container and locator, ReactiveUI on the UI
    /// thread (UseReactiveUI), the app's theme and the desktop lifetime that keeps its main window.
    /// </summary>
    public async Task Run(Func<IClassicDesktopStyleApplicationLifetime, Task> test)
    {
        var locator = Splat.Locator.GetLocator();
        var container = AppContainer.Current.Container;
        var scheduler = RxApp.MainThreadScheduler;
        var styles = new Avalonia.Styling.IStyle[] { new FluentTheme(), new StyleInclude(new Uri("avares://Pelberia/")) { Source = new Uri("avares://Pelberia/047_Pelberia/src/Pelberia/Controls/DefaultStyles.xaml") },
            new StyleInclude(new Uri("avares://Pelberia/")) { Source = new Uri("avares://Pelberia/087_PelberiaBaseballApp/src/Styles/DefaultTheme.axaml") } };
        var lifetime = typeof(Application).GetFields(BindingFlags.NonPublic | BindingFlags.Instance).Single(f => f.FieldType == typeof(IApplicationLifetime));
        var bus = MessageBus.Current;
        AppContainer.Current.Container = Container;
        MessageBus.Current = Bus;
        Splat.Locator.SetLocator((IDependencyResolver)Locator);
        RxApp.MainThreadScheduler = AvaloniaScheduler.Instance;
        // As at the program's start (not under a test runner), view models hand what other threads report to the UI thread.
        Pelberia.Common.ViewModelBase.InitializeInvokeOnUI(Dispatcher.UIThread.CheckAccess, action => Dispatcher.UIThread.InvokeAsync(action).GetTask());
        Application.Current!.Styles.AddRange(styles);
        lifetime.SetValue(Application.Current, _desktop);
        try
        {
            await test(_desktop);
        }
        finally
        {
            lifetime.SetValue(Application.Current, null);
            Application.Current.Styles.RemoveAll(styles);
            RxApp.MainThreadScheduler = scheduler;
            Pelberia.Common.ViewModelBase.InitializeInvokeOnUI(() => true, action => { action(); return Task.CompletedTask; });
            Splat.Locator.SetLocator(locator);
            MessageBus.Current = bus;
            AppContainer.Current.Container = container;
        }
    }

    // The Editor's communication service (006) over a URL opener that records the address.
    sealed class Editor(List<string> opened, Func<bool> installed) : EditorCommunicationService(new Opener(opened), Pelberia.Client.Communication.Model.Constants.UriScheme)
    {
        public override bool IsApplicationInstalled() => installed();

        sealed class Opener(List<string> opened) : IOpenUrlService
        {
            public Task OpenUrl(string url) { opened.Add(url); return Task.CompletedTask; }
        }
    }

    // The data server: knows the signed-in user (a customer of the baseball site who may log
    // practice) and answers every other request with nothing
    // (empty lists, no entity).
    public class Server : DispatchProxy
    {
        protected override object? Invoke(MethodInfo? method, object?[]? args)
        {
            var type = method!.ReturnType;
            if (method.Name == "GetMeUser")
                return Task.FromResult(new global::LanvaLix.Response<global::LanvaLix.Security.User>(new global::LanvaLix.Security.User
                {
                    Id = "u1", Username = "coach", Type = global::LanvaLix.Security.UserType.Standard, Scope = ["Baseball_Client_Site", "external_logger_baseball"],
                    Team = new global::LanvaLix.Sport.TeamRef { Id = "t1" },
                }));
            if (type.IsInterface && method.Name.StartsWith("get_"))
                return DispatchProxy.Create(type, typeof(Server));
            if (type == typeof(Task))
                return Task.CompletedTask;
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(Task<>))
            {
                var result = type.GetGenericArguments()[0];
                return typeof(Task).GetMethod(nameof(Task.FromResult))!.MakeGenericMethod(result).Invoke(null, [Empty(result)]);
            }
            return type.IsValueType && type != typeof(void) ? Activator.CreateInstance(type) : null;
        }

        static object? Empty(Type type)
        {
            if (type.IsValueType) return Activator.CreateInstance(type);
            if (type.IsGenericType && type.GetGenericTypeDefinition() is var list && (list == typeof(List<>) || list == typeof(IEnumerable<>) || list == typeof(IReadOnlyList<>) || list == typeof(IList<>)))
                return Activator.CreateInstance(typeof(List<>).MakeGenericType(type.GetGenericArguments()));
            if (type.IsArray) return Array.CreateInstance(type.GetElementType()!, 0);
            if (!type.Name.Contains("Response") || type.GetConstructor(Type.EmptyTypes) is null) return null;
            var value = Activator.CreateInstance(type)!;
            foreach (var property in type.GetProperties().Where(p => p.CanWrite && p.Name == "Result"))
                property.SetValue(value, Empty(property.PropertyType));
            return value;
        }
    }
}

// The program after sign-in, as App opens it: the main window over the main view model.
[Collection(nameof(BaseballStart))]
public class MainScreenTests(BaseballProgram program)
{
    // The main window as App.OnFrameworkInitializationCompleted makes it, shown.
    (MainWindow, MainViewModel, Pelberia.Controls.RoutedViewHost) Open(IClassicDesktopStyleApplicationLifetime desktop)
    {
        var window = program.Window ??= new MainWindow();
        var router = window.FindControl<Pelberia.Controls.RoutedViewHost>("router")!;
        router.CacheProvider = App.GetInstance<MainWindowViewCacheProvider>();
        desktop.MainWindow = window;
        window.Show();
        Dispatcher.UIThread.RunJobs();
        return (window, Assert.IsType<MainViewModel>(window.DataContext), router);
    }

    static async Task Until(Func<bool> done, int tries = 40)
    {
        for (var i = 0; i < tries && !done(); i++) { Dispatcher.UIThread.RunJobs(); await Task.Delay(25); }
    }

    // The window opens at the login screen; the check runs signed in (as the user's Log In does),
    // and the user signs out after it, back to the login screen.
    Task SignedIn(Func<MainWindow, MainViewModel, Pelberia.Controls.RoutedViewHost, Task> check) => program.Run(async desktop =>
    {
        var (window, main, router) = Open(desktop);
        var login = Assert.IsType<LoginViewModel>(main.CurrentViewModel);
        Assert.IsType<LoginControl>(router.CacheProvider.CurrentView);
        await login.Login();
        Assert.Equal("", login.LoginError);
        await Until(() => router.CacheProvider.CurrentView is MultiGameView);
        try
        {
            await check(window, main, router);
        }
        finally
        {
            main.LogOutCommand.Execute(null);
            await Until(() => main.CurrentViewModel is LoginViewModel, 400); // on a busy machine the sign-out can take seconds
        }
    });

    // Picks a screen in the menu bar, as its button does.
    static async Task<Control> Pick(MainWindow window, Pelberia.Controls.RoutedViewHost router, string button)
    {
        var previous = router.CacheProvider.CurrentView;
        window.FindControl<RadioButton>(button)!.Command!.Execute(null);
        await Until(() => router.CacheProvider.CurrentView != previous);
        return Assert.IsAssignableFrom<Control>(router.CacheProvider.CurrentView);
    }

    // Signed in through the identity server's page in the login dialog, the window shows the main
    // screen: the menu bar and the multi-game charts.
    [AvaloniaFact]
    public Task Signing_in_opens_the_main_screen() => SignedIn((window, main, router) =>
    {
        Assert.Contains("/authorize", program.IdentityServer.Paths);
        Assert.True(main.IsLoggedIn);
        Assert.IsType<MultiGameViewModel>(main.CurrentViewModel);
        Assert.True(Assert.IsType<MultiGameView>(router.CacheProvider.CurrentView).IsEffectivelyVisible);
        Assert.True(window.FindControl<RadioButton>("SingleGameButton")!.IsEffectivelyVisible);
        return Task.CompletedTask;
    });

    // The single game button opens the game screen (its game chooser waits on the server's games).
    [AvaloniaFact]
    public Task The_single_game_button_opens_the_game_screen() => SignedIn(async (window, main, router) =>
    {
        var view = Assert.IsType<GameView>(await Pick(window, router, "SingleGameButton"));

        Assert.IsType<GameViewModel>(main.CurrentViewModel);
        Assert.Same(main.CurrentViewModel, view.ViewModel);
        Assert.True(view.IsEffectivelyVisible);
    });

    // The line score's toggle of a half inning shows its at-bats beside those of the halves
    // already shown (the game screen's view is made without a view model of its own, which
    // answered the toggles with an empty list).
    [AvaloniaFact]
    public Task A_half_innings_toggle_shows_its_at_bats() => SignedIn(async (window, main, router) =>
    {
        await Pick(window, router, "SingleGameButton");
        var game = Assert.IsType<GameViewModel>(main.CurrentViewModel);
        var model = new Pelberia.Baseball.Model.Games.Game();
        model.AddInning().Top.AddAtBat();
        model.AddInning().Top.AddAtBat();
        game.Model = model;
        await Until(() => game.AtBats.Model?.Count == 1);

        game.GameInnings.Model[1].IsTopSelected = true;
        await Until(() => game.AtBats.Model?.Count == 2);
        Assert.Equal(2, game.AtBats.Model?.Count);
    });

    // The game screen's chooser has its view model: it offers the data sources and picks one; its
    // league list (a drop-down with the chooser's max-height default) opens as high as a drop-down's list.
    [AvaloniaFact]
    public Task The_game_chooser_offers_the_data_sources() => SignedIn(async (window, main, router) =>
    {
        var view = Assert.IsType<GameView>(await Pick(window, router, "SingleGameButton"));
        var sources = view.GetLogicalDescendants().OfType<ChooseGameControl>().Single().FindControl<Pelberia.Controls.WatermarkDropDown>("DatasourceDropDown")!;

        await Until(() => sources.SelectedItem != null);

        Assert.True(sources.ItemCount >= 2);
        Assert.NotNull(sources.SelectedItem);
        var leagues = new Pelberia.Controls.WatermarkDropDown();
        DropDownHelper.SetSetMaxHeightDefault(leagues, new DropDownHelper());
        var host = new Window { Content = leagues };
        host.Show();
        Assert.Equal(leagues.MaxDropDownHeight, leagues.GetVisualDescendants().OfType<Avalonia.Controls.Primitives.Popup>().Single().MaxHeight);
        host.Close();
    });

    // The practice button opens the practice screen; opening it loads the sessions the server
    // gives (none here) and keeps them in the user's offline store. Its sim game, batting practice,
    // bullpen and workout grids list the view model's sessions of their kind.
    [AvaloniaFact]
    public Task The_practice_button_opens_the_practice_screen() => SignedIn(async (window, main, router) =>
    {
        var view = Assert.IsType<PracticeView>(await Pick(window, router, "PracticeButton"));

        var practice = Assert.IsType<PracticeViewModel>(main.CurrentViewModel);
        Assert.Same(main.CurrentViewModel, view.ViewModel);
        Assert.True(view.IsEffectivelyVisible);
        var grids = view.GetLogicalDescendants().OfType<UserControl>().ToArray();
        Assert.Same(practice.SimGame, grids.OfType<SimGameGrid>().Single().DataContext);
        Assert.Same(practice.BattingPractice, grids.OfType<BattingPracticeGrid>().Single().DataContext);
        Assert.Same(practice.Bullpen, grids.OfType<BullpenGrid>().Single().DataContext);
        Assert.Same(practice.TrainingWorkout, grids.OfType<TrainingWorkoutGrid>().Single().DataContext);
    });

    // The practice screen's busy indicator shows while its view model is busy (loading sessions).
    [AvaloniaFact]
    public Task The_practice_screen_shows_its_busy_indicator() => SignedIn(async (window, main, router) =>
    {
        var view = Assert.IsType<PracticeView>(await Pick(window, router, "PracticeButton"));
        var practice = Assert.IsType<PracticeViewModel>(main.CurrentViewModel);
        var indicator = view.GetLogicalDescendants().OfType<Pelberia.Controls.BusyIndicator>().Single(b => b.DataContext == practice);

        using var busy = (IDisposable)typeof(Pelberia.Common.ViewModelBase).GetMethod("MakeBusy", BindingFlags.NonPublic | BindingFlags.Instance, [typeof(string), typeof(CancellationToken)])!
            .Invoke(practice, ["Please wait", CancellationToken.None])!;
        await Until(() => indicator.IsBusy);

        Assert.True(indicator.IsBusy);
        Assert.Equal("Please wait", indicator.Content);
    });

    // A session opened on the practice screen shows the screen of its kind (bullpen, sim game),
    // over a view model of its own.
    [AvaloniaFact]
    public Task An_opened_practice_session_shows_its_own_screen() => SignedIn(async (window, main, router) =>
    {
        var view = Assert.IsType<PracticeView>(await Pick(window, router, "PracticeButton"));
        var practice = Assert.IsType<PracticeViewModel>(main.CurrentViewModel);

        practice.Model = new Pelberia.Baseball.Model.Practice.PracticeSession(Pelberia.Baseball.Model.Practice.PracticeSessionType.Bullpen);
        await Until(() => view.GetVisualDescendants().OfType<BullpenView>().Any());
        var bullpen = Assert.IsType<BullpenViewModel>(view.GetVisualDescendants().OfType<BullpenView>().Single().DataContext);
        Assert.Same(practice.SelectedViewModel, bullpen);

        practice.Model = new Pelberia.Baseball.Model.Practice.PracticeSession(Pelberia.Baseball.Model.Practice.PracticeSessionType.SimGame);
        await Until(() => view.GetVisualDescendants().OfType<SimGameView>().Any());
        Assert.Same(practice.SelectedViewModel, Assert.IsType<SimGameViewModel>(view.GetVisualDescendants().OfType<SimGameView>().Single().DataContext));
        Assert.Empty(view.GetVisualDescendants().OfType<BullpenView>());
    });

    // The stand-in servers' stored documents of a kind (their Data folder), read as the program reads
    // their answers (its JSON serializer) and mapped to its data contracts as its data services do.
    static IEnumerable<T> Stored<TWire, T>(string file, string kind, Func<Newtonsoft.Json.Linq.JToken, bool> where)
    {
        var dir = new DirectoryInfo(AppContext.BaseDirectory);
        while (!File.Exists(Path.Combine(dir.FullName, "stubs", "Servers", "Data", file))) dir = dir.Parent!;
        var docs = Newtonsoft.Json.Linq.JObject.Parse(File.ReadAllText(Path.Combine(dir.FullName, "stubs", "Servers", "Data", file)))[kind]!.Where(where);
        return new Pelberia.Client.Web.Transport.JsonSerializer().Deserialize<List<TWire>>(new Newtonsoft.Json.Linq.JArray(docs).ToString())
            .Select(d => Pelberia.Baseball.Data.Mapper.DataMapper.Instance.Map<T>(d!)).ToArray();
    }

    // The stored Jun 20 game (Granite Bay 2, Northfield 2), built as the game screen's data service
    // builds it, shows its runs in the line score (2 and 2 in the third) and its at-bats score them.
    [AvaloniaFact]
    public Task A_stored_games_line_score_shows_its_runs() => SignedIn(async (window, main, router) =>
    {
        await Pick(window, router, "SingleGameButton");
        var game = Assert.IsType<GameViewModel>(main.CurrentViewModel);
        Func<Newtonsoft.Json.Linq.JToken, bool> ofGame = d => (string?)(d["Game"]?["Id"] ?? d["Id"]) == "g-bb-3";

        game.Model = Pelberia.Baseball.DataBuilders.GameBuilder.LoadGameDetailsEx(null, Pelberia.Baseball.Model.DataSourceType.Pelberia,
            Stored<global::LanvaLix.Sport.Baseball.BaseballGame, Pelberia.Baseball.DataContracts.Baseball.BatballGame>("baseball.json", "games", ofGame).Single(), null,
            Pelberia.Baseball.Model.Games.PitchCameraLocation.Left,
            Stored<global::LanvaLix.Sport.BaseballGamePlayer, Pelberia.Baseball.DataContracts.Sport.BatballGamePlayer>("baseball.json", "baseballgameplayers", ofGame), [],
            Stored<global::LanvaLix.Baseball.Consolidated.BaseballEventEntity, Pelberia.Baseball.DataContracts.BatballEventEntity>("baseball.json", "baseballevents", ofGame), null);
        await Until(() => game.GameInnings.Model?.Count == 3);

        Assert.Equal(new[] { 0, 0, 2 }, game.GameInnings.Model!.Select(i => i.Model.Top.Score));
        Assert.Equal(new[] { 0, 0, 2 }, game.GameInnings.Model!.Select(i => i.Model.Bottom.Score));
        Assert.All(game.Model.InningHalves, half => Assert.True(half.ScoreMatchesRuns));
    });

    // The stored Jun 6 game's scoring pitch (Holland's double, Carter scoring) shows the score before
    // it (0 - 0) and scores the run after it, and the quick select's players read their positions.
    [AvaloniaFact]
    public Task A_stored_scoring_pitch_shows_the_score_before_it() => SignedIn(async (window, main, router) =>
    {
        await Pick(window, router, "SingleGameButton");
        var game = Assert.IsType<GameViewModel>(main.CurrentViewModel);
        Func<Newtonsoft.Json.Linq.JToken, bool> ofGame = d => (string?)(d["Game"]?["Id"] ?? d["Id"]) == "g-bb-1";

        game.Model = Pelberia.Baseball.DataBuilders.GameBuilder.LoadGameDetailsEx(null, Pelberia.Baseball.Model.DataSourceType.Pelberia,
            Stored<global::LanvaLix.Sport.Baseball.BaseballGame, Pelberia.Baseball.DataContracts.Baseball.BatballGame>("baseball.json", "games", ofGame).Single(), null,
            Pelberia.Baseball.Model.Games.PitchCameraLocation.Left,
            Stored<global::LanvaLix.Sport.BaseballGamePlayer, Pelberia.Baseball.DataContracts.Sport.BatballGamePlayer>("baseball.json", "baseballgameplayers", ofGame), [],
            Stored<global::LanvaLix.Baseball.Consolidated.BaseballEventEntity, Pelberia.Baseball.DataContracts.BatballEventEntity>("baseball.json", "baseballevents", ofGame), null);
        await Until(() => game.GameInnings.Model?.Count == 3);
        var scoring = game.Model.InningHalves.SelectMany(h => h.PitchEvents).First(p => !p.ScoreAfter.Equals(p.ScoreBefore));

        Assert.Equal((0, 0), (scoring.ScoreBefore.Away, scoring.ScoreBefore.Home));
        Assert.Equal((0, 1), (scoring.ScoreAfter.Away, scoring.ScoreAfter.Home));
        Assert.Matches(@"^\(.+\)$", (string)Converters.ShiftResult.Convert(scoring.BatterShift.GamePlayer, typeof(string), null, CultureInfo.InvariantCulture)!);
    });

    // The stored Jun 6 game's pitches carry their pitcher's and batter's hands (Walsh throws left; the
    // Left right filter counts its hitters by them), as its batters' stored sides say.
    [AvaloniaFact]
    public Task A_stored_games_pitches_carry_the_batters_hand() => SignedIn(async (window, main, router) =>
    {
        await Pick(window, router, "SingleGameButton");
        Func<Newtonsoft.Json.Linq.JToken, bool> ofGame = d => (string?)(d["Game"]?["Id"] ?? d["Id"]) == "g-bb-1";
        var game = Pelberia.Baseball.DataBuilders.GameBuilder.LoadGameDetailsEx(null, Pelberia.Baseball.Model.DataSourceType.Pelberia,
            Stored<global::LanvaLix.Sport.Baseball.BaseballGame, Pelberia.Baseball.DataContracts.Baseball.BatballGame>("baseball.json", "games", ofGame).Single(), null,
            Pelberia.Baseball.Model.Games.PitchCameraLocation.Left,
            Stored<global::LanvaLix.Sport.BaseballGamePlayer, Pelberia.Baseball.DataContracts.Sport.BatballGamePlayer>("baseball.json", "baseballgameplayers", ofGame), [],
            Stored<global::LanvaLix.Baseball.Consolidated.BaseballEventEntity, Pelberia.Baseball.DataContracts.BatballEventEntity>("baseball.json", "baseballevents", ofGame), null);
        var walsh = game.InningHalves.Where(h => h.IsTop).SelectMany(h => h.PitchEvents).ToArray();

        Assert.All(walsh, p => Assert.Equal(Pelberia.Baseball.Model.Games.Hand.Left, p.PitchHand));
        Assert.Equal(new[] { Pelberia.Baseball.Model.Games.Hand.Left, Pelberia.Baseball.Model.Games.Hand.Right }, walsh.Select(p => p.BatHand).Distinct().OrderBy(h => h));
    });

    // The stored batting practice, built as the practice data service builds it, opens on its screen
    // with the pitches of its first at-bat (thrown by the practice coach).
    [AvaloniaFact]
    public Task A_stored_batting_practice_shows_its_pitches() => SignedIn(async (window, main, router) =>
    {
        var view = Assert.IsType<PracticeView>(await Pick(window, router, "PracticeButton"));
        var practice = Assert.IsType<PracticeViewModel>(main.CurrentViewModel);
        Func<Newtonsoft.Json.Linq.JToken, bool> ofSession = d => (string?)(d["Session"]?["Id"] ?? d["Id"]) == "ps-bp-1";
        var dbSession = Stored<global::LanvaLix.Baseball.Practice.PracticeSession, Pelberia.Baseball.DataContracts.Baseball.Practice.PracticeSession>("baseball-practice.json", "practicesessions", ofSession).Single();
        var session = Pelberia.Baseball.DataBuilders.ModelBuilder.BuildPracticeSession(dbSession, new Pelberia.Common.TimeZonesProvider());
        Pelberia.Baseball.DataBuilders.PracticeSessionBuilder.BuildPracticeSessionDetails(session,
            Stored<global::LanvaLix.Baseball.Practice.PracticeSessionPlayer, Pelberia.Baseball.DataContracts.Baseball.Practice.PracticeSessionPlayer>("baseball-practice.json", "practicesessionplayers", ofSession),
            [], [], dbSession,
            Stored<global::LanvaLix.Baseball.Practice.PracticeEventEntity, Pelberia.Baseball.DataContracts.Baseball.Practice.PracticeEventEntity>("baseball-practice.json", "baseballpracticeevents", ofSession));

        // As View Session hands on the loaded session.
        practice.Model = session;
        App.GetInstance<Pelberia.Baseball.Core.Services.IPracticeGameStateProvider>().Game.Send(session);
        await Until(() => view.GetVisualDescendants().OfType<BattingPracticeView>().Any());
        var battingPractice = Assert.IsType<BattingPracticeViewModel>(view.GetVisualDescendants().OfType<BattingPracticeView>().Single().DataContext);
        await Until(() => battingPractice.AtBatDetails.Pitches.Count > 0);

        Assert.Equal(18, session.AtBats.Sum(ab => ab.Pitches.Count));
        Assert.Equal("Coach", Assert.Single(battingPractice.AtBatDetails.Pitches).Model.PitcherShift.Player.LastName);
    });

    // The stored batting practice's Hit Location view draws its balls in play: the practice spray chart has its
    // template (the field and the hits' presenter), and the presenter holds the stored hits with their landing points;
    // picking Group 1 and a player keeps that player's at-bats and balls in play.
    [AvaloniaFact]
    public Task A_stored_batting_practices_hit_location_shows_its_balls_in_play() => SignedIn(async (window, main, router) =>
    {
        var view = Assert.IsType<PracticeView>(await Pick(window, router, "PracticeButton"));
        var practice = Assert.IsType<PracticeViewModel>(main.CurrentViewModel);
        Func<Newtonsoft.Json.Linq.JToken, bool> ofSession = d => (string?)(d["Session"]?["Id"] ?? d["Id"]) == "ps-bp-1";
        var dbSession = Stored<global::LanvaLix.Baseball.Practice.PracticeSession, Pelberia.Baseball.DataContracts.Baseball.Practice.PracticeSession>("baseball-practice.json", "practicesessions", ofSession).Single();
        var session = Pelberia.Baseball.DataBuilders.ModelBuilder.BuildPracticeSession(dbSession, new Pelberia.Common.TimeZonesProvider());
        Pelberia.Baseball.DataBuilders.PracticeSessionBuilder.BuildPracticeSessionDetails(session,
            Stored<global::LanvaLix.Baseball.Practice.PracticeSessionPlayer, Pelberia.Baseball.DataContracts.Baseball.Practice.PracticeSessionPlayer>("baseball-practice.json", "practicesessionplayers", ofSession),
            Stored<global::LanvaLix.Baseball.Practice.TrainingWorkoutGroup, Pelberia.Baseball.DataContracts.Baseball.Practice.TrainingWorkoutGroup>("baseball-practice.json", "trainingworkoutgroups", ofSession), [], dbSession,
            Stored<global::LanvaLix.Baseball.Practice.PracticeEventEntity, Pelberia.Baseball.DataContracts.Baseball.Practice.PracticeEventEntity>("baseball-practice.json", "baseballpracticeevents", ofSession));

        practice.Model = session;
        App.GetInstance<Pelberia.Baseball.Core.Services.IPracticeGameStateProvider>().Game.Send(session);
        await Until(() => view.GetVisualDescendants().OfType<BattingPracticeView>().Any());
        // The session's screen over its view model, in a window of its own (the screen's theme is the tests' own).
        var page = new BattingPracticeView { DataContext = view.GetVisualDescendants().OfType<BattingPracticeView>().Single().DataContext };
        var host = new Window { Content = page, Width = 1400, Height = 900 };
        host.Show();
        await Until(() => page.GetVisualDescendants().OfType<Pelberia.Baseball.Controls.HeatMap.PracticeSprayChartPitchesPresenter>().Any(p => p.PitchGroups.Any()));
        var hits = page.GetVisualDescendants().OfType<Pelberia.Baseball.Controls.HeatMap.PracticeSprayChartPitchesPresenter>().Single().PitchGroups.SelectMany(g => g.Pitches).ToArray();

        Assert.NotEmpty(hits);
        Assert.All(hits, h => Assert.True(h.HasHitFallPosition));
        Assert.Contains(hits, h => h.Pitch.SessionHitTrajectory == Pelberia.Baseball.Model.Games.HitTrajectory.GroundBall);
        // Group 1, then Diaz: the at-bats and the chart keep his (the events read their workout group back).
        var vm = Assert.IsType<BattingPracticeViewModel>(page.DataContext);
        vm.SelectedPracticeSessionGroup = session.Groups.Single();
        vm.SelectedPlayerInGroup = vm.PlayersInSelectedGroup!.Single(p => p.LastName == "Diaz");
        var atBats = App.GetInstance<Pelberia.Baseball.Core.Services.IPracticeGameStateProvider>().SelectedAtBats.GetCurrentOrDefault()!.ToArray();
        Assert.NotEmpty(atBats);
        Assert.All(atBats, ab => Assert.Equal("Diaz", ab.Model.FirstPitch.BatterShift.Player.LastName));
        await Until(() => page.GetVisualDescendants().OfType<Pelberia.Baseball.Controls.HeatMap.PracticeSprayChartPitchesPresenter>().Single().PitchGroups
            .SelectMany(g => g.Pitches).Any(h => h.HasHitFallPosition && h.Pitch.BatterShift.Player.LastName == "Diaz"));
        host.Close();
    });

    // Each at-bat of the stored batting practice holds only its batter's pitches (Carter's last pitch ends his own
    // at-bat, not Diaz's first).
    [AvaloniaFact]
    public Task Each_stored_batting_practice_at_bat_holds_its_batters_pitches() => SignedIn(async (window, main, router) =>
    {
        Func<Newtonsoft.Json.Linq.JToken, bool> ofSession = d => (string?)(d["Session"]?["Id"] ?? d["Id"]) == "ps-bp-1";
        var dbSession = Stored<global::LanvaLix.Baseball.Practice.PracticeSession, Pelberia.Baseball.DataContracts.Baseball.Practice.PracticeSession>("baseball-practice.json", "practicesessions", ofSession).Single();
        var session = Pelberia.Baseball.DataBuilders.ModelBuilder.BuildPracticeSession(dbSession, new Pelberia.Common.TimeZonesProvider());
        Pelberia.Baseball.DataBuilders.PracticeSessionBuilder.BuildPracticeSessionDetails(session,
            Stored<global::LanvaLix.Baseball.Practice.PracticeSessionPlayer, Pelberia.Baseball.DataContracts.Baseball.Practice.PracticeSessionPlayer>("baseball-practice.json", "practicesessionplayers", ofSession),
            [], [], dbSession,
            Stored<global::LanvaLix.Baseball.Practice.PracticeEventEntity, Pelberia.Baseball.DataContracts.Baseball.Practice.PracticeEventEntity>("baseball-practice.json", "baseballpracticeevents", ofSession));

        Assert.Equal(18, session.AtBats.Sum(ab => ab.Pitches.Count));
        Assert.All(session.AtBats, ab => Assert.Single(ab.Pitches.Select(p => p.BatterShift.Player.LastName).Distinct()));
        await Task.CompletedTask;
    });

    // In a new tab, reset all filters empties the tab's name; the next applied player names it again by his season ("2025 - Cole Walsh"),
    // as the first one did, while a name the user typed is kept.
    [AvaloniaFact]
    public Task After_reset_all_filters_the_next_player_names_the_tab_again() => SignedIn(async (window, main, router) =>
    {
        var charts = Assert.IsType<MultiGameViewModel>(main.CurrentViewModel);
        var walsh = new Model.Games.Player(new Model.EntityId("bp-nfc-9", 9), new Model.EntityId("570aaedc46c5d11de0f8c0bd", 2), "Cole", "Walsh", Model.Games.Hand.Right, Model.Games.Hand.Left, null, null, null);
        walsh.History.Seasons.Add(new Model.Games.Season(new Model.EntityId("s-baseball-2025", 2025), "2025", new Model.Games.League(new Model.EntityId("lg-college", 90), "College", "NCAA")),
            new Model.Games.Team(new Model.EntityId("t-northfield", 502), "Northfield College", "Northfield", "NFC"));
        App.GetInstance<Pelberia.Baseball.Core.Services.IMultiGameStateProvider>().AddNewReportTab.Send();
        var filter = charts.DataFilter;
        filter.MainPlayerFilter.PlayerType = Model.DataFilters.PlayerFilterType.Pitcher;
        filter.MainPlayerFilter.PlayerId = walsh.Id;
        filter.MainPlayerFilter.Name = "Cole Walsh";
        filter.MainPlayerFilter.Facet.IsSelected = true;
        filter.PlayerSeasonsFilter.CreateFacets(walsh.History.Seasons.GetIds());
        filter.PlayerSeasonsFilter.AllFacets.ToList().ForEach(f => f.IsSelected = true);
        filter.EndEdit();
        await charts.CompleteDataFilter(filter);
        Assert.Equal("2025 - Cole Walsh", charts.SelectedReport.Name);

        App.GetInstance<Pelberia.Baseball.Core.Services.IDataFilterStateProvider>().ResetFilter.Send();
        Assert.Equal("", charts.SelectedReport.Name);
        await charts.CompleteDataFilter(filter);
        Assert.Equal("2025 - Cole Walsh", charts.SelectedReport.Name);

        charts.SelectedReport.Rename("My Walsh", false);
        await charts.CompleteDataFilter(filter);
        Assert.Equal("My Walsh", charts.SelectedReport.Name);
        charts.SelectedReport.IsDirty = false; // the sign-out after the check asks about unsaved tabs
    });

    // With the settings' speed unit at KPH, a bound typed in the Velocity screen (140) reads in km/h in the chart's filter
    // summary, as the boxes show it, not as the mph it is kept in (86.99...).
    [AvaloniaFact]
    public Task A_kph_speed_bound_reads_in_kph_in_the_filter_summary() => SignedIn(async (window, main, router) =>
    {
        var summaryUnit = App.GetInstance<Pelberia.Baseball.Core.Services.ILocalizationService>();
        var boxesUnit = (Pelberia.Baseball.Core.Services.ILocalizationService)typeof(Converters).GetProperty("Localization", BindingFlags.NonPublic | BindingFlags.Static)!.GetValue(null)!;
        summaryUnit.MeasureVelocity = boxesUnit.MeasureVelocity = Pelberia.Baseball.Model.MeasureVelocity.KPH;
        try
        {
            var filter = RangeDataFilterViewModelTests.NewFilter();
            filter.PitchTypeVelocityFilter.CreateFacets(new[] { 80.0, 88.0, 95.0 }.Select(v => Pelberia.Tests.Baseball.FakeOf.Create<Pelberia.Baseball.Model.MultiGame.IMultiGameAtBatEvent>(
                ("AtBatEventType", Pelberia.Baseball.Model.Games.AtBatEventType.Pitch), ("PitchType", Pelberia.Baseball.Model.Games.PitchType.FastballFourSeam), ("Speed", v))).ToArray(), false);
            filter.PitchTypeVelocityFilter.BeginEdit();
            Pelberia.Tests.Baseball.RangeFilterScreensTests.TypeRange(new Pelberia.Baseball.App.DataFilters.PitchTypeVelocityFilterView { DataContext = new Pelberia.Baseball.Core.ViewModels.DataFilters.PitchTypeVelocityDataFilterViewModel(
                new Pelberia.Baseball.Core.Services.MessageBusDataFilterStateProvider(new MessageBus()), App.GetInstance<Pelberia.Baseball.Core.Services.StateProvider.Localization.ILocalizationStateProvider>(), summaryUnit) { Model = filter } }, "140", "150");

            Assert.Contains("All 140-150", Pelberia.Baseball.Core.DataFilterExtensions.GetPdfFilterSummary(filter));
        }
        finally
        {
            summaryUnit.MeasureVelocity = boxesUnit.MeasureVelocity = Pelberia.Baseball.Model.MeasureVelocity.MPH;
        }
        await Task.CompletedTask;
    });

    // The stored sim game opens on its screen; its at-bat details' pitch list (the Pictures List page) lists the first
    // at-bat's pitches once each (Carter's six; the speed unit's rebuild, heard as the details open, appended them again),
    // each result icon taking its pitch's result category (the first a Ball), with no binding failing on the way.
    [AvaloniaFact]
    public Task A_stored_sim_games_pitch_list_shows_the_result_categories() => SignedIn(async (window, main, router) =>
    {
        var view = Assert.IsType<PracticeView>(await Pick(window, router, "PracticeButton"));
        var practice = Assert.IsType<PracticeViewModel>(main.CurrentViewModel);
        Func<Newtonsoft.Json.Linq.JToken, bool> ofSession = d => (string?)(d["Session"]?["Id"] ?? d["Id"]) == "ps-sim-1";
        var dbSession = Stored<global::LanvaLix.Baseball.Practice.PracticeSession, Pelberia.Baseball.DataContracts.Baseball.Practice.PracticeSession>("baseball-practice.json", "practicesessions", ofSession).Single();
        var session = Pelberia.Baseball.DataBuilders.ModelBuilder.BuildPracticeSession(dbSession, new Pelberia.Common.TimeZonesProvider());
        Pelberia.Baseball.DataBuilders.PracticeSessionBuilder.BuildPracticeSessionDetails(session,
            Stored<global::LanvaLix.Baseball.Practice.PracticeSessionPlayer, Pelberia.Baseball.DataContracts.Baseball.Practice.PracticeSessionPlayer>("baseball-practice.json", "practicesessionplayers", ofSession),
            [], [], dbSession,
            Stored<global::LanvaLix.Baseball.Practice.PracticeEventEntity, Pelberia.Baseball.DataContracts.Baseball.Practice.PracticeEventEntity>("baseball-practice.json", "baseballpracticeevents", ofSession));
        var errors = new BindingErrors();
        var sink = Avalonia.Logging.Logger.Sink;
        Avalonia.Logging.Logger.Sink = errors;
        try
        {
            practice.Model = session;
            App.GetInstance<Pelberia.Baseball.Core.Services.IPracticeGameStateProvider>().Game.Send(session);
            await Until(() => view.GetVisualDescendants().OfType<SimGameView>().Any(v => v.DataContext is SimGameViewModel { AtBatDetails.Pitches.Count: > 0 }));
            var simGame = Assert.IsType<SimGameViewModel>(view.GetVisualDescendants().OfType<SimGameView>().Single().DataContext);
            // The Pictures List page of the screen's at-bat details, over the screen's at-bat details.
            var list = new AtBatPitcherListViewControl { DataContext = simGame.AtBatDetails };
            var host = new Window { Content = list, Width = 1200, Height = 800 };
            host.Show();
            await Until(() => list.GetVisualDescendants().OfType<Pelberia.Baseball.Controls.PitchResultIcon>().Any(i => i.IsEffectivelyVisible));

            Assert.Equal((6, 6), (simGame.AtBatDetails.Events.Count, simGame.AtBatDetails.Pitches.Count));
            Assert.Equal(6, list.GetLogicalDescendants().OfType<Pelberia.Controls.DataGrid>().First().ItemCount);
            Assert.Equal(Pelberia.Baseball.Model.Games.PitchResultCategory.Ball, list.GetVisualDescendants().OfType<Pelberia.Baseball.Controls.PitchResultIcon>().First(i => i.IsEffectivelyVisible).PitchResult);
            Assert.DoesNotContain(errors.Messages, m => m.Contains("PitchResultCategory") || m.Contains("System.Boolean"));
            host.Close();
        }
        finally
        {
            Avalonia.Logging.Logger.Sink = sink;
        }
    });

    // The multi-practice screen's filter summary dialog (Edit Display) gives its text boxes the font family its
    // converter chooses for its name and summary (Arial off macOS): the converter gave a font name, which FontFamily refused.
    [AvaloniaFact]
    public Task The_multi_practice_filter_summary_boxes_take_their_font() => SignedIn(async (window, main, router) =>
    {
        var view = await Pick(window, router, "MultiPracticeButton");
        var dialog = view.GetLogicalDescendants().OfType<FilterSummaryDialog>().Single();
        await Until(() => dialog.GetLogicalDescendants().OfType<TextBox>().Any());

        var boxes = dialog.GetLogicalDescendants().OfType<TextBox>().ToArray();

        Assert.All(new[] { boxes[0], boxes[2] }, box => Assert.Equal("Arial", box.FontFamily.Name));
    });

    // A label picked from the practice screen's Labels search (its list's pick is the box's selected item) is the
    // screen's label filter; its remove button clears it.
    [AvaloniaFact]
    public Task A_label_picked_from_the_practice_labels_search_filters_the_sessions() => SignedIn(async (window, main, router) =>
    {
        var view = Assert.IsType<PracticeView>(await Pick(window, router, "PracticeButton"));
        var practice = Assert.IsType<PracticeViewModel>(main.CurrentViewModel);

        view.FindControl<AutoCompleteBox>("labelsAutoComplete")!.SelectedItem = "Drive";

        Assert.Equal("Drive", practice.SelectedLabel);
        ((System.Windows.Input.ICommand)practice.RemoveLabelCommand).Execute(null);
        Assert.Null(practice.SelectedLabel);
    });

    // A team picked from the practice screen's player and team search (its list's pick is the box's selected item)
    // becomes the screen's team filter.
    [AvaloniaFact]
    public Task A_team_picked_from_the_practice_search_is_the_team_filter() => SignedIn(async (window, main, router) =>
    {
        var view = Assert.IsType<PracticeView>(await Pick(window, router, "PracticeButton"));
        var practice = Assert.IsType<PracticeViewModel>(main.CurrentViewModel);
        var team = new Pelberia.Baseball.Model.Games.Team(new Pelberia.Baseball.Model.EntityId("t-northfield", 502), "Northfield College", "Northfield", "NFC");

        view.FindControl<AutoCompleteBox>("autoComplete")!.SelectedItem =
            new Pelberia.Baseball.Model.Practice.PracticeSessionSearchItem(null, null, team, null, null, default);

        Assert.Same(team, practice.Teams.Selected);
        practice.Teams.Selected = null;
    });

    // The reports button opens the reports panel: the data panel view over the multi-game reports.
    [AvaloniaFact]
    public Task The_reports_button_opens_the_reports_panel() => SignedIn(async (window, main, router) =>
    {
        var view = Assert.IsType<DataPanelView>(await Pick(window, router, "ReportsButton"));

        Assert.IsType<MultiGameDataPanelViewModel>(main.CurrentViewModel);
        Assert.Same(main.CurrentViewModel, view.ViewModel);
        Assert.True(view.IsEffectivelyVisible);
    });

    // The reports panel's Low-High legend shows the pitch chart's efficiency colours (it had no list of them and showed none).
    [AvaloniaFact]
    public Task The_reports_panel_legend_shows_the_efficiency_colours() => SignedIn(async (window, main, router) =>
    {
        var view = Assert.IsType<DataPanelView>(await Pick(window, router, "ReportsButton"));
        var legend = view.FindControl<PitchLegendEfficiencyControl>("pitchLegendEfficiencyControlName")!;
        var swatches = legend.GetLogicalDescendants().OfType<ItemsControl>().Single().Items.Cast<Avalonia.Media.IBrush>().ToArray();

        Assert.NotEmpty(swatches);
        Assert.Equal(((MultiGameDataPanelViewModel)main.CurrentViewModel!).Efficiencies, swatches);
    });

    // The saved reports button opens the saved reports on the user's own reports; the other tab
    // is kept as the user's choice.
    [AvaloniaFact]
    public Task The_saved_reports_button_opens_the_saved_reports() => SignedIn(async (window, main, router) =>
    {
        var view = Assert.IsType<SavedReportsView>(await Pick(window, router, "SavedReportsButton"));
        var saved = Assert.IsType<SavedReportsViewModel>(main.CurrentViewModel);
        var tabs = view.GetLogicalDescendants().OfType<TabControl>().Single();

        Assert.Equal(0, tabs.SelectedIndex);
        tabs.SelectedIndex = 1;
        Assert.False(saved.IsMyReportTab);
    });

    // A saved report loaded from the saved reports screen (picked by its button) opens in the
    // multi-game screen, and the menu bar marks that screen's button, no longer the saved reports one.
    [AvaloniaFact]
    public Task A_loaded_saved_report_marks_the_multi_game_button() => SignedIn(async (window, main, router) =>
    {
        // The button's click: it checks the button (its group lets the others go) and runs its command.
        var button = window.FindControl<RadioButton>("SavedReportsButton")!;
        button.IsChecked = true;
        button.Command!.Execute(null);
        await Until(() => router.CacheProvider.CurrentView is SavedReportsView);
        Assert.False(window.FindControl<RadioButton>("PitchSprayButton")!.IsChecked);

        // What the screen's Load sends for a ticked multi-game report.
        var state = App.GetInstance<Pelberia.Baseball.Core.Services.ISavedReportStateProvider>();
        state.IsMGLoadReportPending = true;
        state.LoadReports.Send([new Pelberia.Baseball.Model.Persistance.Report { Id = "r1", Name = "Walsh zone", DataFilterMode = Pelberia.Baseball.Model.DataFilters.DataFilterMode.MultiGame }]);
        await Until(() => router.CacheProvider.CurrentView is MultiGameView);

        Assert.True(window.FindControl<RadioButton>("PitchSprayButton")!.IsChecked);
        Assert.False(button.IsChecked);
    });
    // A saved report's tab opens again with its charts' filters in the multi-game screen's mode, so a filter then applied
    // from the menu narrows them (the screen leaves a filter of another mode alone).
    [AvaloniaFact]
    public Task A_loaded_saved_reports_charts_filter_in_the_screens_mode() => SignedIn(async (window, main, router) =>
    {
        var state = new Pelberia.Baseball.Model.DataFilters.Persistance.DataFilterSelectionState();
        Model.DataFilters.DataFilter.CreateNew(Pelberia.Tests.Baseball.DataFilterTests.DbConstants(), Model.DataSourceType.Server,
            Model.DataFilters.DataFilterMode.MultiGame).SaveSelectionState(state);
        await Pick(window, router, "SavedReportsButton");
        var saved = App.GetInstance<Pelberia.Baseball.Core.Services.ISavedReportStateProvider>();
        saved.IsMGLoadReportPending = true;
        saved.LoadReports.Send([new Pelberia.Baseball.Model.Persistance.Report { Id = "r2", Name = "2025 - Reid Moss",
            DataFilterMode = Model.DataFilters.DataFilterMode.MultiGame, Charts = [new Pelberia.Baseball.Model.Persistance.ChartData { Name = "Moss", DataFilter = state }] }]);
        await Until(() => main.CurrentViewModel is MultiGameViewModel m && m.SelectedReport?.Id == "r2" && m.SelectedReport.Charts.Count == 1);
        var charts = Assert.IsType<MultiGameViewModel>(main.CurrentViewModel);

        Assert.Equal(Model.DataFilters.DataFilterMode.MultiGame, charts.SelectedReport.Charts.Cast<Pelberia.Baseball.Core.UIModel.ZoneSprayChart>().Single().DataFilter.Mode);
        charts.SelectedReport.IsDirty = false;
    });
    // The menu's Settings opens the settings panel over the main screen (laid out in the overlay),
    // loaded with the stored settings; its Cancel closes it.
    [AvaloniaFact]
    public Task The_settings_menu_opens_the_settings_panel() => SignedIn(async (window, main, router) =>
    {
        Assert.Equal(Pelberia.Baseball.Resources.Core.Master.Settings, window.FindControl<MenuItem>("settingsMenuItem")!.Header);
        window.FindControl<MenuItem>("settingsMenuItem")!.Command!.Execute(null);
        var panel = Assert.IsType<SettingsControl>(window.FindControl<Pelberia.Controls.OverlayControl>("settingsOverlay")!.Content);
        var settings = Assert.IsType<SettingsViewModel>(panel.DataContext);
        await Until(() => panel.IsEffectivelyVisible && panel.Bounds.Width > 0);

        Assert.Same(window, panel.GetVisualRoot());
        Assert.True(panel.Bounds.Height > 0);
        Assert.True(settings.IsOpened);
        Assert.NotNull(settings.SelectedVideoQuality);
        // The cache's disk use reads as its label, a colon and then the size, apart.
        var diskUsage = panel.FindControl<TextBlock>("diskUsageText")!;
        var row = (StackPanel)diskUsage.Parent!;
        Assert.Equal(Pelberia.Baseball.Resources.Core.Master.DiskUsage + ":", diskUsage.Text);
        Assert.True(row.Children[1].Bounds.X > diskUsage.Bounds.Right);
        settings.CancelCommand.Execute(null);
        await Until(() => !panel.IsEffectivelyVisible);
        Assert.False(settings.IsOpened);
    });

    // The video views' cache info (the navigation's ShowInfoCache) opens the video cache dialog over
    // the main screen with the cache's size; its Delete All empties the cache folder and closes it.
    [AvaloniaFact]
    public Task The_cache_info_opens_the_video_cache_dialog() => SignedIn(async (window, main, router) =>
    {
        var folder = App.GetInstance<Pelberia.Baseball.Video.Configuration.IVideoConfigurationProvider>().VideoCacheFolder;
        var file = Path.Combine(folder, "clip", "seg0.ts");
        Directory.CreateDirectory(Path.GetDirectoryName(file)!);
        File.WriteAllBytes(file, new byte[1000]);
        var overlay = window.FindControl<Pelberia.Controls.OverlayControl>("videoCacheOverlay")!;
        var cache = Assert.IsType<VideoCacheViewModel>(overlay.DataContext);

        App.GetInstance<Pelberia.Baseball.Core.Services.INavigationStateProvider>().ShowInfoCache.Send();
        await Until(() => overlay.IsEffectivelyVisible && cache.SizeCache == 1000);

        Assert.IsType<VideoCacheControl>(overlay.Content);
        var remove = overlay.GetLogicalDescendants().OfType<Button>().First(b => b.Command == cache.RemoveCommand);
        Assert.Equal(Pelberia.Baseball.Resources.Core.Master.DeleteAll, remove.Content);
        remove.Command!.Execute(null);
        await Until(() => !overlay.IsEffectivelyVisible);
        Assert.False(File.Exists(file));
    });

    // The menu's About shows the about box with the version; its button closes it.
    [AvaloniaFact]
    public Task The_about_menu_shows_the_about_box() => SignedIn(async (window, main, router) =>
    {
        window.FindControl<MenuItem>("aboutMenuItem")!.Command!.Execute(null);
        var about = window.FindControl<Pelberia.Controls.OverlayControl>("aboutSynergy")!;
        await Until(() => about.IsEffectivelyVisible);

        Assert.True(main.IsOpenAbout);
        Assert.Contains(about.GetLogicalDescendants().OfType<TextBlock>(), t => t.Text == AppVersion.Current.VersionString);
        about.GetLogicalDescendants().OfType<Button>().Single().Command!.Execute(null);
        Assert.False(about.IsEffectivelyVisible);
    });

    // The menu's Release Notes opens the release notes panel over the main screen; its OK closes it.
    [AvaloniaFact]
    public Task The_release_notes_menu_opens_the_release_notes() => SignedIn(async (window, main, router) =>
    {
        window.FindControl<MenuItem>("releaseNotesMenuItem")!.Command!.Execute(null);
        var panel = window.FindControl<Pelberia.Controls.OverlayControl>("releaseNotesOverlay")!;
        await Until(() => panel.IsEffectivelyVisible);

        Assert.IsType<ReleaseNotesView>(panel.Content);
        ((System.Windows.Input.ICommand)main.ReleaseNotesViewModel.CloseReleaseNotesCommand).Execute(null);
        await Until(() => !panel.IsEffectivelyVisible);
        Assert.False(panel.IsVisible);
    });

    // A first run (no version stored) only records the running version; a sign-in after the version
    // changed opens the release notes panel as the application update.
    [AvaloniaFact]
    public Task Signing_in_after_a_version_change_opens_the_release_notes() => SignedIn(async (window, main, router) =>
    {
        var configuration = App.GetInstance<Pelberia.Baseball.Core.Services.IConfigurationProvider>();
        async Task SignInAgain(string? lastVersion)
        {
            main.LogOutCommand.Execute(null);
            await Until(() => main.CurrentViewModel is LoginViewModel, 400); // on a busy machine the sign-out can take seconds
            configuration.LastAppRunVersion = lastVersion!;
            await ((LoginViewModel)main.CurrentViewModel).Login();
            await Until(() => main.IsLoggedIn && configuration.LastAppRunVersion == configuration.CurrentAppVersion);
        }

        await SignInAgain(null);
        Assert.Equal(configuration.CurrentAppVersion, configuration.LastAppRunVersion);
        Assert.False(main.ReleaseNotesViewModel.IsVisible);

        await SignInAgain("0.9.0.0");
        Assert.True(main.ReleaseNotesViewModel.IsVisible);
        Assert.Equal(Pelberia.Baseball.Resources.Core.Master.ApplicationUpdate, main.ReleaseNotesViewModel.Title);
        ((System.Windows.Input.ICommand)main.ReleaseNotesViewModel.CloseReleaseNotesCommand).Execute(null);
    });

    // The menu's Check for Updates reads the update server's release feed; where the settings name
    // none it says in a message box that the check failed.
    [AvaloniaFact]
    public Task Check_for_updates_says_when_the_feed_cannot_be_read() => SignedIn(async (window, main, router) =>
    {
        var box = App.GetInstance<MessageBoxViewModel>();
        window.FindControl<MenuItem>("checkForUpdatesMenuItem")!.Command!.Execute(null);
        await Until(() => box.IsOpen);

        Assert.Equal(Pelberia.Baseball.Resources.Core.Master.VelopackUpdateCheckFailed, box.Text);
        Assert.Equal(Pelberia.Baseball.Resources.Core.Master.CheckForUpdates, box.Caption);
        box.Buttons.Single().Command.Execute(null);
        await Until(() => !box.IsOpen);
    });

    // The Editor button turns on edit mode, which opens the Editor through its URI scheme.
    [AvaloniaFact]
    public Task The_editor_button_opens_the_editor() => SignedIn(async (window, main, router) =>
    {
        program.Opened.Clear();
        window.FindControl<Button>("EditButton")!.Command!.Execute(null);
        await Until(() => program.Opened.Count > 0);

        Assert.True(main.IsInEditMode);
        Assert.False(main.IsPlayerBackMode);
        Assert.StartsWith(Pelberia.Client.Communication.Model.Constants.UriScheme + "://", Assert.Single(program.Opened));
        window.FindControl<Button>("PlaybackButton")!.Command!.Execute(null);
    });

    // Where the Editor is not installed, edit mode falls back to player mode and the download
    // prompt shows.
    [AvaloniaFact]
    public Task Without_the_editor_edit_mode_offers_its_download() => SignedIn(async (window, main, router) =>
    {
        program.EditorInstalled = false;
        try
        {
            window.FindControl<Button>("EditButton")!.Command!.Execute(null);
            var prompt = window.FindControl<Pelberia.Controls.OverlayControl>("editorDownloadOverlay")!;
            await Until(() => prompt.IsEffectivelyVisible);

            Assert.True(main.IsEditorDownloadOpened);
            Assert.True(main.IsPlayerBackMode);
            Assert.False(main.IsInEditMode);
            main.CloseEditorDownloadMessageBoxControlCommand.Execute(null);
        }
        finally
        {
            program.EditorInstalled = true;
        }
    });

    // A query that fails while online asks the connection prompt over the main screen; its Cancel
    // answers that the query is not retried.
    [AvaloniaFact]
    public Task A_lost_connection_asks_whether_to_retry() => SignedIn(async (window, main, router) =>
    {
        var provider = AppContainer.Current.Container.GetInstance<Pelberia.Baseball.Data.Offline.OfflineBaseballDataProvider>();
        var answer = provider.ConfirmRetry(new HttpRequestException("lost"), ping: true, CancellationToken.None);
        var prompt = window.FindControl<Pelberia.Controls.OverlayControl>("connectionHealthOverlay")!;
        await Until(() => prompt.IsEffectivelyVisible);

        Assert.IsType<ConnectionHealthControl>(prompt.Content);
        Assert.IsType<ConnectionHealthViewModel>(prompt.DataContext).CancelCommand.Execute(null);
        Assert.False(await answer);
    });

    // A message the program shows (here the CSV export's) opens the main window's message box with its caption,
    // text and button; OK answers it and closes the box.
    [AvaloniaFact]
    public Task A_message_shows_in_the_main_windows_message_box() => SignedIn(async (window, main, router) =>
    {
        var messages = AppContainer.Current.Container.GetInstance<Pelberia.Common.Services.INotificationService>();
        var answer = messages.ShowMessage("The CSV files export operation was successful.", "CSV Export");
        var box = window.FindControl<Pelberia.Controls.OverlayControl>("messageBoxOverlay")!;
        await Until(() => box.IsEffectivelyVisible);
        window.UpdateLayout();

        var shown = box.GetVisualDescendants().OfType<TextBlock>().Where(t => t.IsEffectivelyVisible && t.Bounds.Width > 0).Select(t => t.Text).ToList();
        Assert.Contains("CSV Export", shown);
        Assert.Contains("The CSV files export operation was successful.", shown);
        box.GetVisualDescendants().OfType<Button>().Single().Command!.Execute(null);
        Assert.True(await answer);
        Assert.False(box.IsEffectivelyVisible);
    });

    // The side-by-side view's playlists (each as high as the place the view leaves it under the
    // players) show their plays' rows, light on the players' dark, under no column headers.
    // The view model goes with the test, and its players with it: their cache bar's timer would
    // tick on into the tests that follow, past this test's dispatcher.
    [AvaloniaFact]
    public Task The_side_by_side_playlists_show_their_rows() => program.Run(async desktop =>
    {
        using var viewModel = App.GetInstance<SideBySideVideoViewModel>();
        var view = new SideBySideVideoView { ViewModel = viewModel };
        var window = new Window { Content = view, Width = 1200, Height = 1000 };
        window.Show();
        var list = view.FindControl<Pelberia.Controls.DataGrid>("leftPlayList")!;
        list.ItemsSource = new[] { "first play", "second play" };
        await Until(() => list.GetVisualDescendants().OfType<Pelberia.Controls.DataGridRow>().Any(r => r.DataContext is "first play"));
        window.UpdateLayout();

        var row = list.GetVisualDescendants().OfType<Pelberia.Controls.DataGridRow>().First(r => r.DataContext is "first play");
        var top = row.TranslatePoint(default, list)!.Value.Y;
        Assert.True(row.Bounds.Height > 0 && top >= 0 && top + row.Bounds.Height <= list.Bounds.Height);
        Assert.Equal(Avalonia.Media.Colors.Black, Assert.IsAssignableFrom<Avalonia.Media.ISolidColorBrush>(row.Background).Color);
        Assert.Equal(Avalonia.Media.Colors.White, Assert.IsAssignableFrom<Avalonia.Media.ISolidColorBrush>(row.Foreground).Color);
        window.Close();
    });

    // The side-by-side view's opacity slider (0 to 100 %) sets its player's 0-1 video opacity, which
    // reaches the overlay (the right player, drawn over the left; the overlay never followed), its
    // send-to-Editor button sends through the view's command, and the player's controls read the
    // controls' flag and the mode from the player (no way out of full screen in compare mode).
    [AvaloniaFact]
    public Task The_side_by_side_view_binds_its_opacity_and_controls() => program.Run(async desktop =>
    {
        using var viewModel = App.GetInstance<SideBySideVideoViewModel>();
        var view = new SideBySideVideoView { ViewModel = viewModel };
        var controls = new Pelberia.Baseball.VideoPlayer.Avalonia.FullScreenVideoControls { DataContext = viewModel };
        var window = new Window { Content = new StackPanel { Children = { controls, view } }, Width = 1200, Height = 1000 };
        window.Show();
        var slider = view.FindControl<Pelberia.Controls.SliderEx>("opacitySliderEx")!;
        await Until(() => slider.DataContext == viewModel);

        slider.Value = 40;
        viewModel.VideoPlayer.AreVideoControlsEnabled = false;

        Assert.Equal(0.4, viewModel.VideoPlayer.VideoOpacity, 3);
        Assert.Equal(0.4, viewModel.VideoPlayer.VideoPlayers[1].OpacityOverlayVideo, 3);
        Assert.Same(viewModel.SendToNetEditorCommand, view.FindControl<Button>("SendToNetEditorButton")!.Command);
        Assert.False(controls.FindControl<Pelberia.Controls.SliderEx>("sliderEx")!.IsEnabled);
        Assert.False(controls.FindControl<Avalonia.Controls.Primitives.ToggleButton>("exitFullScreenButton")!.IsVisible);
        window.Close();
    });

    // The compare view's players' headers list the prerolls and the video asset types (the compare
    // player handed its panes none, so both lists stood empty), and a preroll picked in a header
    // reaches the view model as that side's preroll (nothing listened to the players' picks).
    [AvaloniaFact]
    public Task The_video_views_compare_headers_list_prerolls_and_asset_types() => program.Run(async desktop =>
    {
        using var viewModel = App.GetInstance<SideBySideVideoViewModel>();
        var left = ((Pelberia.Baseball.VideoPlayer.Avalonia.SideBySideVideoPlayerBase)viewModel.VideoPlayer).State.PlayerStates[0];
        await Until(() => left.Prerolls?.Any() == true);

        Assert.Equal(13, left.Prerolls!.Count());
        Assert.Equal(viewModel.VideoAssetTypes.Select(t => t.Name), left.VideoAssetTypes);
        Assert.Contains(left.SelectedPreroll, left.Prerolls!);
        left.SelectedPreroll = left.Prerolls!.ElementAt(1);
        Assert.Equal(left.Prerolls!.ElementAt(1), viewModel.SelectedPrerollLeftPlayer);
    });

    // The video views and their players' controls bind only what stands on their data contexts: the
    // compare view's position slider the player's progress, the view its model from its router (the
    // video view model holds none by name), and the players' own controls (under either view model)
    // the player, as an angle's controls do. Each had a binding error.
    [AvaloniaFact]
    public Task The_video_views_and_their_player_controls_bind_what_stands() => program.Run(async desktop =>
    {
        var errors = new BindingErrors();
        var sink = Avalonia.Logging.Logger.Sink;
        Avalonia.Logging.Logger.Sink = errors;
        try
        {
            using var multiAngle = App.GetInstance<MultiAngleVideoViewModel>();
            using var viewModel = App.GetInstance<SideBySideVideoViewModel>();
            var view = new SideBySideVideoView { ViewModel = viewModel };
            // The players' controls (in their adorners) as the views show them, under the views' models.
            var players = new StackPanel { Children = {
                new Decorator { DataContext = multiAngle, Child = ((Pelberia.Baseball.VideoPlayer.Avalonia.IUIMultiAngleVideoPlayerFacade)multiAngle.VideoPlayer).Adorner },
                new Decorator { DataContext = viewModel, Child = ((Pelberia.Baseball.VideoPlayer.Avalonia.IUIMultiAngleVideoPlayerFacade)viewModel.VideoPlayer).Adorner } } };
            var window = new Window { DataContext = App.GetInstance<VideoViewModel>(), Content = new StackPanel { Children = { players, view } }, Width = 1200, Height = 1000 };
            window.Show();
            await Until(() => view.FindControl<Pelberia.Controls.SliderEx>("videoPositionSlider")!.DataContext == viewModel);

            Assert.Same(viewModel, view.DataContext);
            Assert.DoesNotContain(errors.Messages, m => m.Contains("'PlayerState' on 'Pelberia.Baseball.Core") || m.Contains("CurrentPlaybackTime")
                || m.Contains("FrameMilliseconds") || m.Contains("'SideBySideVideoViewModel' on"));
            window.Close();
        }
        finally
        {
            Avalonia.Logging.Logger.Sink = sink;
        }
    });

    // A play's video view shows its Edit in Editor buttons (an angle's header's and the controls bar's) with the Editor's name
    // in the player bar's text colour (their classes had no style, so they drew blank on the dark bar).
    [AvaloniaFact]
    public Task The_video_views_edit_in_editor_buttons_show_the_editor() => program.Run(async desktop =>
    {
        var header = new Pelberia.Baseball.VideoPlayer.Avalonia.HeaderView();
        var controls = new Pelberia.Baseball.VideoPlayer.Avalonia.FullScreenVideoControls();
        var window = new Window { Content = new StackPanel { Children = { header, controls } }, Width = 1200, Height = 800 };
        window.Show();
        await Task.Yield();

        Button[] buttons = [header.FindControl<Button>("SendToEditor")!, controls.FindControl<Button>("sendToNetEditor")!];
        Assert.All(buttons, b => Assert.Equal((Pelberia.Baseball.Resources.Core.Master.Editor, Avalonia.Media.Colors.White),
            (b.Content, ((Avalonia.Media.ISolidColorBrush)b.Foreground!).Color)));
        window.Close();
    });

    // The players' controls draw their position slider: the app's styles take in 047's shared controls'
    // styles, which give the playback slider its template (without them it drew nothing).
    [AvaloniaFact]
    public Task The_video_controls_slider_gets_its_template() => program.Run(async desktop =>
    {
        var controls = new Pelberia.Baseball.VideoPlayer.Avalonia.FullScreenVideoControls();
        var window = new Window { Content = controls, Width = 1200, Height = 200 };
        window.Show();
        await Task.Yield();

        var slider = controls.FindControl<Pelberia.Controls.PlaybackTripleSlider>("syncVideoPositionSlider")!;
        Assert.Contains(slider.GetVisualDescendants(), c => c is Pelberia.Controls.TripleTrack { Name: "PART_Track" });
        window.Close();
    });

    // Dragging the position thumb back to the spot of the last seek, after the video played on, seeks there again (the
    // slider compared with the last drag's value and reported nothing).
    [AvaloniaFact]
    public Task Dragging_the_position_thumb_back_to_the_last_seek_seeks_again() => program.Run(async desktop =>
    {
        var slider = new Pelberia.Controls.PlaybackTripleSlider();
        var window = new Window { Content = slider, Width = 600, Height = 100 };
        window.Show();
        await Task.Yield();
        var track = slider.GetVisualDescendants().OfType<Pelberia.Controls.TripleTrack>().Single();
        var seeks = new List<double>();
        slider.ValueThumbDragDelta += (_, v) => seeks.Add(v);
        void Drag(Avalonia.Interactivity.RoutedEvent e) => track.ValueThumb.RaiseEvent(new Avalonia.Input.VectorEventArgs { RoutedEvent = e });

        foreach (var playedTo in new[] { 10d, 60d })
        {
            slider.Value = playedTo;
            Drag(Avalonia.Controls.Primitives.Thumb.DragStartedEvent);
            track.Value = 30;
            Drag(Avalonia.Controls.Primitives.Thumb.DragDeltaEvent);
            Drag(Avalonia.Controls.Primitives.Thumb.DragCompletedEvent);
        }

        Assert.Equal([30d, 30d], seeks);
        window.Close();
    });

    sealed class BindingErrors : Avalonia.Logging.ILogSink
    {
        public readonly System.Collections.Concurrent.ConcurrentQueue<string> Messages = new();
        public bool IsEnabled(Avalonia.Logging.LogEventLevel level, string area) => area == Avalonia.Logging.LogArea.Binding;
        public void Log(Avalonia.Logging.LogEventLevel level, string area, object? source, string template) => Messages.Enqueue(template);
        public void Log(Avalonia.Logging.LogEventLevel level, string area, object? source, string template, params object?[] values) =>
            Messages.Enqueue(string.Join(" ", values));
    }

    // The compare player loads the two sides' plays as the player loads a playlist, selecting the play
    // it is handed, so the compare view's send to the Editor can run (the load did nothing).
    [AvaloniaFact]
    public Task The_side_by_side_player_loads_and_selects_the_sides_plays() => program.Run(async desktop =>
    {
        using var viewModel = App.GetInstance<SideBySideVideoViewModel>();
        var game = Pelberia.Tests.Baseball.FakeOf.Create<Pelberia.Baseball.Model.Games.IReadOnlyGame>();
        var angle = new Pelberia.Baseball.Model.Games.VideoAngle("cf", 1, "CF", Pelberia.Baseball.Model.Games.VideoCameraAngle.CF);
        Pelberia.Baseball.Model.Games.VideoAsset[] plays = [new(game, "left", TimeSpan.FromSeconds(11), angle), new(game, "right", TimeSpan.FromSeconds(11), angle)];

        await viewModel.VideoPlayer.LoadPlaylistUnsynced(plays, selected: plays[0]);
        await Until(() => viewModel.SendToNetEditorCommand.CanExecute(null));

        Assert.Same(plays[0], viewModel.VideoPlayer.SelectedAsset);
        Assert.True(viewModel.SendToNetEditorCommand.CanExecute(null));
    });

    // A play's video view answers its Edit in Editor with the Editor's download where no Editor is
    // installed (the view showed nothing).
    [AvaloniaFact]
    public Task The_video_views_edit_in_editor_offers_the_download() => program.Run(async desktop =>
    {
        program.EditorInstalled = false;
        try
        {
            using var viewModel = App.GetInstance<MultiAngleVideoViewModel>();
            var view = new MultiAngleVideoView { ViewModel = viewModel };
            var window = new Window { Content = view, Width = 1200, Height = 800 };
            window.Show();
            var prompt = view.FindControl<Pelberia.Controls.OverlayControl>("editorDownloadOverlay")!;

            viewModel.SendToNetEditorCommand.Execute("CF");
            await Until(() => prompt.IsEffectivelyVisible);

            Assert.True(prompt.IsEffectivelyVisible);
            window.Close();
        }
        finally
        {
            program.EditorInstalled = true;
        }
    });

    // The Left/Right Splits report's All count tab lays out its grid: its columns stood as the grid's items, so the
    // grid had none and the tab stopped the program on a negative column count.
    [AvaloniaFact]
    public Task The_left_right_splits_all_count_tab_shows_its_columns() => program.Run(async desktop =>
    {
        // What the program's UseReactiveUI registers at its start: the report views' activation.
        Splat.Locator.CurrentMutable.RegisterConstant<IActivationForViewFetcher>(new AvaloniaActivationForViewFetcher());
        var view = new PitchSummaryReportView();
        var window = new Window { Content = view, Width = 1200, Height = 600 };
        window.Show();
        view.GetLogicalDescendants().OfType<TabControl>().Single().SelectedIndex = 1;
        await Until(() => view.GetVisualDescendants().OfType<Pelberia.Baseball.App.DataPanel.PitchSummary.AllCountsOverallView>().Any());
        window.UpdateLayout();

        var grid = view.GetVisualDescendants().OfType<Pelberia.Baseball.App.DataPanel.PitchSummary.AllCountsOverallView>().Single()
            .FindControl<Pelberia.Controls.DataGrid>("dataGridAllCounts")!;
        Assert.Equal(16, grid.Columns.Count);
        Assert.True(grid.IsEffectivelyVisible);
        window.Close();
    });
}
