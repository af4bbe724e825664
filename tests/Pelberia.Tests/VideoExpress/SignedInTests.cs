using System.Reactive;
using System.Reflection;
using System.Runtime.CompilerServices;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.ApplicationLifetimes;
using Avalonia.Controls.Presenters;
using Avalonia.Headless;
using Avalonia.Headless.XUnit;
using Avalonia.Input;
using Avalonia.ReactiveUI;
using Avalonia.Threading;
using Avalonia.VisualTree;
using ReactiveUI;
using Splat;
using Pelberia.Common.Services;
using Pelberia.Session.WebResult;
using Pelberia.Video.Express.Client;
using Pelberia.Video.Express.Models;
using Pelberia.VideoExpress;
using Pelberia.VideoExpress.App;
using Pelberia.VideoExpress.App.Views;
using Pelberia.VideoExpress.Core.Resources;
using Pelberia.VideoExpress.Core.ViewModels;
using Pelberia.VideoExpress.Model;
using Pelberia.VideoExpress.Model.Interfaces;
using Pelberia.VideoExpress.Model.Models;
using Pelberia.VideoExpress.Services;

using static Pelberia.Tests.VideoExpress.LoginViewModelTests;

namespace Pelberia.Tests.VideoExpress;

[CollectionDefinition(nameof(VideoExpressStart), DisableParallelization = true)]
public class VideoExpressStart;

// The program after sign-in, as its start joins it (Main's and the bootstrapper's registrations,
// the app's services, view models, views and styles, its main window under the desktop lifetime),
// with doubles for the servers only: the legacy main API (the web client) and the REST client.
[Collection(nameof(VideoExpressStart))]
public class SignedInTests
{
    [AvaloniaFact]
    public void Signing_in_shows_the_start_menu_with_its_view()
    {
        using var program = SignedIn.Start();

        Assert.IsType<StartMenuView>(SignedIn.FirstPage);
        Assert.IsType<StartMenuViewModel>(((StartMenuView)SignedIn.FirstPage).ViewModel);
        Assert.Equal("coach@example.com", Assert.Single(SignedIn.WebCalls, c => c.Method == nameof(IWebServiceClient.DoPostMethodRequest)).Args.OfType<object[]>().Single()[1]);
    }

    // Each page the start menu and the home screen lead to opens with its view, in the app's styles
    // (the grids' styles once set a property twice, which stopped the page host for good).
    [AvaloniaFact]
    public void The_pages_after_sign_in_open_with_their_views()
    {
        using var program = SignedIn.Start();

        Assert.IsType<HomeScreenView>(program.Open<HomeScreenViewModel>());
        Assert.IsType<UploadChooseTypeView>(program.Open<UploadChooseTypeViewModel>());
        Assert.IsType<UploadChooseGameView>(program.Open<UploadChooseGameViewModel>());
        Assert.IsType<NonGameUploadsView>(program.Open<NonGameUploadsViewModel>());
        Assert.IsType<DownloadChooseTypeView>(program.Open<DownloadChooseTypeViewModel>());
        Assert.IsType<DownloadChooseGameVideoView>(program.Open<DownloadChooseGameVideoViewModel>());
        Assert.IsType<DownloadChooseNonGameVideoView>(program.Open<DownloadChooseNonGameVideoViewModel>());
        Assert.IsType<SendFilmExchangeInviteView>(program.Open<SendFilmExchangeInviteViewModel>());
        Assert.IsType<StartMenuView>(program.Open<StartMenuViewModel>());
    }

