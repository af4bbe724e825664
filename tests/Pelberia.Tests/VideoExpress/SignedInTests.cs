using System.Reactive;
using System.Reflection;
using System.Runtime.CompilerServices;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.ApplicationLifetimes;
using Avalonia.Headless.XUnit;
using Avalonia.ReactiveUI;
using Avalonia.Threading;
using Avalonia.VisualTree;
using ReactiveUI;
using Splat;
using Pelberia.Session.WebResult;
using Pelberia.Video.Express.Client;
using Pelberia.Video.Express.Models;
using Pelberia.VideoExpress;
using Pelberia.VideoExpress.App;
using Pelberia.VideoExpress.App.Views;
using Pelberia.VideoExpress.Core.ViewModels;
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

        Assert.IsType<StartMenuViewModel>(program.Main.CurrentRoutableViewModel);
        Assert.IsType<StartMenuView>(program.Page);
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

    /// <summary>
    /// The program, started and signed in through its login page once (its container and main
    /// window live as long as the process); each test takes it with the program's locator, lifetime
    /// and resources, and disposing gives the other tests theirs back.
    /// </summary>
    internal sealed class SignedIn : IDisposable
    {
        private static readonly FieldInfo LifetimeField = typeof(Application).GetFields(BindingFlags.NonPublic | BindingFlags.Instance)
            .Single(f => f.FieldType == typeof(IApplicationLifetime));
        private static readonly ClassicDesktopStyleApplicationLifetime Lifetime = new();
        private static IDependencyResolver _program;
        private static IViewLocator _views;
        private static AvaloniaApp _app;
        private static readonly ResourceDictionary Resources = new();

        public static List<(string Method, object[] Args)> WebCalls;
        public static List<(string Method, object[] Args)> ApiCalls;

        private readonly IDependencyResolver _previous = (IDependencyResolver)Locator.GetLocator();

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
                _program = (IDependencyResolver)Locator.GetLocator();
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

            // The program runs under the desktop lifetime (the headless session's application was
            // set up without one), with the app's resources.
            LifetimeField.SetValue(Application.Current, Lifetime);
            if (_app is null)
            {
                _app = new AvaloniaApp();
                LifetimeField.SetValue(_app, Lifetime);
                _app.Initialize();
                foreach (var (key, value) in _app.Resources) Resources.Add(key, value);
                Application.Current!.Resources.MergedDictionaries.Add(Resources);
                _app.OnFrameworkInitializationCompleted();
                var styles = _app.Styles.ToList();
                _app.Styles.Clear();
                started.Window.Styles.AddRange(styles);
                started.Window.Show();
                Dispatcher.UIThread.RunJobs();
                var login = Assert.IsType<LoginViewModel>(started.Main.CurrentRoutableViewModel);
                login.Email = "coach@example.com";
                login.Password = "s3cret";
                login.LoginCommand.Execute(null);
                started.RunUntil(() => started.Main.CurrentRoutableViewModel is not LoginViewModel);
            }
            else
            {
                Application.Current!.Resources.MergedDictionaries.Add(Resources);
            }
            return started;
        }

        private static void Register()
        {
            // What Main registers before the bootstrapper starts.
            ServiceLocator.RegisterSingleton<AvaloniaFileDialogService>(Locator.CurrentMutable);
            ServiceLocator.Register<IFileDialogService, AvaloniaFileDialogService>(Locator.CurrentMutable);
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
            // The bootstrapper's web client services (what its AfterSetup registers first).
            typeof(AppBootstrapper).GetMethod("RegisterWebClientServices", BindingFlags.NonPublic | BindingFlags.Static)!.Invoke(null, null);
        }

        /// <summary>Runs the dispatcher until the condition holds (the doubles answer at once; the program's awaits go round the dispatcher).</summary>
        public void RunUntil(Func<bool> condition)
        {
            for (var i = 0; i < 200 && !condition(); i++)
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
            Application.Current!.Resources.MergedDictionaries.Remove(Resources);
            LifetimeField.SetValue(Application.Current, null);
            Locator.SetLocator(_previous);
        }
    }
}
