/*
 * Builds the save and load screens in a headless window from real view models that share one
 * MessageBus, with every other dependency a Fake proxy. Fake answers through its own function
 * first and otherwise with a default shaped from the return type, so a fake has to answer only the
 * members a test depends on. Show hosts a view in a themed window, and Press clicks at a control's
 * centre; SavedStatesRestoreTests imports both through using static. OpenLoad builds the load
 * modal over a data provider that lists what the test gives it, and Listed waits for the list to
 * settle before reading the names.
 */
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Reflection;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Headless;
using Avalonia.Headless.XUnit;
using Avalonia.Input;
using Avalonia.ReactiveUI;
using Avalonia.Themes.Fluent;
using Avalonia.Threading;
using Avalonia.VisualTree;
using Pelberia.Common;
using ReactiveUI;
using Splat;
using TelvaRia.App.Views.AppState;
using TelvaRia.App.Views.ToolsAndFilters;
using TelvaRia.Core.Services;
using TelvaRia.Core.Services.AppState;
using TelvaRia.Core.Services.Messaging;
using TelvaRia.Core.Services.Modals;
using TelvaRia.Core.Services.StateProvider.Filters;
using TelvaRia.Core.Services.StateProvider.Tags;
using TelvaRia.Core.Services.Video;
using TelvaRia.Core.StateProviders;
using TelvaRia.Core.ViewModels;
using TelvaRia.Core.ViewModels.AppState;
using TelvaRia.Core.ViewModels.Filters;
using TelvaRia.Core.ViewModels.Modals;
using TelvaRia.Core.ViewModels.ReportGrid;
using TelvaRia.Core.ViewModels.ToolsAndFilters;
using TelvaRia.Data.Services.Facets;
using TelvaRia.Data.Services.HeatMap;
using TelvaRia.Model;
using TelvaRia.Model.DataFilters.Persistance;
using TelvaRia.Model.Services;
using EntityId = Pelberia.Baseball.Model.EntityId;

namespace Pelberia.Tests.TelvaRia;

// The tools menu's save and the load modal's filter over the saved states.
public class SavedStatesTests
{
    // Answers each call through the function it is given, else with a fake of the same kind: a
    // bool answers true, a task is done, a stream never emits, a collection is empty and any other
    // interface answers as another fake.
    public class Fake : DispatchProxy
    {
        /// <summary>
        /// A null from Answer means "use the default", so a member cannot be made to return null
        /// through this function.
        /// </summary>
        public Func<MethodInfo, object?[]?, object?>? Answer;

        protected override object? Invoke(MethodInfo? method, object?[]? args) =>
            Answer?.Invoke(method!, args) ?? Default(method!.ReturnType);

        /// <summary>
        /// Checks run in this order. bool gives true, and Task gives a completed task.
        /// Task&lt;T&gt; gives FromResult of Default(T), so Task&lt;bool&gt; holds true and a task
        /// of an interface holds a new fake. IObservable&lt;T&gt; gives Never. Any other collection
        /// interface gives an empty array of its first generic argument, or of object. Any other
        /// interface gives a fake with no answer. A value type other than void gives its default,
        /// since Activator cannot create void. Everything else, classes and strings included, gives
        /// null.
        /// </summary>
        static object? Default(Type type) =>
            type == typeof(bool) ? true
            : type == typeof(Task) ? Task.CompletedTask
            : type.IsGenericType && type.GetGenericTypeDefinition() == typeof(Task<>)
                ? typeof(Task).GetMethod(nameof(Task.FromResult))!.MakeGenericMethod(type.GetGenericArguments()).Invoke(null, new[] { Default(type.GetGenericArguments()[0]) })
            : type.IsGenericType && type.GetGenericTypeDefinition() == typeof(IObservable<>)
                ? typeof(Observable).GetMethod(nameof(Observable.Never), Type.EmptyTypes)!.MakeGenericMethod(type.GetGenericArguments()).Invoke(null, null)
            : type.IsInterface && typeof(System.Collections.IEnumerable).IsAssignableFrom(type)
                ? Array.CreateInstance(type.IsGenericType ? type.GetGenericArguments()[0] : typeof(object), 0)
            : type.IsInterface ? Make(type, null)
            : type.IsValueType && type != typeof(void) ? Activator.CreateInstance(type) : null;
    }