    // Downloading a game's full video in high quality, as the video type and quality pages queue
    // it, creates the download of the game's segments through the REST client and goes home.
    [AvaloniaFact]
    public void A_full_game_video_download_is_created_through_the_client()
    {
        using var program = SignedIn.Start();
        var video = new GameVideoModel { GameID = 7 };

        var type = program.Open<DownloadChooseVideoTypeViewModel, DownloadConfiguration>(new DownloadConfiguration { GameID = 7, GameVideo = video });
        Assert.IsType<DownloadChooseVideoTypeView>(program.Page);
        type.FullGameDownloadCommand.Execute(null);
        program.RunUntil(() => program.Page is DownloadChooseVideoQualityView);
        ((DownloadChooseVideoQualityViewModel)program.Main.CurrentRoutableViewModel).DownloadHDVideoCommand.Execute(null);
        program.RunUntil(() => SignedIn.Api(nameof(IVideoExpressApiService.CreateDownload)).Any());

        var request = (CreateDownload)Assert.Single(SignedIn.Api(nameof(IVideoExpressApiService.CreateDownload))).Args[0];
        Assert.Equal((Pelberia.Video.Express.Models.DownloadType.GameVideoFull, 7u, "high"), (request.DownloadType, request.GameId, request.Profile));
        Assert.IsType<HomeScreenView>(program.Page);
    }

    // A game upload, from the upload type page through the game, the reminders, the instructions,
    // the file picked and the details, creates the game's upload through the REST client.
    [AvaloniaFact]
    public void A_game_upload_is_created_through_the_client()
    {
        using var program = SignedIn.Start();
        var video = Path.GetTempFileName();
        SignedIn.PickedFiles = new[] { video };
        try
        {
            program.Open<UploadChooseTypeViewModel>();
            ((UploadChooseTypeViewModel)program.Main.CurrentRoutableViewModel).NewGameUploadCommand.Execute(null);
            var game = Next<UploadChooseGameViewModel, UploadChooseGameView>(program);
            program.RunUntil(() => game.Teams.Count > 0);
            game.Teams.Selected = game.Teams.Single();
            program.RunUntil(() => game.Games != null);
            game.SelectedGame = game.Games.Single();
            game.ContinueCommand.Execute(null);
            Next<UploadRemindersViewModel, UploadRemindersView>(program).ContinueCommand.Execute(null);
            Next<UploadInstructionsViewModel, UploadInstructionsView>(program).ContinueCommand.Execute(null);
            var details = Next<UploadDetailsGameViewModel, UploadDetailsGameView>(program);
            details.CommentText = "Both halves";
            details.ContinueCommand.Execute(null);
            program.RunUntil(() => SignedIn.Api(nameof(IVideoExpressApiService.CreateUpload)).Any());

            var request = (CreateUpload)Assert.Single(SignedIn.Api(nameof(IVideoExpressApiService.CreateUpload)),
                c => ((CreateUpload)c.Args[0]).UploadType == Pelberia.Video.Express.Models.UploadType.Game).Args[0];
            Assert.Equal((Pelberia.Video.Express.Models.UploadType.Game, 7u, "Both halves"), (request.UploadType, request.GameId, request.Comment));
            Assert.IsType<HomeScreenView>(program.Page);
        }
        finally
        {
            SignedIn.PickedFiles = Array.Empty<string>();
            File.Delete(video);
        }
    }

    // A non-game upload, from the upload type page through the reminders, the instructions, the file
    // picked and the name given to it, creates a non-game upload of that name through the REST client.
    [AvaloniaFact]
    public void A_non_game_upload_is_created_with_its_name_through_the_client()
    {
        using var program = SignedIn.Start();
        var video = Path.GetTempFileName();
        SignedIn.PickedFiles = new[] { video };
        try
        {
            program.Open<UploadChooseTypeViewModel>();
            ((UploadChooseTypeViewModel)program.Main.CurrentRoutableViewModel).NewNonGameUploadCommand.Execute(null);
            Next<UploadRemindersViewModel, UploadRemindersView>(program).ContinueCommand.Execute(null);
            Next<UploadInstructionsViewModel, UploadInstructionsView>(program).ContinueCommand.Execute(null);
            var details = Next<UploadDetailsNonGameViewModel, UploadDetailsNonGameView>(program);
            details.UploadName = "Shooting drills";
            details.ContinueCommand.Execute(null);
            program.RunUntil(() => SignedIn.Api(nameof(IVideoExpressApiService.CreateUpload)).Any(c => ((CreateUpload)c.Args[0]).UploadType == Pelberia.Video.Express.Models.UploadType.NonGame));

            var request = (CreateUpload)Assert.Single(SignedIn.Api(nameof(IVideoExpressApiService.CreateUpload)),
                c => ((CreateUpload)c.Args[0]).UploadType == Pelberia.Video.Express.Models.UploadType.NonGame).Args[0];
            Assert.Equal(("Shooting drills", (uint?)null), (request.Name, request.GameId));
            Assert.IsType<HomeScreenView>(program.Page);
        }
        finally
        {
            SignedIn.PickedFiles = Array.Empty<string>();
            File.Delete(video);
        }
    }

