using System.Reflection;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Headless.XUnit;
using Avalonia.ReactiveUI;
using Avalonia.Threading;
using Avalonia.VisualTree;
using LanvaLix;
using Pelberia.Client;
using Pelberia.Tests.Client;
using ReactiveUI;
using Splat;
using TelvaRia.App;
using TelvaRia.App.Views;
using TelvaRia.Core.ViewModels;
using TelvaRia.Model.Constants;

using static Pelberia.Tests.TelvaRia.SavedStatesTests;

namespace Pelberia.Tests.TelvaRia;

// The program as its start builds it (its registrations, main window and renderer), with only the
// identity server and the data server answered here: one coach, and empty lists; the processes
// the program would start are only kept.
[Collection(nameof(TelvaRiaStart))]
public class SignInTests
{
    // The identity server signs in with a token.
    static object? Identity(MethodInfo method, object?[]? args) => method.Name switch
    {
        "Login" => Task.FromResult(true),
        "get_CanTryAutoLogin" => false,
        "get_AccessToken" => "token",
        _ => null,
    };

    // The data server knows the coach and the records it is given: a list asks for the records of
    // its kind, a single record for the first of them; it answers first as the given data does,
    // and all else is empty.
    static Func<MethodInfo, object?[]?, object?> Server(global::LanvaLix.Security.User coach, object[] records, Func<MethodInfo, object?[]?, object?>? data) => (method, args) =>
    {
        if (data?.Invoke(method, args) is { } given)
        {
            return given;
        }
        var type = method.ReturnType;
        if (method.Name == "GetMeUser")
        {
            return Task.FromResult(new Response<global::LanvaLix.Security.User>(coach));
        }
        if (type.IsInterface && !typeof(System.Collections.IEnumerable).IsAssignableFrom(type) && !type.IsGenericType)
        {
            return Make(type, Server(coach, records, data));
        }
        if (!type.IsGenericType || type.GetGenericTypeDefinition() != typeof(Task<>))
        {
            return null;
        }
        var result = type.GetGenericArguments()[0];
        object? answer = result.IsGenericType && result.GetGenericTypeDefinition() == typeof(PagedResponse<>)
            ? Activator.CreateInstance(result, Of(result.GetGenericArguments()[0], records), records.Length)
            : result.IsGenericType && result.GetGenericTypeDefinition() == typeof(Response<>)
                ? Activator.CreateInstance(result, records.FirstOrDefault(result.GetGenericArguments()[0].IsInstanceOfType) ?? Empty(result.GetGenericArguments()[0]))
                : result.IsGenericType && result.GetGenericTypeDefinition() == typeof(List<>)
                    ? Of(result.GetGenericArguments()[0], records)
                    : Empty(result);
        return typeof(Task).GetMethod(nameof(Task.FromResult))!.MakeGenericMethod(result).Invoke(null, new[] { answer });
    };

    static System.Collections.IList Of(Type type, object[] records)
    {
        var list = (System.Collections.IList)Activator.CreateInstance(typeof(List<>).MakeGenericType(type))!;
        foreach (var record in records.Where(type.IsInstanceOfType))
        {
            list.Add(record);
        }
        return list;
    }