    /// <summary>
    /// The non-generic DispatchProxy.Create, so Default can make fakes of types known only at run
    /// time; type must be an interface.
    /// </summary>
    internal static object Make(Type type, Func<MethodInfo, object?[]?, object?>? answer)
    {
        var fake = DispatchProxy.Create(type, typeof(Fake));
        ((Fake)fake).Answer = answer;
        return fake;
    }

    internal static T Make<T>(Func<MethodInfo, object?[]?, object?>? answer = null) where T : class => (T)Make(typeof(T), answer);

    /// <summary>
    /// The user that the sign-in stream and the current-user fakes return.
    /// </summary>
    static readonly User Coach = new(new EntityId("u", 1), "coach", new EntityId("t", 2));

    /// <summary>
    /// Hosts the view as the content of a 900 by 700 window with the Fluent theme. It pumps the
    /// dispatcher before returning, so the view is templated and laid out.
    /// </summary>
    static T Show<T>(T view) where T : Control
    {
        var window = new Window { Width = 900, Height = 700 };
        window.Styles.Add(new FluentTheme());
        window.Content = view;
        window.Show();
        Dispatcher.UIThread.RunJobs();
        return view;
    }

    // A mouse click in the middle of the control.
    internal static void Press(Control control)
    {
        // The control's centre is taken from its Bounds and turned into window coordinates. This
        // needs the control laid out in a shown window, and a headless left button is then pressed
        // and released there.
        var window = (Window)TopLevel.GetTopLevel(control)!;
        var centre = control.TranslatePoint(new Point(control.Bounds.Width / 2, control.Bounds.Height / 2), window)!.Value;
        window.MouseDown(centre, MouseButton.Left);
        window.MouseUp(centre, MouseButton.Left);
        Dispatcher.UIThread.RunJobs();
    }