    // The game page's drop-downs show the season, league and team they hold by name (an item once
    // showed its type's name).
    [AvaloniaFact]
    public void The_game_page_names_its_season_league_and_team()
    {
        using var program = SignedIn.Start();
        program.Open<UploadChooseTypeViewModel>();
        ((UploadChooseTypeViewModel)program.Main.CurrentRoutableViewModel).NewGameUploadCommand.Execute(null);
        var game = Next<UploadChooseGameViewModel, UploadChooseGameView>(program);
        program.RunUntil(() => game.Teams.Count > 0);
        game.Teams.Selected = game.Teams.Single();
        program.RunUntil(() => Shown(program).Contains("Home"));

        var shown = Shown(program);
        Assert.Contains("2026-2027", shown);
        Assert.Contains("League", shown);
        Assert.Contains("Home", shown);
        Assert.DoesNotContain(shown, text => text.StartsWith("Pelberia."));
    }

    // A film exchange invite with a game included, sent from its page, goes to the REST client
    // with the opponent and the game, and the program tells it was sent.
    [AvaloniaFact]
    public void A_film_exchange_invite_is_sent_through_the_client()
    {
        using var program = SignedIn.Start();
        program.Open<SendFilmExchangeInviteViewModel>();
        var invite = (SendFilmExchangeInviteViewModel)program.Main.CurrentRoutableViewModel;
        var games = Assert.IsType<SendFilmExchangeInviteGameViewModel>(invite.SelectedItem);
        program.RunUntil(() => games.Teams.Count > 0);
        games.Teams.Selected = games.Teams.Single();
        program.RunUntil(() => games.ExcludedGames is { Count: > 0 });
        games.IncludeCommand.Execute(games.ExcludedGames.Single());
        invite.OpponentName = "Away coach";
        invite.OpponentEmail = "away@example.com";
        invite.SendCommand.Execute(null);
        program.RunUntil(() => program.Window.OwnedWindows.Count > 0);

        var request = (CreateFilmExchangeInvite)Assert.Single(SignedIn.Api(nameof(IVideoExpressApiService.CreateFilmExchangeInvite))).Args[0];
        Assert.Equal(("Away coach", "away@example.com", 7u, true), (request.ToName, request.ToEmail, Assert.Single(request.GameIds), request.IsGameVideo));
        var sent = Assert.IsType<MessageBoxWindow>(Assert.Single(program.Window.OwnedWindows));
        sent.Close();
    }

    // The home screen's settings and film exchange buttons open their windows over the main window.
    [AvaloniaFact]
    public void The_home_screen_opens_its_settings_and_film_exchange_windows()
    {
        using var program = SignedIn.Start();
        program.Open<HomeScreenViewModel>();
        var home = (HomeScreenViewModel)program.Main.CurrentRoutableViewModel;

        Assert.IsType<ChangeRipDirectoryWindow>(Opened(program, home.ChangeRipDirectoryCommand));
        Assert.IsType<ChangeTimeZoneWindow>(Opened(program, home.ChangeTimeZoneCommand));
        Assert.IsType<AttachFilmExchangeWindow>(Opened(program, home.AttachFilmExchangeInviteCommand));
        Assert.IsType<AboutWindow>(Opened(program, home.AboutCommand));
    }

