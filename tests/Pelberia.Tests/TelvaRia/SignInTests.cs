using System.Reflection;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Headless.XUnit;
using Avalonia.Markup.Xaml.Styling;
using Avalonia.ReactiveUI;
using Avalonia.Themes.Fluent;
using Avalonia.Threading;
using Avalonia.VisualTree;
using LanvaLix;
using Pelberia.Client;
using ReactiveUI;
using Splat;
using TelvaRia.App;
using TelvaRia.App.Views;
using TelvaRia.Core.ViewModels;
using TelvaRia.Model.Constants;

using static Pelberia.Tests.TelvaRia.SavedStatesTests;

namespace Pelberia.Tests.TelvaRia;

// The program as its start builds it (its registrations, main window and renderer), with only the
// identity server and the data server answered here: one coach, and empty lists.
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

    // The data server knows the coach; it answers as the given data does, else every list it holds
    // is empty.
    static Func<MethodInfo, object?[]?, object?> Server(global::LanvaLix.Security.User coach, Func<MethodInfo, object?[]?, object?>? data) => (method, args) =>
    {
        if (data?.Invoke(method, args) is { } answer)
        {
            return answer;
        }
        var type = method.ReturnType;
        if (method.Name == "GetMeUser")
        {
            return Task.FromResult(new Response<global::LanvaLix.Security.User>(coach));
        }
        if (type.IsInterface && !typeof(System.Collections.IEnumerable).IsAssignableFrom(type) && !type.IsGenericType)
        {
            return Make(type, Server(coach, data));
        }
        if (!type.IsGenericType || type.GetGenericTypeDefinition() != typeof(Task<>))
        {
            return null;
        }
        var result = type.GetGenericArguments()[0];
        object? empty = result.IsGenericType && result.GetGenericTypeDefinition() == typeof(PagedResponse<>)
            ? Activator.CreateInstance(result, Activator.CreateInstance(typeof(List<>).MakeGenericType(result.GetGenericArguments())), 0)
            : result.IsGenericType && result.GetGenericTypeDefinition() == typeof(Response<>)
                ? Activator.CreateInstance(result, Empty(result.GetGenericArguments()[0]))
                : Empty(result);
        return typeof(Task).GetMethod(nameof(Task.FromResult))!.MakeGenericMethod(result).Invoke(null, new[] { empty });
    };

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

        public readonly List<Exception> Errors = new();
        public readonly MainWindow Window;

        public Program(params string[] scopes) : this(null, scopes)
        {
        }

        // The data server also answers as the given data does.
        public Program(Func<MethodInfo, object?[]?, object?>? data, params string[] scopes)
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
            AppContainer.Current
                .RegisterInstance<Pelberia.Common.Security.IAuthenticationService, Pelberia.Common.Security.IAuthenticationService>(
                    Make<Pelberia.Common.Security.IAuthenticationService>(Identity))
                .RegisterInstance<ISynergyClient, ISynergyClient>(Make<ISynergyClient>(Server(coach, data)));
            // What the start's UseReactiveUI sets once the platform is up, and the start's Skia renderer.
            RxApp.MainThreadScheduler = AvaloniaScheduler.Instance;
            Locator.CurrentMutable.RegisterConstant(new AvaloniaActivationForViewFetcher(), typeof(IActivationForViewFetcher));
            Locator.CurrentMutable.RegisterConstant(new AutoDataTemplateBindingHook(), typeof(IPropertyBindingHook));
            Avalonia.Skia.SkiaPlatform.Initialize();
            // The build stamp the program's exe carries (the test host's has another form).
            typeof(AppVersion).GetProperty(nameof(AppVersion.VersionString))!.SetValue(AppVersion.Current, "1.0.0-build0-Development-Debug-local-20260101000000");
            typeof(AppVersion).GetMethod("ParseVersionString", BindingFlags.NonPublic | BindingFlags.Instance)!.Invoke(AppVersion.Current, null);

            Window = new MainWindow();
            // The program's styles (those its App names).
            Window.Styles.AddRange(new Avalonia.Styling.IStyle[]
            {
                new FluentTheme(),
                new StyleInclude((Uri?)null) { Source = new Uri("avares://Avalonia.Controls.DataGrid/Themes/Fluent.xaml") },
                new StyleInclude((Uri?)null) { Source = new Uri("avares://Pelberia/116_TelvaRiaControls/src/DefaultStyles.xaml") },
            });
            Window.Show();
            Dispatcher.UIThread.RunJobs();

            var login = Window.GetVisualDescendants().OfType<LoginView>().Single();
            Press(login.GetVisualDescendants().OfType<Button>().Single(b => Equals(b.Content, "Sign in")));
            Dispatcher.UIThread.RunJobs();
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

        public void Dispose()
        {
            Window.Close();
            RxApp.DefaultExceptionHandler = _handler;
            RxApp.MainThreadScheduler = _scheduler;
            MessageBus.Current = _bus;
            Locator.SetLocator(_locator);
            ContainerField.SetValue(AppContainer.Current, _container);
        }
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
}