    static object? Empty(Type type) =>
        type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>) ? Activator.CreateInstance(type)
        : type.IsArray ? Array.CreateInstance(type.GetElementType()!, 0)
        : type.IsGenericType && typeof(System.Collections.IEnumerable).IsAssignableFrom(type) ? Array.CreateInstance(type.GetGenericArguments()[0], 0)
        : type.IsValueType ? Activator.CreateInstance(type) : null;

    // The program started in a fresh container and message bus, its main window open at the login
    // page and signed in there by a coach with the given scopes; the program's errors are kept.
    internal sealed class Program : IDisposable
    {
        static readonly FieldInfo ContainerField = typeof(AppContainer).GetField("Container", BindingFlags.NonPublic | BindingFlags.Instance)!;
        readonly IDependencyResolver _locator = Locator.GetLocator();
        readonly IObserver<Exception> _handler = RxApp.DefaultExceptionHandler;
        readonly System.Reactive.Concurrency.IScheduler _scheduler = RxApp.MainThreadScheduler;
        readonly IMessageBus _bus = MessageBus.Current;
        readonly object? _container = ContainerField.GetValue(AppContainer.Current);
        // The program's styles, in the application as its App has them.
        readonly FilterViewsTests.ProgramStyles _styles = new();

        static readonly HttpClient Browser = new();
        public readonly List<Exception> Errors = new();
        public readonly List<System.Diagnostics.ProcessStartInfo> Started = new();
        public readonly MainWindow Window;

        public Program(params string[] scopes) : this(Array.Empty<object>(), null, scopes)
        {
        }

        public Program(object[] records, params string[] scopes) : this(records, null, scopes)
        {
        }

        // The data server also answers as the given data does.
        public Program(Func<MethodInfo, object?[]?, object?>? data, params string[] scopes) : this(Array.Empty<object>(), data, scopes)
        {
        }

        public Program(object[] records, Func<MethodInfo, object?[]?, object?>? data, params string[] scopes) : this(records, data, null, scopes)
        {
        }

        // Given an identity server, the program signs in through its own sign-in against it: its
        // settings name that server, and the system browser follows the sign-in page's redirects.
        public Program(object[] records, Func<MethodInfo, object?[]?, object?>? data, LocalIdentityServer? identity, params string[] scopes)
        {
            ContainerField.SetValue(AppContainer.Current, ContainerField.GetValue(new AppContainer()));
            MessageBus.Current = new MessageBus();
            // As the start's error handlers do, errors are taken (here, kept) instead of ending the pipelines.
            RxApp.DefaultExceptionHandler = System.Reactive.Observer.Create<Exception>(Errors.Add);
            AppBuilder.Configure<App>().RegisterAppPlatformServices().RegisterAppServices().InitBasketballApp();
            var coach = new global::LanvaLix.Security.User
            {
                Id = "u1", Iid = 1, Username = "coach", Team = new global::LanvaLix.Sport.TeamRef { Id = "t1", Iid = 2 },
                Type = global::LanvaLix.Security.UserType.Sta, Scope = scopes.ToList(),
            };
            if (identity == null)
            {
                AppContainer.Current.RegisterInstance<Pelberia.Common.Security.IAuthenticationService, Pelberia.Common.Security.IAuthenticationService>(
                    Make<Pelberia.Common.Security.IAuthenticationService>(Identity));
            }
            else
            {
                var settings = new global::TelvaRia.App.Services.ConfigurationProvider();
                AppContainer.Current
                    .RegisterInstance<global::TelvaRia.Model.Services.IConfigurationProvider, global::TelvaRia.Model.Services.IConfigurationProvider>(
                        Make<global::TelvaRia.Model.Services.IConfigurationProvider>((m, a) => m.Name == "get_SynergyWebClientBaseAddress" ? identity.Root + "/{0}" : m.Invoke(settings, a)))
                    .RegisterInstance<Pelberia.Security.IdentityServer.ITokenProvider, Pelberia.Security.IdentityServer.ITokenProvider>(new TokenRefreshTests.StoredToken());
                Pelberia.Helpers.OpenInBrowserOverride = url => _ = Browser.GetAsync(url);
            }
            AppContainer.Current
                .RegisterInstance<ISynergyClient, ISynergyClient>(Make<ISynergyClient>(Server(coach, records, data)))
                .RegisterInstance<global::TelvaRia.Core.Services.IProcessLauncher, global::TelvaRia.Core.Services.IProcessLauncher>(
                    Make<global::TelvaRia.Core.Services.IProcessLauncher>((_, args) =>
                    {
                        Started.Add(args![0] as System.Diagnostics.ProcessStartInfo ?? new((string)args[0]!, (string?)args[1] ?? ""));
                        return new System.Diagnostics.Process();
                    }));
            // What the start's UseReactiveUI sets once the platform is up, and the start's Skia renderer.
            RxApp.MainThreadScheduler = AvaloniaScheduler.Instance;
            Locator.CurrentMutable.RegisterConstant(new AvaloniaActivationForViewFetcher(), typeof(IActivationForViewFetcher));
            Locator.CurrentMutable.RegisterConstant(new AutoDataTemplateBindingHook(), typeof(IPropertyBindingHook));
            Avalonia.Skia.SkiaPlatform.Initialize();
            // The build stamp the program's exe carries (the test host's has another form).
            typeof(AppVersion).GetProperty(nameof(AppVersion.VersionString))!.SetValue(AppVersion.Current, "1.0.0-build0-Development-Debug-local-20260101000000");
            typeof(AppVersion).GetMethod("ParseVersionString", BindingFlags.NonPublic | BindingFlags.Instance)!.Invoke(AppVersion.Current, null);

            Window = new MainWindow();
            Window.Show();
            Dispatcher.UIThread.RunJobs();

            var login = Window.GetVisualDescendants().OfType<LoginView>().Single();
            Press(login.GetVisualDescendants().OfType<Button>().Single(b => Equals(b.Content, "Sign in")));
            // Until the router's page transition has taken the login page away.
            Until(() => Window.GetVisualDescendants().OfType<LoginView>().Any() ? null : Page);
        }

        // The view the main window's router shows.
        public object? Page => Window.GetVisualDescendants().OfType<RoutedViewHost>().First().Content;

        // A component picked in the navigation bar: its button checked, as a click on an enabled one does.
        public void Pick(string component)
        {
            var button = Window.GetVisualDescendants().OfType<RadioButton>().Single(b => Equals(b.Content, component));
            Assert.True(button.IsEffectivelyEnabled && button.IsEffectivelyVisible);
            button.IsChecked = true;
            Dispatcher.UIThread.RunJobs();
        }

        // The team picked in the team filter, opened from the filters bar, and applied.
        public void ApplyTeam(string team)
        {
            var bar = Window.GetVisualDescendants().OfType<global::TelvaRia.App.Views.Filters.DataFiltersSelectionView>().Single();
            var filters = bar.GetVisualDescendants().OfType<ListBox>().Single();
            filters.SelectedItem = filters.Items.Single(f => ((global::TelvaRia.Core.ViewModels.Filters.IFilterViewModel<global::TelvaRia.Model.DataFilters.IDataFilter>)f!).Name == "Team");
            var view = Until(() => Window.GetVisualDescendants().OfType<global::TelvaRia.App.Views.Filters.TeamFilterView>().SingleOrDefault());
            var picked = Until(() => view.GetVisualDescendants().OfType<ComboBox>()
                .SelectMany(c => c.Items.OfType<global::TelvaRia.Model.Games.Team>().Where(t => t.FullName == team).Select(t => (c, t))).FirstOrDefault() is ({ } c, { } t) ? Tuple.Create(c, t) : null);
            picked.Item1.SelectedItem = picked.Item2;
            Press(view.GetVisualDescendants().OfType<Button>().Single(b => Equals(b.Content, "Apply")));
        }

        // Runs the program's jobs (its calls answer at once, on the thread pool) and its clock until the value comes.
        public static T Until<T>(Func<T?> value) where T : class
        {
            for (var i = 0; i < 1000; i++)
            {
                // The render clock (page transitions) moves on only when told to.
                Avalonia.Headless.AvaloniaHeadlessPlatform.ForceRenderTimerTick();
                Dispatcher.UIThread.RunJobs();
                if (value() is { } found)
                {
                    return found;
                }
                // The dispatcher's own loop for a moment: its timers (throttled loads) fire there.
                using var moment = new CancellationTokenSource(10);
                Dispatcher.UIThread.MainLoop(moment.Token);
            }
            throw new TimeoutException();
        }

        public void Dispose()
        {
            Pelberia.Helpers.OpenInBrowserOverride = null;
            Window.Close();
            _styles.Dispose();
            RxApp.DefaultExceptionHandler = _handler;
            RxApp.MainThreadScheduler = _scheduler;
            MessageBus.Current = _bus;
            Locator.SetLocator(_locator);
            ContainerField.SetValue(AppContainer.Current, _container);
        }
    }

    // With saved credentials the login page signs in as it opens, keeping them, and shows the
    // sign-in under way (Cancel in place of Sign in) until the identity server answers.
    [AvaloniaFact]
    public void Saved_credentials_sign_in_as_the_login_page_opens()
    {
        var answer = new TaskCompletionSource<global::TelvaRia.Model.User>();
        var signIns = new List<bool>();
        var auth = Make<global::TelvaRia.Model.Services.IAuthenticationService>((method, args) =>
        {
            if (method.Name != "Login")
            {
                return null;
            }
            signIns.Add((bool)args![0]!);
            return answer.Task;
        });

        using var login = new LoginViewModel(auth, null!);
        Dispatcher.UIThread.RunJobs();

        Assert.Equal(new[] { true }, signIns);
        Assert.True(login.IsLoggingIn);
        answer.SetResult(null!);
        Program.Until(() => login.IsLoggingIn ? null : login);
    }

    // Signing in on the login page opens the landing page with its support link.
    [AvaloniaFact]
    public void Signing_in_opens_the_landing_page()
    {
        using var program = new Program(ScopesConstants.PlayCallLineupAnalysisAccess, ScopesConstants.MultiGameShotChartAccess);

        var landing = Assert.IsType<LandingView>(program.Page);
        Assert.Empty(program.Window.GetVisualDescendants().OfType<LoginView>());
        Assert.Contains(landing.GetVisualDescendants().OfType<Button>(), b => Equals(b.Content, landing.ViewModel!.SupportUrl) && b.Command == landing.ViewModel.OpenSupportUrlCommand);
        Assert.Empty(program.Errors);
    }

    // Signing in goes through the system browser: it opens the identity server's page, which sends
    // it back to the program's listener with the code; the program takes the tokens and opens the
    // landing page.
    [AvaloniaFact]
    public void Signing_in_through_the_identity_servers_page_in_the_browser_opens_the_landing_page()
    {
        using var identity = new LocalIdentityServer("/auth");
        using var program = new Program(Array.Empty<object>(), null, identity, ScopesConstants.MultiGameShotChartAccess);

        Assert.IsType<LandingView>(program.Page);
        // The program takes the code to its own token address.
        Assert.Equal(new[] { "/authorize", "/connect/token" }, identity.Paths.Where(p => p is "/authorize" or "/connect/token"));
        Assert.Empty(program.Errors);
    }

    // Signed out, a sign-in whose browser does not come back is cancelled on its "Logging in..."
    // page: the login page shows again, and a later Sign in, the browser following, signs in.
    [AvaloniaFact]
    public void Cancelling_a_sign_in_the_browser_has_not_answered_returns_to_the_login_page()
    {
        using var identity = new LocalIdentityServer("/auth");
        using var program = new Program(Array.Empty<object>(), null, identity, ScopesConstants.LegacyPclaAccess, ScopesConstants.PlayCallLineupAnalysisAccess);
        Press(program.Window.GetVisualDescendants().OfType<Button>().Single(b => Equals(b.Content, "Log out")));
        Button Shown(string content) => Program.Until(() => program.Window.GetVisualDescendants().OfType<LoginView>()
            .SelectMany(v => v.GetVisualDescendants().OfType<Button>()).SingleOrDefault(b => Equals(b.Content, content) && b.IsEffectivelyVisible));
        var browser = Pelberia.Helpers.OpenInBrowserOverride;
        Pelberia.Helpers.OpenInBrowserOverride = _ => { };

        Press(Shown("Sign in"));
        Press(Shown("Cancel"));
        var signIn = Shown("Sign in");

        Pelberia.Helpers.OpenInBrowserOverride = browser;
        Press(signIn);
        Assert.IsType<AdvancedTaggingMainView>(Program.Until(() => program.Page as AdvancedTaggingMainView));
        Assert.Empty(program.Errors);
    }

    // A user with legacy access signs in to advanced tagging; the navigation bar then opens
    // multigame and advanced tagging again, each page shown by its view.
    [AvaloniaFact]
    public void The_navigation_bar_opens_the_components_the_users_scopes_allow()
    {
        using var program = new Program(ScopesConstants.LegacyPclaAccess, ScopesConstants.PlayCallLineupAnalysisAccess, ScopesConstants.MultiGameShotChartAccess);
        Assert.IsType<AdvancedTaggingMainView>(program.Page);

        program.Pick("Multigame");
        Assert.IsType<MultigameView>(program.Page);

        program.Pick("Advanced Tagging");
        Assert.IsType<AdvancedTaggingMainView>(program.Page);
        Assert.Empty(program.Errors);
    }

    // One league and season; the coach's team with two players and two games; the server's report
    // of the tag's possessions.
    static readonly object[] League =
    {
        new global::LanvaLix.Basketball.BasketballLeague { Id = "l1", Iid = 1, Name = "Pro League", Abbreviation = "PL" },
        new global::LanvaLix.Sport.Season { Id = "s1", Iid = 5, Name = "2025-2026", League = new MonikerRef { Id = "l1", Iid = 1, Name = "Pro League", Abbr = "PL" } },
        new global::LanvaLix.Basketball.BasketballTeam { Id = "t1", Iid = 2, Name = "Hawks", FullName = "City Hawks", Abbreviation = "CH", League = new MonikerRef { Id = "l1", Iid = 1, Name = "Pro League", Abbr = "PL" } },
        new global::LanvaLix.Basketball.BasketballPlayer { Id = "p1", Iid = 11, FirstName = "Al", LastName = "Reed", Name = "Al Reed", Number = 4 },
        new global::LanvaLix.Basketball.BasketballPlayer { Id = "p2", Iid = 12, FirstName = "Bo", LastName = "Fry", Name = "Bo Fry", Number = 9 },
        Game("g1", 21, new DateTime(2025, 11, 2)),
        Game("g2", 22, new DateTime(2025, 11, 9)),
        new global::LanvaLix.Basketball.PossessionReport
        {
            Id = new global::LanvaLix.Basketball.PossessionReportId { Leagueid = 1, Seasonid = 5, Teamid = 2 },
            League = new MonikerRef { Id = "l1", Iid = 1 }, Team = new MonikerRef { Id = "t1", Iid = 2 },
            Possessions = 12, PointMade = 14, ShotAttempt = 10, ShotMade = 6, Shot2Attempt = 10, Shot2Made = 6, Turnover = 2,
        },
    };

    static global::LanvaLix.Sport.Game Game(string id, uint iid, DateTime date) => new()
    {
        Id = id, Iid = iid, Date = date, Name = id,
        League = new MonikerRef { Id = "l1", Iid = 1 }, Season = new BasicMonikerRef { Id = "s1", Iid = 5 },
        HomeTeam = new global::LanvaLix.Sport.TeamRef { Id = "t1", Iid = 2, Name = "Hawks", FullName = "City Hawks" },
        AwayTeam = new global::LanvaLix.Sport.TeamRef { Id = "t3", Iid = 3, Name = "Owls", FullName = "Town Owls" },
    };

    // Signed in to advanced tagging with a tag in the report (the program's dunk tag, sent as the
    // tag query builder sends one), the user picks the team in the team filter and applies it; the
    // data server also answers as the given data does, and the check sees the grid before.
    static Program TeamApplied(Func<MethodInfo, object?[]?, object?>? data = null, Action<Program>? before = null)
    {
        var program = new Program(League, data, ScopesConstants.LegacyPclaAccess, ScopesConstants.PlayCallLineupAnalysisAccess);
        Assert.IsType<AdvancedTaggingMainView>(program.Page);
        new global::TelvaRia.Core.Services.Tags.TagsStubService(AppContainer.Current.GetInstance<global::TelvaRia.Core.Services.StateProvider.Tags.ITagsStateProvider>()).AddTags();
        Dispatcher.UIThread.RunJobs();
        before?.Invoke(program);
        program.ApplyTeam("City Hawks");
        return program;
    }

    // The report grid's row that shows the server's count of possessions, once it shows.
    static DataGridRow TagRow(Program program) => Program.Until(() => program.Window.GetVisualDescendants().OfType<DataGrid>().Single(g => g.Name == "DataGrid")
        .GetVisualDescendants().OfType<DataGridRow>().SingleOrDefault(r => r.IsVisible && Texts(r).Contains("12")));

    static string[] Texts(Control control) => control.GetVisualDescendants().OfType<TextBlock>().Where(t => t.IsEffectivelyVisible).Select(t => t.Text ?? "").ToArray();

    // A report row's possessions cell, the link to its leaderboards or video.
    static Button PossessionsLink(Control row) => row.GetVisualDescendants().OfType<Button>()
        .Single(b => b.CommandParameter is global::TelvaRia.Core.ViewModels.ReportGrid.TagReportLineLinkCommandParameter);

    // The team applied, the report set loads the tag's row from the server into the grid.
    [AvaloniaFact]
    public void A_team_applied_in_the_team_filter_fills_the_report_grid()
    {
        using var program = TeamApplied();

        Assert.Equal("Plays|Players|Dunk|All|12|14|1.17|2|60.0", string.Join("|", Texts(TagRow(program))));
        Assert.Empty(program.Errors);
    }

    // A report row's tag opens the row's options; Edit opens the tag query builder on the row's tag.
    [AvaloniaFact]
    public void A_report_rows_tag_opens_its_options_and_edit_opens_the_tag_query_builder()
    {
        using var program = TeamApplied();

        Press(TagRow(program).GetVisualDescendants().OfType<Button>().Single(b => Equals(b.Content, "Dunk")));
        var options = Program.Until(() => program.Window.GetVisualDescendants().OfType<global::TelvaRia.App.Views.ReportGrid.ReportRowEditView>().FirstOrDefault());
        Assert.Contains("Dunk", Texts(options));
        Press(options.GetVisualDescendants().OfType<Button>().Single(b => Equals(b.Content, "Edit")));

        var builder = Program.Until(() => program.Page as global::TelvaRia.App.Views.TagQueryBuilder.TagQueryBuilderView);
        Assert.Equal("Dunk", ((global::TelvaRia.Core.ViewModels.ReportGrid.Tags.TagQueryBuilderViewModel)builder.DataContext!).ExpressionBuilder.Name);
        Assert.Empty(program.Errors);
    }

    // The report's Per 100 Poss. option shows the row's points and turnovers per 100 possessions.
    [AvaloniaFact]
    public void The_per_100_possessions_option_shows_the_rows_points_and_turnovers_per_100_possessions()
    {
        using var program = TeamApplied();
        TagRow(program);

        program.Window.GetVisualDescendants().OfType<ComboBox>().Single(c => c.SelectedItem is global::TelvaRia.Core.ViewModels.ReportGrid.ReportsViewOption)
            .SelectedItem = global::TelvaRia.Core.ViewModels.ReportGrid.ReportsViewOption.PerPossessions100;
        Dispatcher.UIThread.RunJobs();

        Assert.Equal("Plays|Players|Dunk|All|12|116.7|1.17|16.7|60.0", string.Join("|", Texts(TagRow(program))));
        Assert.Empty(program.Errors);
    }

    // With the tagging settings linking to the leaderboards, a report cell's link opens the
    // leaderboards of the row's tag.
    [AvaloniaFact]
    public void A_report_cells_link_opens_the_leaderboards()
    {
        using var program = TeamApplied();
        var tagRow = TagRow(program);

        program.Window.GetVisualDescendants().OfType<CheckBox>().Single(c => Equals(c.Content, "Link to leaderboards")).IsChecked = true;
        Press(PossessionsLink(tagRow));

        var leaderboards = Program.Until(() => program.Page as global::TelvaRia.App.Views.Leaderboards.LeaderboardsView);
        // The leaderboards of the row's tag and statistic, over the server's league and season,
        // rank by the server's report (the tag row has all players: a players ranking).
        var teamRow = Program.Until(() => leaderboards.GetVisualDescendants().OfType<DataGridRow>().FirstOrDefault(r => r.IsVisible));
        Assert.Equal("1|City Hawks|All|0|12|14|1.17|60.0|2", string.Join("|", Texts(teamRow)));
        Assert.Contains("Dunk > All > Poss Rank for all players", Texts(leaderboards));
        Assert.Contains("Pro League", Texts(leaderboards));
        Assert.Contains("2025-2026", Texts(leaderboards));
        Assert.Empty(program.Errors);
    }

    // With the tagging settings linking to the video (as they start), the tag's row shows empty
    // before a team is applied and its link cannot be pressed; once the server's row shows, its
    // link asks the server for a playlist of the row's possessions and opens the video editor's
    // link to that playlist with the options given.
    [AvaloniaFact]
    public void A_report_cells_link_opens_the_video_editor()
    {
        global::LanvaLix.Basketball.GeneratePlaylist? asked = null;
        using var program = TeamApplied((method, args) =>
            {
                if (method.Name != "GeneratePlaylist")
                {
                    return null;
                }
                asked = (global::LanvaLix.Basketball.GeneratePlaylist)args![0]!;
                return Task.FromResult(new Response<global::LanvaLix.DocumentRef>(new global::LanvaLix.DocumentRef { Id = "pl7" }));
            },
            program => Assert.False(PossessionsLink(Program.Until(() => program.Window.GetVisualDescendants().OfType<DataGrid>().Single(g => g.Name == "DataGrid")
                .GetVisualDescendants().OfType<DataGridRow>().FirstOrDefault(r => r.IsVisible))).IsEffectivelyEnabled));

        Press(PossessionsLink(TagRow(program)));
        var options = Program.Until(() => program.Window.GetVisualDescendants().OfType<global::TelvaRia.App.Views.Video.EditorParamsView>().FirstOrDefault());
        options.GetVisualDescendants().OfType<TextBox>().First().Text = "Dunks";
        Press(options.GetVisualDescendants().OfType<Button>().Single(b => Equals(b.Content, "OK")));

        var started = Program.Until(() => program.Started.FirstOrDefault());
        Assert.Equal("daltato-editor:OpenEdit?playlistId=pl7&maxclips=100&title=Dunks&bFullGame=0&profile=profile2", started.ArgumentList.Single());
        Assert.Equal(global::LanvaLix.Basketball.FiltrationStatistic.Possessions, asked!.Statistic);
        Assert.Equal((1u, 5u, 2u), (asked.ReportId.Leagueid, asked.ReportId.Seasonid, asked.ReportId.Teamid));
        Assert.Empty(program.Errors);
    }
}
