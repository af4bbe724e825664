using TelvaRia.Core.Services.AppState;
using System;
using System.Runtime.InteropServices;
using Avalonia;
using Avalonia.Threading;
using ReactiveUI;
using Splat;
using TelvaRia.App.Services;
using TelvaRia.App.Services.CrossInstance;
using TelvaRia.App.Services.Dialogs;
using TelvaRia.App.Views;
using TelvaRia.Core.Services;
using TelvaRia.Core.Services.StateProvider.Filters;
using TelvaRia.Core.Services.StateProvider.Tags;
using TelvaRia.Core.Services.Video;
using TelvaRia.Core.StateProviders;
using TelvaRia.Core.ViewModels;
using TelvaRia.Core.ViewModels.Filters;
using TelvaRia.Core.ViewModels.Footer;
using TelvaRia.Core.ViewModels.Leaderboards;
using TelvaRia.Core.ViewModels.Modals;
using TelvaRia.Core.ViewModels.Printing;
using TelvaRia.Core.ViewModels.ReportGrid;
using TelvaRia.Core.ViewModels.ReportGrid.Tags;
using TelvaRia.Core.ViewModels.ToolsAndFilters;
using TelvaRia.Data.Services;
using TelvaRia.Model.Services;
using Pelberia.Common.Services;

namespace TelvaRia.App;

/// <summary>
/// The registrations of the basketball program, called from its start in this order: the desktop
/// platform services, the app's services, view models and views, then the container becomes the
/// Splat locator the app resolves through.
/// </summary>
public static class AppBuilderExtensions
{
    /// <summary>Services that differ per desktop platform (dialogs, links, processes, updates, instances).</summary>
    public static AppBuilder RegisterAppPlatformServices(this AppBuilder builder)
    {
        AppContainer.Current
            .RegisterSingleton<IAppFileDialogService, AppFileDialogService>()
            .RegisterUsing<IAppFileDialogServiceInternal, IAppFileDialogService>()
            .RegisterSingleton<ILinksNavigator, LinksNavigator>()
            .RegisterSingleton<IProcessLauncher, ProcessLauncher>()
            .RegisterInstance<IAppSettingsProvider, AppSettingsProvider>(AppSettingsProvider.Current)
            .RegisterInstance<IDispatcher, Dispatcher>(Dispatcher.UIThread)
            // The macOS start replaces this with Sparkle's updater where the framework is present.
            .RegisterSingleton<IAutoUpdateService, NoAutoUpdate>();

        // One running instance per user on Windows; the macOS start registers its own service.
        if (RuntimeInformation.IsOSPlatform(OSPlatform.Windows))
        {
            AppContainer.Current.RegisterSingleton<IAppInstancesService, WinAppInstancesService>();
        }
        else
        {
            AppContainer.Current.RegisterSingleton<IAppInstancesService, MacAppInstancesService>();
        }

        return builder;
    }

    /// <summary>The app's state providers, services, view models and their views.</summary>
    public static AppBuilder RegisterAppServices(this AppBuilder builder)
    {
        AppContainer.Current
            .RegisterCommonServices()
            .RegisterInstance<IMessageBus, IMessageBus>(MessageBus.Current)

            // State shared between the screens, passed over the message bus.
            .RegisterSingleton<IApplicationStateProvider, ApplicationStateProvider>()
            .RegisterSingleton<IAppNavigationStateProvider, AppNavigationStateProvider>()
            .RegisterSingleton<ITagReportsStateProvider, MessageBusTagReportsStateProvider>()
            .RegisterSingleton<ITagsStateProvider, MessageBusTagsStateProvider>()
            .RegisterSingleton<IGlobalProgressStateProvider, GlobalProgressStateProvider>()
            .RegisterSingleton<IGlobalProgressStateHolder, GlobalProgressStateHolder>()
            .RegisterSingleton<MessageBusAppliedFiltersStateProvider>()
            .RegisterUsing<IAppliedFilterStateProvider, MessageBusAppliedFiltersStateProvider>()
            .RegisterUsing<IAppliedGenericFilterStateProvider, MessageBusAppliedFiltersStateProvider>()
            .RegisterSingleton<IFiltersRoutingStateProvider, MessageBusFiltersRoutingStateProvider>()

            // Services.
            .RegisterSingleton<IAppStatePersistanceService, AppStatePersistanceService>()
            .RegisterSingleton<IAppStateResettingService, AppStateResettingService>()
            .RegisterSingleton<IVideoEditorLauncher, VideoEditorLauncher>()
            .RegisterSingleton<ITagsCache, TagsCache>()
            .RegisterSingleton<ITeamsCache, TeamsCache>()
            .RegisterSingleton<IContextLaunchServiceFactory, ContextLaunchServiceFactory>()

            // View model factories.
            .RegisterSingleton<IRoutableViewModelsFactory, RoutableViewModelsFactory>()
            .RegisterSingleton<IFiltersViewModelFactory, FiltersViewModelFactory>()
            .RegisterSingleton<ITaggingViewModelFactory, TaggingViewModelFactory>()
            .RegisterSingleton<ITaggingGamesViewModelFactory, TaggingGamesViewModelFactory>()
            .RegisterSingleton<IDataFiltersFactory, DataFiltersFactory>()
            .RegisterSingleton<IReportsSetViewModelFactory, ReportsSetViewModelFactory>()

            // The shell's parts, one each for the window's lifetime.
            .RegisterSingleton<MainViewModel>()
            .RegisterSingleton<INavigationBarViewModel, NavigationBarViewModel>()
            .RegisterSingleton<IFooterViewModel, FooterViewModel>()
            .RegisterSingleton<ModalsLayerViewModel>()
            .RegisterSingleton<IToolsAndFiltersViewModel, ToolsAndFiltersViewModel>()
            .RegisterService<TaggingViewModel>()
            .RegisterSingleton<AdvancedTaggingMainViewModel>()
            .RegisterUsing<IAdvancedTaggingMainViewModel, AdvancedTaggingMainViewModel>()

            // Routable screens and their views.
            .RegisterViewFor<LoginViewModel, LoginView>()
            .RegisterViewFor<LandingViewModel, LandingView>()
            .RegisterViewFor<AdvancedTaggingMainViewModel, AdvancedTaggingMainView>(registerviewModel: false)
            .RegisterViewFor<MultigameViewModel, MultigameView>()
            .RegisterViewFor<TagQueryBuilderViewModel, Views.TagQueryBuilder.TagQueryBuilderView>()
            .RegisterViewFor<LeaderboardsViewModel, Views.Leaderboards.LeaderboardsView>();

        return builder;
    }

    /// <summary>
    /// Makes the app's container the Splat locator: ReactiveUI's and Avalonia's own registrations
    /// move over to it, and the app resolves its view models and views from it.
    /// </summary>
    public static AppBuilder InitBasketballApp(this AppBuilder builder)
    {
        var resolver = new LightInjectDependencyResolver(Locator.CurrentMutable, AppContainer.Current);

        AppContainer.Current
            .RegisterInstance<IReadonlyDependencyResolver, LightInjectDependencyResolver>(resolver)
            .RegisterInstance<IMutableDependencyResolver, LightInjectDependencyResolver>(resolver)
            .RegisterInstance<IDependencyResolver, LightInjectDependencyResolver>(resolver);

        Locator.SetLocator(resolver);

        return builder;
    }
}