    // Signed in and at the tagging screen, "Save" in the tools menu opens the save modal with the
    // current filters and tags.
    [AvaloniaFact]
    public void Save_picked_in_the_tools_menu_opens_the_save_modal()
    {
        // One bus is shared by all the state providers, so a message sent through one provider
        // reaches the view models that listen through another.
        var bus = new MessageBus();
        var appState = new ApplicationStateProvider(bus);
        var reports = new MessageBusTagReportsStateProvider(bus);
        var tags = new MessageBusTagsStateProvider(bus);
        var applied = new MessageBusAppliedFiltersStateProvider(bus);
        var routing = new MessageBusFiltersRoutingStateProvider(bus);
        // A Subject lets the test sign in only after the view models have subscribed to LoggedIn.
        var loggedIn = new Subject<User>();
        var auth = Make<IAuthenticationService>((m, _) => m.Name switch
        {
            "get_LoggedIn" => loggedIn,
            "get_CurrentUserChanged" => Observable.Return(Coach),
            "get_CanLoginWithSavedCredentials" => false,
            _ => null,
        });
        // Only the legacy access check is answered, with false; any other bool member of the scope
        // service gets the default true.
        var scope = Make<IScopeService>((m, _) => m.Name == nameof(IScopeService.HasLegacyPCLAAccess) ? false : null);
        var saved = new List<ApplicationState>();
        // Gets the state passed to OpenSaveState. Every other modal call falls to the defaults.
        var modals = Make<IAppModalsService>((m, a) =>
        {
            if (m.Name != nameof(IAppModalsService.OpenSaveState)) return null;
            saved.Add((ApplicationState)a![0]!);
            return Task.CompletedTask;
        });
        var persistence = Make<IAppStatePersistanceService>();
        var progress = new GlobalProgressStateHolder(new GlobalProgressStateProvider(bus));

        var selection = new DataFiltersSelectionViewModel(Make<IFilteringItemsFactory>(), routing, applied, reports,
            new DataFiltersFactory(null!), persistence, appState, Make<IFiltersAvailabilityService>());
        // The factory lambda below refers to tools before it is built; it reads the variable only
        // when called, which is after tools is assigned.
        ToolsAndFiltersViewModel tools = null!;
        var filtersFactory = Make<IFiltersViewModelFactory>((m, _) => m.Name switch
        {
            nameof(IFiltersViewModelFactory.GetToolsAndFiltersViewModel) => tools,
            nameof(IFiltersViewModelFactory.GetDataFiltersSelectionViewModel) => selection,
            _ => null,
        });
        tools = new ToolsAndFiltersViewModel(appState, filtersFactory, reports, routing, tags, applied, progress, modals, scope, auth);
        var tagging = new TaggingViewModel(Make<IReportsSetViewModelFactory>(), reports, tags, persistence, auth,
            Make<ITaggingViewModelFactory>((m, _) => m.Name == nameof(ITaggingViewModelFactory.GetSettingsViewModel) ? new TaggingSettingsViewModel() : null), Make<IAppNavigationStateProvider>(), Make<IVideoEditorNavigator>());
        var advancedTagging = Make<IAdvancedTaggingMainViewModel>((m, _) => m.Name == "get_TagReports" ? tagging : null);
        // Generic factory methods name the screen by their type argument, and the others take it
        // as a Type first argument.
        var screens = Make<IRoutableViewModelsFactory>((m, a) =>
            (m.IsGenericMethod ? m.GetGenericArguments()[0] : (Type)a![0]!) switch
            {
                var t when t == typeof(IAdvancedTaggingMainViewModel) => advancedTagging,
                var t when t == typeof(MultigameViewModel) => new MultigameViewModel(applied, appState, reports, Make<IFilterFacetsServiceFactory>(),
                    Make<IComponentAwareMessageBrokerFactory>(), Make<IMultiGameShotsLoader>(), filtersFactory,
                    new GlobalProgressStateProvider(bus), Make<IMultigameViewModelsFactory>(), Make<ILinksNavigator>()),
                var t when t == typeof(LoginViewModel) => new LoginViewModel(auth, Make<IMessageBoxService>()),
                var t when t == typeof(LandingViewModel) => new LandingViewModel(Make<IConfigurationProvider>(), Make<ILinksNavigator>()),
                _ => null,
            });
        var main = new MainViewModel(screens, filtersFactory, appState, auth, new AppNavigationStateProvider(bus), new GlobalProgressStateProvider(bus), progress,
            reports, Make<IVideoEditorLauncher>(), Make<ITaggingViewModelFactory>((m, _) =>
                m.Name == nameof(ITaggingViewModelFactory.GetModalsLayerViewModel) ? new ModalsLayerViewModel(Make<IAppModalsServiceInternal>()) : null), modals,
            Make<IAutoUpdateService>(), Make<IContextLaunchServiceFactory>(), scope);

        // The filters' router host in the view is activated as the program's UseReactiveUI sets up.
        Locator.CurrentMutable.RegisterConstant<IActivationForViewFetcher>(new AvaloniaActivationForViewFetcher());
        // Signs in after every view model exists, so each of them sees the user.
        loggedIn.OnNext(Coach);
        // Switches to the advanced tagging screen, the state in which the tools menu offers Save.
        appState.CurrentView.Send("AdvancedTaggingMain");
        var view = Show(new ToolsAndFiltersView { DataContext = main.ToolsAndFiltersViewModel });
        var items = view.GetVisualDescendants().OfType<MenuItem>().ToArray();
        // "-" headers are entries that the next assert requires to render as a single Separator
        // each.
        Assert.Equal(new[] { "_Refresh", "_Save to PDF", "-", "_Save", "_Load", "-", "R_eset" }, items.Select(i => i.Header));

        Assert.All(items.Where(i => Equals(i.Header, "-")), i => Assert.Single(i.GetVisualDescendants().OfType<Separator>()));
        // Clicks the Save item in the menu.
        Press(items.Single(i => Equals(i.Header, "_Save")));

        // The modal was opened once, with a state that carries the filters.
        Assert.NotNull(Assert.Single(saved).FiltersState);
    }