    // Dragging a queued download above another in the home screen's grid puts it first in the queue.
    [AvaloniaFact]
    public void Dragging_a_download_above_another_puts_it_first()
    {
        using var program = SignedIn.Start();
        program.Open<HomeScreenViewModel>();
        var home = (HomeScreenViewModel)program.Main.CurrentRoutableViewModel;
        home.DownloadItems = new System.Collections.ObjectModel.ObservableCollection<DownloadItemModel>
        {
            new() { DownloadJobID = 1, GameName = "Home vs Away" }, new() { DownloadJobID = 2, GameName = "Away vs Home" },
        };
        program.RunUntil(() => RowsOf(program, "downloadsGrid").Count == 2);
        var rows = RowsOf(program, "downloadsGrid");
        Point Centre(Control row, double y) => row.TranslatePoint(new Point(row.Bounds.Width / 2, y), program.Window)!.Value;

        program.Window.MouseDown(Centre(rows[1], rows[1].Bounds.Height / 2), MouseButton.Left);
        program.Window.MouseMove(Centre(rows[0], rows[0].Bounds.Height / 2), RawInputModifiers.LeftMouseButton);
        program.Window.MouseUp(Centre(rows[0], 2), MouseButton.Left);
        program.RunUntil(() => home.DownloadItems[0].DownloadJobID == 2);

        Assert.Equal(new[] { 2, 1 }, home.DownloadItems.Select(d => d.DownloadJobID));
    }

    private static List<DataGridRow> RowsOf(SignedIn program, string grid) =>
        ((Control)program.Page).GetVisualDescendants().OfType<DataGrid>().Single(g => g.Name == grid)
            .GetVisualDescendants().OfType<DataGridRow>().Where(r => r.IsVisible).OrderBy(r => r.Bounds.Y).ToList();

    // A setting changed after sign-in is saved (in the folder the program's log made at start), and
    // the service reads it back at the next start, with the user name the sign-in saved.
    [AvaloniaFact]
    public void A_changed_preference_is_saved_and_read_back()
    {
        using var program = SignedIn.Start();
        Locator.Current.GetService<IUserPreferencesService>()!.DisplayTimeZone = "Europe/Oslo";

        var again = new UserPreferencesService(Locator.Current.GetService<IConfigurationService>());
        Assert.Equal(("Europe/Oslo", "coach@example.com"), (again.DisplayTimeZone, again.UserName));
    }

    // The upload and download choices follow the user's sport: the signed-in basketball team has no
    // non-game downloads, and a baseball team uploads its pitch chart before its video.
    [AvaloniaFact]
    public void The_upload_and_download_choices_follow_the_sport()
    {
        using var program = SignedIn.Start();
        var preferences = Locator.Current.GetService<IUserPreferencesService>()!;
        try
        {
            Assert.Equal(Sport.Basketball, preferences.Sport);
            program.Open<DownloadChooseTypeViewModel>();
            Assert.DoesNotContain(Master.StartNonGameDownload, Shown(program));

            preferences.Sport = Sport.Baseball;
            program.Open<UploadChooseTypeViewModel>();
            Assert.Contains(Master.PitchChartUpload, Shown(program));
            Assert.DoesNotContain(Master.NewNonGameUpload, Shown(program));
        }
        finally
        {
            preferences.Sport = Sport.Basketball;
        }
    }

