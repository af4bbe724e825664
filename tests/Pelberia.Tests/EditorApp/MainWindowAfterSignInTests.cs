using System.Reactive;
using System.Reflection;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.ApplicationLifetimes;
using Avalonia.Headless.XUnit;
using Avalonia.Threading;
using Avalonia.VisualTree;
using Duende.IdentityModel.OidcClient.Browser;
using LanvaLix;
using LanvaLix.Security;
using Pelberia.Client;
using Pelberia.Data;
using Pelberia.Data.Authentication;
using Pelberia.Data.Storage;
using Pelberia.Data.Web;
using Pelberia.Editor;
using Pelberia.Editor.App.AppCode;
using Pelberia.Editor.Infrastructure;
using Pelberia.Editor.Infrastructure.Composition;
using Pelberia.Editor.Infrastructure.Events;
using Pelberia.Editor.Avalonia.Views;
using Pelberia.Editor.Services.Interfaces;
using Pelberia.Editor.Services.LocalData;
using Pelberia.Editor.ViewModel;
using Pelberia.Editor.ViewModel.Dialogs;
using Pelberia.Editor.ViewModel.Interfaces;
using Sport = LanvaLix.Sport.Sport;
using League = LanvaLix.Sport.League;

using static Pelberia.Tests.VideoExpress.LoginViewModelTests;

namespace Pelberia.Tests.EditorApp;