    // The load modal's filter row offers All, New and Legacy, New picked when it opens; picking an
    // option narrows the saved states listed to those of that kind.
    [AvaloniaFact]
    public async Task An_option_picked_in_the_load_filter_row_narrows_the_saved_states_listed()
    {
        // The lists are keyed by the legacy flag the data provider is called with.
        var states = new Dictionary<bool, List<ApplicationStateInfo>>
        {
            [false] = new() { new ApplicationStateInfo { Id = "1", Name = "Zone press", CreatedBy = "coach", Updated = DateTime.UtcNow } },
            [true] = new() { new ApplicationStateInfo { Id = "2", Name = "Old sets", CreatedBy = "coach", IsLegacy = true, Updated = DateTime.UtcNow } },
        };
        var view = await OpenLoad(legacy => states[legacy]);

        // With New picked when the modal opens, only the non-legacy state is listed.
        Assert.Equal(new[] { "Zone press" }, await Listed(view));
        var options = view.GetVisualDescendants().OfType<AppStatesFilterView>().Single()
            .GetVisualDescendants().OfType<RadioButton>().ToDictionary(b => (string)b.Content!);
        Assert.Equal(new[] { "All", "New", "Legacy" }, options.Keys);
        Assert.True(options["New"].IsChecked);

        Press(options["All"]);
        // All lists both the legacy and the new state.
        Assert.Equal(2, (await Listed(view)).Length);

        Press(options["Legacy"]);
        Assert.Equal(new[] { "Old sets" }, await Listed(view));
        // Picking Legacy unchecks New, as options in one group.
        Assert.False(options["New"].IsChecked);
    }

    // Text typed in the load modal's search box narrows the saved states listed to those whose
    // name, label or author starts with it.
    [AvaloniaFact]
    public async Task Text_typed_in_the_load_search_box_narrows_the_saved_states_listed()
    {
        var states = new List<ApplicationStateInfo>
        {
            new() { Id = "1", Name = "Zone press", CreatedBy = "coach", Updated = DateTime.UtcNow },
            new() { Id = "2", Name = "Horns sets", CreatedBy = "coach", Updated = DateTime.UtcNow },
        };
        // The legacy list is empty, so only the two new states can match.
        var view = await OpenLoad(legacy => legacy ? new List<ApplicationStateInfo>() : states);

        // "hor" matches "Horns sets" although it is lower case, and "Zone press" is dropped.
        view.GetVisualDescendants().OfType<TextBox>().Single(t => t.Watermark == "Search").Text = "hor";

        Assert.Equal(new[] { "Horns sets" }, await Listed(view));
    }

    // The load modal over the saved states the server lists, new or legacy.
    static async Task<LoadStateView> OpenLoad(Func<bool, List<ApplicationStateInfo>> listed)
    {
        // The data provider answers only the list call, passing the legacy flag it is asked with
        // to listed.
        var data = Make<IAppStatesDataProvider>((m, a) => m.Name == nameof(IAppStatesDataProvider.GetSavedReportsStatesList) ? Task.FromResult(listed((bool)a![0]!)) : null);
        var auth = Make<IAuthenticationService>((m, _) => m.Name == "get_CurrentUser" ? Coach : null);
        // The factory hands itself to each AppStatesViewModel it builds, so the lambda reads the
        // variable after it has been assigned.
        IAppStateViewModelFactory factory = null!;
        factory = Make<IAppStateViewModelFactory>((m, a) => m.Name switch
        {
            nameof(IAppStateViewModelFactory.GetAppStatesViewModel) => new AppStatesViewModel(data, factory, new AppStateInfoFilteringService()),
            nameof(IAppStateViewModelFactory.GetAppStateInfoViewModel) => new AppStateInfoViewModel(auth, Make<IAppModalsService>()) { Model = (ApplicationStateInfo)a![0]! },
            _ => null,
        });
        var vm = new LoadStateViewModel(data, factory, Make<IMessageBoxService>());
        var view = Show(new LoadStateView { DataContext = vm });
        // The list is loaded after the view is shown and bound to the view model.
        await vm.OnNavigatedTo();
        return view;
    }

    // The names listed once the list has settled.
    static async Task<string[]> Listed(LoadStateView view)
    {
        // Fifty rounds of a 20 ms delay with a dispatcher pump give about a second for the
        // filtered list to be rebuilt.
        for (var i = 0; i < 50; i++)
        {
            await Task.Delay(20);
            Dispatcher.UIThread.RunJobs();
        }
        // Reads the names from the list items' data contexts in visual order.
        return view.GetVisualDescendants().OfType<ListBoxItem>().Select(i => ((IAppStateInfoViewModel)i.DataContext!).Name).ToArray();
    }
}