    // Teams asked for before a sign-in changed and answered after it are not kept for the next
    // sign-in: its cached lookup asks the server again.
    [Fact]
    public async Task Teams_answered_after_the_sign_in_changed_are_not_cached()
    {
        var old = new TaskCompletionSource<List<Team>>();
        var answers = new Queue<Task<List<Team>>>(new[] { old.Task, Task.FromResult(new List<Team> { new() { Id = 5, Name = "New" } }) });
        var api = Fake<IVideoExpressApiService>(out _, (m, _) => m.Name == nameof(IVideoExpressApiService.GetTeams) ? answers.Dequeue() : null);
        var auth = Fake<Pelberia.Common.Security.IAuthenticationService>(out var authCalls);
        var data = new DataService(api, auth, Fake<IConfigurationService>(out _), Fake<IUserService>(out _),
            Fake<IWebServiceClient>(out _), Fake<IUserPreferencesService>(out _), Fake<ITimeZoneService>(out _));

        var first = data.GetTeams(3, 2026, false, useCache: true);
        ((EventHandler<Pelberia.Common.Security.AccessTokenChangeEventArgs>)authCalls.Single().Args[0])(auth, new(default));
        old.SetResult(new List<Team> { new() { Id = 2, Name = "Old" } });
        await first;

        Assert.Equal("New", Assert.Single(await data.GetTeams(3, 2026, false, useCache: true)).TeamName);
    }

    // Cancelling the file picker gives no files, so the upload pages stay where they are.
    [Fact]
    public async Task Cancelling_the_file_picker_gives_no_files()
    {
        var service = new FileSystemService(Fake<IFileDialogService>(out _), Fake<INotificationService>(out _), Fake<IUserPreferencesService>(out _));

        Assert.Empty(await service.OpenFiles(true, null, null));
    }

    private static List<string> Shown(SignedIn program)
    {
        return ((Control)program.Page).GetVisualDescendants().Where(c => c.IsEffectivelyVisible)
            .Select(c => c switch { TextBlock t => t.Text, ContentPresenter p => p.Content as string, _ => null })
            .Where(t => t != null).ToList()!;
    }

    private static Window Opened(SignedIn program, System.Windows.Input.ICommand command)
    {
        command.Execute(null);
        program.RunUntil(() => program.Window.OwnedWindows.Count > 0);
        var window = Assert.Single(program.Window.OwnedWindows);
        window.Close();
        Dispatcher.UIThread.RunJobs();
        return window;
    }

    private static TViewModel Next<TViewModel, TView>(SignedIn program)
    {
        program.RunUntil(() => program.Page is TView);
        Assert.IsType<TView>(program.Page);
        return (TViewModel)program.Main.CurrentRoutableViewModel;
    }

    /// <summary>
    /// The program, started and signed in through its login page by the first test (its container
    /// and the singletons in it live as long as the process). Each test has an application of its
    /// own: it takes the program's locator, lifetime, resources and styles, and a main window that
    /// signs in again with the saved credentials; disposing gives the other tests their locator back.
    /// </summary>
    internal sealed class SignedIn : IDisposable
    {
        private static readonly FieldInfo LifetimeField = typeof(Application).GetFields(BindingFlags.NonPublic | BindingFlags.Instance)
            .Single(f => f.FieldType == typeof(IApplicationLifetime));
        private static readonly ClassicDesktopStyleApplicationLifetime Lifetime = new();
        private static IDependencyResolver _program;
        private static IViewLocator _views;

        /// <summary>The page the main window showed once signed in.</summary>
        public static object FirstPage { get; private set; }

        public static List<(string Method, object[] Args)> WebCalls;
        public static List<(string Method, object[] Args)> ApiCalls;
        public static string[] PickedFiles = Array.Empty<string>();

        private readonly IDependencyResolver _previous = Locator.GetLocator();

        public MainWindow Window => (MainWindow)Lifetime.MainWindow!;
        public MainViewModel Main => Window.ViewModel!;
        public object Page => Window.GetVisualDescendants().OfType<RoutedViewHost>().Single().Content;

