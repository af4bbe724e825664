using System.Reflection;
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

// The program as its start builds it, with only the identity server and the data server answered
// here: one coach with no legacy access, and empty lists.
[Collection(nameof(TelvaRiaStart))]
public class SignInTests
{
    static readonly global::LanvaLix.Security.User Coach = new()
    {
        Id = "u1", Iid = 1, Username = "coach", Team = new global::LanvaLix.Sport.TeamRef { Id = "t1", Iid = 2 },
        Type = global::LanvaLix.Security.UserType.Sta,
        Scope = new List<string> { ScopesConstants.PlayCallLineupAnalysisAccess, ScopesConstants.MultiGameShotChartAccess },
    };

    // The identity server signs in with a token.
    static object? Identity(MethodInfo method, object?[]? args) => method.Name switch
    {
        "Login" => Task.FromResult(true),
        "get_CanTryAutoLogin" => false,
        "get_AccessToken" => "token",
        _ => null,
    };

    // The data server knows the coach; every list it holds is empty.
    static object? Server(MethodInfo method, object?[]? args)
    {
        var type = method.ReturnType;
        if (method.Name == "GetMeUser")
        {
            return Task.FromResult(new Response<global::LanvaLix.Security.User>(Coach));
        }
        if (type.IsInterface && !typeof(System.Collections.IEnumerable).IsAssignableFrom(type) && !type.IsGenericType)
        {
            return Make(type, Server);
        }
        if (!type.IsGenericType || type.GetGenericTypeDefinition() != typeof(Task<>))
        {
            return null;
        }
        var result = type.GetGenericArguments()[0];
        object? answer = result.IsGenericType && result.GetGenericTypeDefinition() == typeof(PagedResponse<>)
            ? Activator.CreateInstance(result, Activator.CreateInstance(typeof(List<>).MakeGenericType(result.GetGenericArguments())), 0)
            : result.IsGenericType && result.GetGenericTypeDefinition() == typeof(Response<>)
                ? Activator.CreateInstance(result, Empty(result.GetGenericArguments()[0]))
                : Empty(result);
        return typeof(Task).GetMethod(nameof(Task.FromResult))!.MakeGenericMethod(result).Invoke(null, new[] { answer });
    }

    static object? Empty(Type type) =>
        type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>) ? Activator.CreateInstance(type)
        : type.IsArray ? Array.CreateInstance(type.GetElementType()!, 0)
        : type.IsGenericType && typeof(System.Collections.IEnumerable).IsAssignableFrom(type) ? Array.CreateInstance(type.GetGenericArguments()[0], 0)
        : type.IsValueType ? Activator.CreateInstance(type) : null;

    // Signing in on the login page opens the landing page with its support link.
    [AvaloniaFact]
    public void Signing_in_opens_the_landing_page()
    {
        var errors = new List<Exception>();
        var locator = Locator.GetLocator();
        var handler = RxApp.DefaultExceptionHandler;
        var scheduler = RxApp.MainThreadScheduler;
        var bus = MessageBus.Current;
        var containerField = typeof(AppContainer).GetField("Container", BindingFlags.NonPublic | BindingFlags.Instance)!;
        var container = containerField.GetValue(AppContainer.Current);
        try
        {
            // A fresh container and message bus for the program's registrations.
            containerField.SetValue(AppContainer.Current, containerField.GetValue(new AppContainer()));
            MessageBus.Current = new MessageBus();
            // As the start's error handlers do, errors are taken (here, kept) instead of ending the pipelines.
            RxApp.DefaultExceptionHandler = System.Reactive.Observer.Create<Exception>(errors.Add);
            Avalonia.AppBuilder.Configure<App>().RegisterAppPlatformServices().RegisterAppServices().InitBasketballApp();
            AppContainer.Current
                .RegisterInstance<Pelberia.Common.Security.IAuthenticationService, Pelberia.Common.Security.IAuthenticationService>(
                    Make<Pelberia.Common.Security.IAuthenticationService>(Identity))
                .RegisterInstance<ISynergyClient, ISynergyClient>(Make<ISynergyClient>(Server));
            // What the start's UseReactiveUI sets once the platform is up.
            RxApp.MainThreadScheduler = AvaloniaScheduler.Instance;
            Locator.CurrentMutable.RegisterConstant(new AvaloniaActivationForViewFetcher(), typeof(IActivationForViewFetcher));
            Locator.CurrentMutable.RegisterConstant(new AutoDataTemplateBindingHook(), typeof(IPropertyBindingHook));

            // The build stamp the program's exe carries (the test host's has another form).
            typeof(AppVersion).GetProperty(nameof(AppVersion.VersionString))!.SetValue(AppVersion.Current, "1.0.0-build0-Development-Debug-local-20260101000000");
            typeof(AppVersion).GetMethod("ParseVersionString", BindingFlags.NonPublic | BindingFlags.Instance)!.Invoke(AppVersion.Current, null);

            var window = new MainWindow();
            window.Styles.AddRange(new Avalonia.Styling.IStyle[]
            {
                new FluentTheme(),
                new StyleInclude((Uri?)null) { Source = new Uri("avares://Avalonia.Controls.DataGrid/Themes/Fluent.xaml") },
                new StyleInclude((Uri?)null) { Source = new Uri("avares://Pelberia/116_TelvaRiaControls/src/DefaultStyles.xaml") },
            });
            window.Show();
            Dispatcher.UIThread.RunJobs();

            var login = window.GetVisualDescendants().OfType<LoginView>().Single();
            Press(login.GetVisualDescendants().OfType<Button>().Single(b => Equals(b.Content, "Sign in")));
            Dispatcher.UIThread.RunJobs();

            var landing = window.GetVisualDescendants().OfType<LandingView>().Single();
            Assert.Empty(window.GetVisualDescendants().OfType<LoginView>());
            Assert.Contains(landing.GetVisualDescendants().OfType<Button>(), b => Equals(b.Content, landing.ViewModel!.SupportUrl) && b.Command == landing.ViewModel.OpenSupportUrlCommand);
            Assert.Empty(errors);
        }
        finally
        {
            RxApp.DefaultExceptionHandler = handler;
            RxApp.MainThreadScheduler = scheduler;
            MessageBus.Current = bus;
            Locator.SetLocator(locator);
            containerField.SetValue(AppContainer.Current, container);
        }
    }
}
