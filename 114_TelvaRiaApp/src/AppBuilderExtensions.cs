/*
 * Fills the shared AppContainer.Current through three AppBuilder extensions that change only the
 * container and return the builder unchanged, so they can be chained into the app builder setup.
 * Later registrations lean on earlier ones: the data client reads its address from the
 * configuration provider, and the app's authentication wraps the browser sign-in service, and both
 * of those are registered with the platform services. InitBasketballApp comes last. It wraps the
 * filled container in a Splat resolver built over the locator that was already in place, registers
 * that resolver in the container and installs it as the locator.
 */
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
using Pelberia.Client;
using Pelberia.Client.Web;
using Pelberia.Security.IdentityServer;
using TelvaRia.Core.IdentityServer;
using TelvaRia.Core.Services.Leaderboards;
using TelvaRia.Core.Services.Messaging;
using TelvaRia.Core.Services.Reporting;
using TelvaRia.Core.ViewModels.Tags;
using TelvaRia.Core.ViewModels.AppState;
using TelvaRia.Core.ViewModels.HeatMap;
using TelvaRia.Core.Services.Tags;
using TelvaRia.Core.ViewModels.Tags.DefenseHalfCourt;
using TelvaRia.Core.ViewModels.Tags.ExpressionBuilder;
using TelvaRia.Core.ViewModels.Tags.PlayTypes;
using TelvaRia.Core.Services.Reporting.Games;
using TelvaRia.Model.DataFilters.Expressions;
using TelvaRia.App.Services.DataGrid;
using TelvaRia.App.Utilities;
using TelvaRia.Data.Legacy.Services;
using TelvaRia.Data.Services.Facets;
using TelvaRia.Data.Services.HeatMap;
using TelvaRia.Data.Services.Performance;
using TelvaRia.Model.Services.DataGrid;
using IAuthenticationService = TelvaRia.Model.Services.IAuthenticationService;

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
        // Each Register call returns the container, so all the registrations form one chained
        // expression. AppSettingsProvider.Current is passed in as an existing object rather than
        // as a type to build. IAppFileDialogServiceInternal gets no class of its own:
        // RegisterUsing ties it to the IAppFileDialogService registration just above it.
        AppContainer.Current
            .RegisterSingleton<IAppFileDialogService, AppFileDialogService>()
            .RegisterUsing<IAppFileDialogServiceInternal, IAppFileDialogService>()
            .RegisterSingleton<ILinksNavigator, LinksNavigator>()
            .RegisterSingleton<IProcessLauncher, ProcessLauncher>()
            .RegisterInstance<IAppSettingsProvider, AppSettingsProvider>(AppSettingsProvider.Current)
            // Taken at first use: the UI dispatcher exists only once the platform is set up, and one
            // made before that has no main loop.
            .RegisterSingleton<IDispatcher>(_ => Dispatcher.UIThread)
            .RegisterSingleton<IConfigurationProvider, ConfigurationProvider>()
            // Sign-in through the system browser; the macOS start replaces it with its login dialog.
            .RegisterSingleton<IIdentityServerConfiguration, IdentityServerConfiguration>()
            .RegisterSingleton<IIdentityServerNotifications, IdentityServerNotifications>()
            .RegisterSingleton<ITokenProvider, IsolatedStorageTokenProvider>()
            .RegisterSingleton<ISystemService, SystemService>()
            .RegisterSingleton<Pelberia.Common.Security.IAuthenticationService, ExternalBrowserIdentityServerService>()
            // The macOS start replaces this with Sparkle's updater where the framework is present.
            .RegisterSingleton<IAutoUpdateService, NoAutoUpdate>();

        // One running instance per user on Windows; the macOS start registers its own service.
        if (RuntimeInformation.IsOSPlatform(OSPlatform.Windows))
        {
            // RuntimeInformation.IsOSPlatform decides at run time, so one build registers the
            // Windows service on Windows and takes the other branch elsewhere. Both branches
            // register the same interface, so this method adds one IAppInstancesService
            // registration on every platform.
            AppContainer.Current.RegisterSingleton<IAppInstancesService, WinAppInstancesService>();
        }
        else
        {
            // Every platform other than Windows, Linux included, gets MacAppInstancesService from
            // this branch.
            AppContainer.Current.RegisterSingleton<IAppInstancesService, MacAppInstancesService>();
        }

        // The builder comes back unchanged so the next extension can chain on it.
        return builder;
    }

    /// <summary>The app's state providers, services, view models and their views.</summary>
    public static AppBuilder RegisterAppServices(this AppBuilder builder)
    {
        // RegisterCommonServices starts the chain. ReactiveUI's static MessageBus.Current is then
        // registered as an instance, so anything that resolves IMessageBus from the container gets
        // the same bus as code that uses MessageBus.Current directly.
        // MessageBusAppliedFiltersStateProvider and DataProvider are each registered once by class
        // and then exposed under several interfaces through RegisterUsing. ISynergyClient is built
        // by a factory that reads SynergyWebClientBaseAddress from IConfigurationProvider, and
        // that provider is registered in RegisterAppPlatformServices, so that method has to run on
        // the same container first.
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

            // The data server and the signed-in user.
            .RegisterSingleton<ISynergyClient>(c => new PelberiaWebClient(c.GetInstance<IConfigurationProvider>().SynergyWebClientBaseAddress))
            .RegisterSingleton<IDataProviderSerializer, DataProviderSerializer>()
            .RegisterSingleton<DataProvider>()
            .RegisterUsing<IDataProvider, DataProvider>()
            .RegisterUsing<ITeamsService, DataProvider>()
            .RegisterUsing<IRawAPIFactory, DataProvider>()
            .RegisterSingleton<IAuthenticationService>(c =>
            {
                // The bare IAuthenticationService being registered here is the
                // TelvaRia.Model.Services one, through the alias at the top. It wraps the fully
                // qualified Pelberia.Common.Security service, which RegisterAppPlatformServices
                // registers as the external-browser sign-in.
                var authentication = new AuthenticationService(c.GetInstance<Pelberia.Common.Security.IAuthenticationService>());
                // The data provider is handed over through a setter after construction rather than
                // as a constructor argument. IDataProvider resolves through the DataProvider class
                // registration above.
                authentication.SetDataProvider(c.GetInstance<IDataProvider>());
                // The factory returns the object it has just set up, so whoever resolves
                // IAuthenticationService gets it with the data provider already attached.
                return authentication;
            })
            .RegisterSingleton<IScopeService, ScopeService>()
            .RegisterSingleton<IUserSettings, UserSettings>()
            .RegisterSingleton<IHeatMapSettingsProvider, HeatMapSettingsProvider>()

            // Services.
            .RegisterSingleton<ITagsStateService, TagsStateService>()
            .RegisterSingleton<ILeaderboardsStateProvider, LeaderboardsStateProvider>()
            .RegisterSingleton<IPerformanceCounterFactory, PerformanceCounterFactory>()
            .RegisterSingleton<IReportsLinkNavigator, ReportsLinkNavigator>()
            .RegisterSingleton<IVideoEditorNavigator, VideoEditorNavigator>()
            .RegisterSingleton<IFilterFacetsServiceFactory, FilterFacetsServiceFactory>()
            .RegisterSingleton<IComponentAwareMessageBrokerFactory, ComponentAwareMessageBrokerFactory>()
            .RegisterSingleton<IMultiGameShotsLoader, MultiGameShotsLoader>()
            .RegisterSingleton<IDataCollectionViewBuilderFactory, DataCollectionViewBuilderFactory>()
            .RegisterSingleton<IReportExpressionsFactory, ReportExpressionsFactory>()
            .RegisterSingleton<IReportProviderFacade, ReportProviderFacade>()
            .RegisterSingleton<IExpressionBuilderFactory, ExpressionBuilderFactory>()
            .RegisterSingleton<IReportProvider, ReportProvider>()
            .RegisterSingleton<ILeaderboardsExpressionsFactory, LeaderboardsExpressionsFactory>()
            .RegisterSingleton<ILeaderboardReportProviderFactory, LeaderboardReportProviderFactory>()
            .RegisterSingleton<IReportExpressionsUpdater, ReportExpressionsUpdater>()
            .RegisterSingleton<IPossessionEventsProvider, PossessionEventsProvider>()
            .RegisterSingleton<IPossessionEventsCache, PossessionEventsCache>()
            .RegisterSingleton<IPostGenerationServiceFactory, PostGenerationServiceFactory>()
            .RegisterSingleton<IFiltersAvailabilityService, FiltersAvailabilityService>()
            .RegisterSingleton<IFilteringItemsFactory, FilteringItemsFactory>()
            .RegisterSingleton<IAppStatesDataProvider, AppStatesDataProvider>()
            .RegisterSingleton<IAppStateViewModelFactory, AppStateViewModelFactory>()
            .RegisterSingleton<IAppStateInfoFilteringService, AppStateInfoFilteringService>()
            .RegisterSingleton<IGameStatsServiceFacade, GameStatsServiceFacade>()
            .RegisterSingleton<IExpressionViewModelConverterFactory, ExpressionViewModelConverterFactory>()
            .RegisterSingleton<IReportExpressionConverter, ReportExpressionConverter>()
            .RegisterSingleton<ICustomerTagFilteringService, CustomerTagFilteringService>()
            .RegisterSingleton<ICustomerTagVisitorFactory, CustomerTagViewModelVisitorFactory>()
            .RegisterSingleton<IDefenseHalfCourtTagsViewModelFactory, DefenseHalfCourtTagsViewModelFactory>()
            .RegisterSingleton<IExpressionViewModelBuilderFactory, ExpressionViewModelBuilderFactory>()
            .RegisterSingleton<IPlayTypesTagsViewModelFactory, PlayTypesTagsViewModelFactory>()
            .RegisterSingleton<IGameStatsByPlayTypesService, GameStatsByPlayTypesService>()
            .RegisterSingleton<IGameStatsByShotDistancesService, GameStatsByShotDistancesService>()
            .RegisterSingleton<IGameStatsByShotTypesService, GameStatsByShotTypesService>()
            .RegisterSingleton<IGameStatsNoGroupingService, GameStatsNoGroupingService>()
            .RegisterSingleton<IBasketballGameStatsFactory, BasketballGameStatsFactory>()
            .RegisterSingleton<ILegacyApplicationStateConverter, LegacyApplicationStateConverter>()
            .RegisterSingleton<ILegacyDataProviderSerializer, LegacyDataProviderSerializer>()
            .RegisterSingleton<ILegacyFiltersStateConverter, LegacyFiltersStateConverter>()
            .RegisterSingleton<ILegacyTagsStateConverter, LegacyTagsStateConverter>()
            .RegisterService<IComponentAwareFilteringMessageBroker, ComponentAwareFilteringMessageBroker>()
            .RegisterSingleton<IAppStatePersistanceService, AppStatePersistanceService>()
            .RegisterSingleton<IAppStateResettingService, AppStateResettingService>()
            .RegisterSingleton<IVideoEditorLauncher, VideoEditorLauncher>()
            .RegisterSingleton<ITagsCache, TagsCache>()
            .RegisterSingleton<ITeamsCache, TeamsCache>()
            .RegisterSingleton<IContextLaunchServiceFactory, ContextLaunchServiceFactory>()
            .RegisterSingleton<IPossessionEventsProviderFactory, PossessionEventsProviderFactory>()
            .RegisterSingleton<IAppStateLabelsProvider, AppStateLabelsProvider>()
            .RegisterSingleton<IMultigameShotsCache, MultigameShotsCache>()
            .RegisterSingleton<TelvaRia.Data.Reporting.IPeriodInfoService, TelvaRia.Data.Reporting.PeriodInfoService>()
            .RegisterFilters()

            // View model factories.
            .RegisterSingleton<IRoutableViewModelsFactory, RoutableViewModelsFactory>()
            .RegisterSingleton<IFiltersViewModelFactory, FiltersViewModelFactory>()
            .RegisterSingleton<ITaggingViewModelFactory, TaggingViewModelFactory>()
            .RegisterSingleton<ITaggingGamesViewModelFactory, TaggingGamesViewModelFactory>()
            .RegisterSingleton<IDataFiltersFactory, DataFiltersFactory>()
            .RegisterSingleton<IReportsSetViewModelFactory, ReportsSetViewModelFactory>()
            .RegisterSingleton<ITagsViewModelFactory, TagsViewModelFactory>()
            .RegisterSingleton<IMultigameViewModelsFactory, MultigameViewModelsFactory>()
            .RegisterSingleton<ILeaderboardsRowsViewModelFactory, LeaderboardsRowsViewModelFactory>()
            .RegisterSingleton<ILeaderboardsCommandFactory, LeaderboardsCommandFactory>()
            .RegisterSingleton<IReportSetDataProviderFactory, ReportSetDataProviderFactory>()
            .RegisterSingleton<IReportDetailsProviderFactory, ReportDetailsProviderFactory>()
            .RegisterSingleton<IReportRowsSortingStrategyFactory, ReportRowsSortingStrategyFactory>()
            .RegisterSingleton<IReportLineViewModelFactoryProvider, ReportLineViewModelFactoryProvider>()

            // The shell's parts, one each for the window's lifetime.
            .RegisterSingleton<MainViewModel>()
            .RegisterSingleton<INavigationBarViewModel, NavigationBarViewModel>()
            .RegisterSingleton<IFooterViewModel, FooterViewModel>()
            .RegisterSingleton<ModalsLayerViewModel>()
            .RegisterSingleton<IToolsAndFiltersViewModel, ToolsAndFiltersViewModel>()
            .RegisterService<TaggingViewModel>()
            .RegisterService<DataFiltersSelectionViewModel>()
            .RegisterService<LeaderboardsFilterViewModel>()
            .RegisterService<IFiltrationSummaryViewModel, FiltrationSummaryViewModel>()
            .RegisterService<IMGViewModel, MGViewModel>()
            .RegisterService<IQVViewModel, QVViewModel>()
            .RegisterService<AppStatesViewModel>()
            .RegisterService<AppStateInfoViewModel>()
            .RegisterSingleton<AdvancedTaggingMainViewModel>()
            .RegisterUsing<IAdvancedTaggingMainViewModel, AdvancedTaggingMainViewModel>()

            // Routable screens and their views.
            .RegisterViewFor<LoginViewModel, LoginView>()
            .RegisterViewFor<LandingViewModel, LandingView>()
            .RegisterViewFor<AdvancedTaggingMainViewModel, AdvancedTaggingMainView>(registerviewModel: false)
            .RegisterViewFor<MultigameViewModel, MultigameView>()
            .RegisterViewFor<TagQueryBuilderViewModel, Views.TagQueryBuilder.TagQueryBuilderView>()
            .RegisterViewFor<LeaderboardsViewModel, Views.Leaderboards.LeaderboardsView>()

            // The modal dialogs the modals service opens.
            .RegisterViewFor<TelvaRia.Core.ViewModels.Video.EditorParamsViewModel, Views.Video.EditorParamsView>()
            .RegisterViewFor<TelvaRia.Core.ViewModels.ReportGrid.ReportRowEditViewModel, Views.ReportGrid.ReportRowEditView>()
            .RegisterViewFor<TagsByGamesViewModel, TagsByGamesView>()
            .RegisterViewFor<GamesGroupsViewModel, GamesGroupsView>()
            .RegisterViewFor<SingleGameTagsViewModel, SingleGameTagsView>()
            .RegisterViewFor<SaveStateViewModel, Views.AppState.SaveStateView>()
            .RegisterViewFor<ResetStateViewModel, Views.AppState.ResetStateView>()
            .RegisterViewFor<LoadStateViewModel, Views.AppState.LoadStateView>()
            .RegisterViewFor<EditStateLabelsViewModel, Views.AppState.EditStateLabelsView>()
            .RegisterViewFor<TelvaRia.Core.ViewModels.Filters.Games.GamesComparisonFilterViewModel, Views.Filters.GamesComparisonFilterView>()
            .RegisterViewFor<AppSettingsViewModel, AppSettingsView>()
            .RegisterPdfComponents();

        // As in the platform method, only the container has changed, and the builder goes back for
        // the next call, InitBasketballApp.
        return builder;
    }

    /// <summary>
    /// Makes the app's container the Splat locator: ReactiveUI's and Avalonia's own registrations
    /// move over to it, and the app resolves its view models and views from it.
    /// </summary>
    public static AppBuilder InitBasketballApp(this AppBuilder builder)
    {
        // Locator.CurrentMutable is read here, before SetLocator below replaces it. That way the
        // resolver receives the locator that already holds the earlier framework registrations,
        // together with the app container.
        var resolver = new LightInjectDependencyResolver(Locator.CurrentMutable, AppContainer.Current);

        // The one resolver object is registered under all four Splat resolver interfaces. A
        // service that asks the container for any of them, read-only or mutable, gets the same
        // object that becomes the locator.
        AppContainer.Current
            .RegisterInstance<IReadonlyDependencyResolver, LightInjectDependencyResolver>(resolver)
            .RegisterInstance<IMutableDependencyResolver, LightInjectDependencyResolver>(resolver)
            .RegisterInstance<IDependencyResolver, LightInjectDependencyResolver>(resolver)
            .RegisterInstance<IReadonlyDependencyResolverEx, LightInjectDependencyResolver>(resolver);

        // From here on, Splat's Locator.Current and Locator.CurrentMutable return this resolver,
        // so every later Splat lookup or registration goes through the app container.
        Locator.SetLocator(resolver);
        // The PDF services take their factory from the locator (RegisterPdfComponents), which is now
        // the container: the PDF platform registers its factory there too.
        Pelberia.Pdf.PdfPlatform.Register();

        // The builder is returned so the app builder chain can go on to its remaining setup.
        return builder;
    }
}