        public static SignedIn Start()
        {
            var started = new SignedIn();
            if (_program is null)
            {
                // The program's locator: the container behind Splat that Main initializes first.
                RuntimeHelpers.RunClassConstructor(typeof(ServiceLocator).TypeHandle);
                _program = Locator.GetLocator();
                Register();
                _views = Locator.Current.GetService<IViewLocator>();
            }
            else
            {
                // Splat's change of locator has ReactiveUI register its defaults again, over the program's.
                Locator.SetLocator(_program);
                Locator.CurrentMutable.RegisterConstant(_views);
                Locator.CurrentMutable.RegisterConstant(new AvaloniaActivationForViewFetcher(), typeof(IActivationForViewFetcher));
            }

            // The program runs under the desktop lifetime (the test's application is set up
            // without one), with the app's resources and styles (its Initialize).
            LifetimeField.SetValue(Application.Current, Lifetime);
            var app = new AvaloniaApp();
            LifetimeField.SetValue(app, Lifetime);
            app.Initialize();
            foreach (var (key, value) in app.Resources) Application.Current!.Resources.Add(key, value);
            var styles = app.Styles.ToList();
            app.Styles.Clear();
            Application.Current!.Styles.AddRange(styles);
            if (FirstPage is null)
            {
                app.OnFrameworkInitializationCompleted();
                started.Window.Show();
                started.RunUntil(() => started.Main.CurrentRoutableViewModel is LoginViewModel);
                var login = Assert.IsType<LoginViewModel>(started.Main.CurrentRoutableViewModel);
                login.Email = "coach@example.com";
                login.Password = "s3cret";
                login.LoginCommand.Execute(null);
                started.RunUntil(() => started.Main.CurrentRoutableViewModel is not LoginViewModel);
                FirstPage = started.Page;
            }
            else
            {
                Lifetime.MainWindow = new MainWindow();
                started.Window.Show();
                started.RunUntil(() => started.Main.CurrentRoutableViewModel is StartMenuViewModel && started.Page is StartMenuView);
            }
            return started;
        }

        private static void Register()
        {
            // Main registers the desktop's file dialog before the bootstrapper starts; here a double picks the files.
            var files = Fake<IFileDialogService>(out _, (m, _) => m.Name == nameof(IFileDialogService.OpenFileDialog) ? Task.FromResult(PickedFiles) : null);
            ServiceLocator.RegisterSingleton(Locator.CurrentMutable, () => files);
            // UseReactiveUI: ReactiveUI's defaults, then the app's services over them during setup.
            _ = RxApp.MainThreadScheduler;
            Locator.CurrentMutable.RegisterConstant(new AvaloniaActivationForViewFetcher(), typeof(IActivationForViewFetcher));
            new AvaloniaApp().RegisterServices();
            // The base part of that call bound the application services to that instance: the session's application takes them back.
            Application.Current!.RegisterServices();
            // The servers.
            var web = Fake<IWebServiceClient>(out WebCalls, (m, _) => m.Name switch
            {
                nameof(IWebServiceClient.IsNetworkAvailable) => true,
                nameof(IWebServiceClient.DoPostMethodRequest) => Task.FromResult(new WebRequestResult { Success = true, Response = "{\"Token\":\"t0k3n\"}" }),
                _ => null,
            });
            var api = Fake<IVideoExpressApiService>(out ApiCalls, (m, a) => m.Name switch
            {
                nameof(IVideoExpressApiService.GetConfig) => Task.FromResult(new CustomerConfig()),
                nameof(IVideoExpressApiService.GetMe) => Task.FromResult(new Customer
                {
                    CustomerId = 1, CustomerTeamId = 2, CustomerLeagueId = 3, SportId = 1, UserId = "u1",
                    Sports = new() { 1 }, Angles = new(), FilmExchangeInvites = new(), Scopes = new(),
                }),
                nameof(IVideoExpressApiService.GetSeasons) => Task.FromResult(new List<SeasonLeague> { new() { SeasonId = 2026, LeagueId = 3, SportTypeId = 1, LeagueName = "League", IsDefault = true } }),
                nameof(IVideoExpressApiService.GetTeams) => Task.FromResult(new List<Team> { new() { Id = 2, Name = "Home" } }),
                nameof(IVideoExpressApiService.GetGames) => Task.FromResult(new List<Game> { new() { Id = 7, LeagueId = 3, Name = "Home vs Away", Date = new DateTime(2026, 12, 1), TeamA = new() { Id = 2 }, TeamB = new() { Id = 5 } } }),
                nameof(IVideoExpressApiService.CreateUpload) => Task.FromResult(new Upload { Id = 9, GameId = ((CreateUpload)a[0]).GameId ?? 0 }),
                nameof(IVideoExpressApiService.CreateUploadFile) => Task.FromResult(new Pelberia.Video.Express.Models.UploadFile { Id = 1, UploadId = 9 }),
                nameof(IVideoExpressApiService.CreateDownload) => Task.FromResult(new Download { Id = 42, GameId = ((CreateDownload)a[0]).GameId }),
                // Lists come back empty.
                _ when m.ReturnType.IsGenericType && m.ReturnType.GenericTypeArguments[0] is { IsGenericType: true } list
                       && list.GetGenericTypeDefinition() == typeof(List<>)
                    => typeof(Task).GetMethod(nameof(Task.FromResult))!.MakeGenericMethod(list).Invoke(null, new[] { Activator.CreateInstance(list) }),
                _ => null,
            });
            ServiceLocator.RegisterSingleton(Locator.CurrentMutable, () => web);
            ServiceLocator.RegisterSingleton(Locator.CurrentMutable, () => api);
            // The container keeps what it has given out once: the doubles stay over the program's servers.
            Assert.Same(web, Locator.Current.GetService<IWebServiceClient>());
            Assert.Same(api, Locator.Current.GetService<IVideoExpressApiService>());
            Assert.Same(files, Locator.Current.GetService<IFileDialogService>());
            // The bootstrapper's web client services (what its AfterSetup registers first).
            typeof(AppBootstrapper).GetMethod("RegisterWebClientServices", BindingFlags.NonPublic | BindingFlags.Static)!.Invoke(null, null);
            // A first start: no preferences saved by an earlier run (they would sign in at once).
            var saved = Locator.Current.GetService<IConfigurationService>()!.PreferencesPath;
            if (File.Exists(saved)) File.Delete(saved);
            // Its logging, which makes the program's folder on the first event logged.
            typeof(AppBootstrapper).GetMethod("SetupLogging", BindingFlags.NonPublic | BindingFlags.Static)!.Invoke(null, null);
        }