public class MainWindowAfterSignInTests
{
    [AvaloniaFact]
    public void Signing_in_loads_the_main_window_panes()
    {
        var previous = DependencyResolver.Container;
        var userName = $"coach-{Guid.NewGuid():N}@example.com";
        var environment = $"test-{Guid.NewGuid():N}";
        var errors = new List<Exception>();
        var headlessApp = Application.Current!;
        var mainThread = ReactiveUI.RxApp.MainThreadScheduler;
        try
        {
            // As the program's start (UseReactiveUI) sets it.
            ReactiveUI.RxApp.MainThreadScheduler = Avalonia.ReactiveUI.AvaloniaScheduler.Instance;
            // The main window is the program's App's: its styles, resources and window.
            var app = new Pelberia.Editor.Avalonia.App();
            MakeCurrent(app);
            app.Initialize();
            using var desktop = new ClassicDesktopStyleApplicationLifetime { ShutdownMode = ShutdownMode.OnExplicitShutdown };
            app.ApplicationLifetime = desktop;
            var storage = new LocalAppDataStorageManager("PelberiaEditorTests", environment);
            var application = Fake<IApplication>(out _, (m, _) => m.Name switch
            {
                nameof(IApplication.GetExceptionHandler) => Observer.Create<Exception>(errors.Add),
                "get_Storage" => storage,
                _ => null
            });
            AppBootstrapper.Initialize(application, new DiskStorageLocator(new Uri(Assembly.GetExecutingAssembly().Location), storage));
            var container = DependencyResolver.Container;
            // The themes file the program ships beside it.
            var dir = new DirectoryInfo(AppContext.BaseDirectory);
            while (!File.Exists(Path.Combine(dir!.FullName, "apps", "Editor", "Themes.json")))
            {
                dir = dir.Parent;
            }
            container.RegisterSingleton<Pelberia.Themes.IThemeProvider>(() => new Pelberia.Themes.LocalFileProvider(Path.Combine(dir.FullName, "apps", "Editor", "Themes.json")));
            // The identity server's double: it opens its page in the dialog's browser and signs the user in
            // once the browser comes back to the redirect address.
            async Task<IAuthenticationResult> SignIn(IBrowser browser, IIdentityServerConfiguration configuration)
            {
                var back = await browser.InvokeAsync(new BrowserOptions("https://localhost/identity/connect/authorize", configuration.RedirectUri));
                return new AuthenticationResult(back.ResultType == BrowserResultType.Success) { Email = userName, Tokens = new LoginTokenSet { AccessToken = "token" } };
            }
            var identity = Fake<IAuthentication>(out _, (m, args) => m.Name == nameof(IAuthentication.Login) && args[0] is IBrowser browser
                ? SignIn(browser, (IIdentityServerConfiguration)args[1])
                : null);
            container.RegisterSingleton(() => identity);
            var server = new Server(userName);
            container.RegisterSingleton(() => Fake<IClientFactory>(out _, (m, _) => m.ReturnType == typeof(ISynergyClient) ? server.Client : null));

            // The root services but the updater (Velopack's, which the program's Main starts).
            container.StartCrossPlatformServices();
            var dialogs = container.GetService<IDialogService>();

            // The App opens the main window and the sign-in dialog over it.
            app.OnFrameworkInitializationCompleted();
            var login = Assert.IsType<IdentityServerLoginDialogViewModel>(dialogs.GetAllDialogs().Last());
            login.OnBrowserNavigated(new Uri(login.RedirectUri + "?code=signed-in"));

            // Signed in, the dialog closes and the new user's hotkeys notice opens over the main window.
            var notice = Assert.IsType<MessageBoxViewModel>(RunUntil(() => dialogs.GetAllDialogs().OfType<MessageBoxViewModel>().FirstOrDefault()));
            Assert.StartsWith("We've merged Single Key and Combo Key hotkey defaults", notice.Message);
            Assert.IsType<MainWindowViewModel>(Assert.Single(dialogs.GetAllDialogs(), d => d != notice));
            notice.GoBack();

            // The main window's left column shows the user's custom edits.
            var window = Assert.IsType<MainWindow>(desktop.MainWindow);
            Assert.True(window.IsVisible);
            var viewModel = Assert.IsType<MainWindowViewModel>(window.DataContext);
            Assert.Same(viewModel.CustomEditsPanel, viewModel.TopLeftBottomPanelGroup.SelectedPanel);
            Assert.NotNull(RunUntil(() => window.GetVisualDescendants().OfType<TextBlock>().FirstOrDefault(t => t.Text == "Practice reel")));
            Assert.Empty(errors);
            window.Close();
        }
        finally
        {
            EventManagerExtensions.AppInitialized = false;
            foreach (var folder in new[] { Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "PelberiaEditorTests", environment), Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "PelberiaEditor", userName) })
            {
                if (Directory.Exists(folder)) Directory.Delete(folder, true);
            }
            DependencyResolver.Container = previous;
            MakeCurrent(headlessApp);
            ReactiveUI.RxApp.MainThreadScheduler = mainThread;
        }
    }

    /// <summary>Runs the UI thread's work until the value shows (or 20 seconds pass).</summary>
    private static T? RunUntil<T>(Func<T?> value) where T : class
    {
        var until = DateTime.UtcNow.AddSeconds(20);
        T? found;
        while ((found = value()) is null && DateTime.UtcNow < until)
        {
            Dispatcher.UIThread.RunJobs();
            Thread.Sleep(10);
        }
        return found;
    }

    /// <summary>Makes the application the current one, with its styles, templates and resources (the test host's locator holds it).</summary>
    private static void MakeCurrent(Application application)
    {
        const BindingFlags any = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Static | BindingFlags.Instance;
        var locator = typeof(AvaloniaLocator).GetProperty("CurrentMutable", any)!.GetValue(null)!;
        foreach (var service in typeof(AvaloniaObject).Assembly.GetTypes().Where(t => t.Name is "IGlobalDataTemplates" or "IGlobalStyles").Prepend(typeof(Application)))
        {
            var binding = locator.GetType().GetMethod("Bind", any)!.MakeGenericMethod(service).Invoke(locator, null)!;
            binding.GetType().GetMethod("ToConstant", any)!.MakeGenericMethod(service).Invoke(binding, [application]);
        }
    }

    /// <summary>The web client's double: every command group answers with an empty success, but for the user's own records.</summary>
    private sealed class Server
    {
        private readonly Dictionary<Type, object> _records = new();

        public Server(string userName)
        {
            var sport = new Sport { Id = "basketball", Name = "Basketball" };
            var league = new League { Id = "league", Iid = 12, Name = "League", Sport = new DocumentRef { Id = sport.Id } };
            _records[typeof(User)] = new User
            {
                Id = "user", Iid = 7, Username = userName, First = "Pat", Last = "Coach",
                Scope = ["coaches_station", "allow_league_12"], Created = DateTime.UtcNow
            };
            _records[typeof(Sport)] = sport;
            _records[typeof(global::LanvaLix.Editor.CustomerEdit)] = new global::LanvaLix.Editor.CustomerEdit
            {
                Id = "edit1", Title = "Practice reel", EditType = global::LanvaLix.Editor.EditType.Custom, Created = DateTime.UtcNow, Updated = DateTime.UtcNow,
                Sport = new DocumentRef { Id = sport.Id }
            };
            _records[typeof(League)] = league;
            Client = (ISynergyClient)Group(typeof(ISynergyClient));
        }

        public ISynergyClient Client { get; }

        // A list the server has nothing in.
        private static object? Empty(Type type) =>
            type.IsArray ? Array.CreateInstance(type.GetElementType()!, 0)
            : type.IsGenericType && type.IsAssignableFrom(typeof(List<>).MakeGenericType(type.GenericTypeArguments[0])) ? Activator.CreateInstance(typeof(List<>).MakeGenericType(type.GenericTypeArguments[0]))
            : null;

        private object Group(Type type)
        {
            var proxy = DispatchProxy.Create(type, typeof(Recorder));
            ((Recorder)proxy).Answer = (m, _) =>
            {
                var result = m.ReturnType;
                if (result.IsInterface && !result.IsGenericType) return Group(result);
                if (!result.IsGenericType || result.GetGenericTypeDefinition() != typeof(Task<>)) return null;
                var response = result.GenericTypeArguments[0];
                if (!response.IsGenericType) return null;
                var item = response.GenericTypeArguments[0];
                object value;
                if (response.GetGenericTypeDefinition() == typeof(PagedResponse<>))
                {
                    var list = (System.Collections.IList)Activator.CreateInstance(typeof(List<>).MakeGenericType(item))!;
                    if (_records.TryGetValue(item, out var one)) list.Add(one);
                    value = Activator.CreateInstance(response, list, list.Count)!;
                }
                else if (response.GetGenericTypeDefinition() == typeof(Response<>))
                {
                    value = Activator.CreateInstance(response)!;
                    response.GetProperty("Result")!.SetValue(value, _records.GetValueOrDefault(item) ?? Empty(item));
                }
                else return null;
                return typeof(Task).GetMethod(nameof(Task.FromResult))!.MakeGenericMethod(response).Invoke(null, [value]);
            };
            return proxy;
        }
    }
}