        /// <summary>Runs the dispatcher until the condition holds (the doubles answer at once; the program's awaits go round the dispatcher).</summary>
        public void RunUntil(Func<bool> condition)
        {
            for (var i = 0; i < 4000 && !condition(); i++)
            {
                Dispatcher.UIThread.RunJobs();
                Thread.Sleep(5);
            }
            Dispatcher.UIThread.RunJobs();
        }

        /// <summary>The calls the REST client has had so far (downloads and uploads call it off the UI thread).</summary>
        public static List<(string Method, object[] Args)> Api(string method)
        {
            return ApiCalls.ToArray().Where(c => c.Method == method).ToList();
        }

        /// <summary>Navigates with a parameter, as the program's pages do, and gives the page's view model.</summary>
        public TViewModel Open<TViewModel, TParameter>(TParameter parameter) where TViewModel : IRoutableViewModelWithParameter<TParameter>
        {
            Main.NavigateTo<TViewModel, TParameter>(parameter);
            RunUntil(() => Page is IViewFor { ViewModel: TViewModel });
            return (TViewModel)Main.CurrentRoutableViewModel;
        }

        /// <summary>Navigates as the program's pages do and gives the page's view.</summary>
        public object Open<TViewModel>() where TViewModel : IRoutableViewModel
        {
            Main.NavigateTo<TViewModel>();
            RunUntil(() => Main.CurrentRoutableViewModel is TViewModel && Page is IViewFor { ViewModel: TViewModel });
            return Page;
        }

        public void Dispose()
        {
            LifetimeField.SetValue(Application.Current, null);
            Locator.SetLocator(_previous);
        }
    }
}
