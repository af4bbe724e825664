using LightInject;
using ReactiveUI;
using Pelberia.Baseball.App;
using Pelberia.Baseball.App.Services;
using Pelberia.Baseball.App.Services.Telemetry;
using Pelberia.Baseball.Core.Services;
using Pelberia.Baseball.Core.Services.ReportNotificationService;
using Pelberia.Baseball.Core.Services.Scouting;
using Pelberia.Baseball.Core.Services.StateProvider.Localization;
using Pelberia.Baseball.Core.Services.Telemetry;
using Pelberia.Baseball.Core.Services.Updates;
using Pelberia.Baseball.Core.Services.VideoPrerolls;
using Pelberia.Baseball.Core.ViewModels;
using Pelberia.Baseball.Data.Offline;
using Pelberia.Baseball.Data.Provider;
using Pelberia.Baseball.Data.Service;
using Pelberia.Client;
using Pelberia.Client.Web;
using Pelberia.Data.Local;
using Pelberia.Data.Local.Sqlite;
using Pelberia.Data.Local.Storage;
using Pelberia.Data.OfflineSupport;
using Pelberia.Common;
using Pelberia.Common.Services;

namespace Pelberia.Baseball.Bootstrapper;

/// <summary>
/// The app's shared state providers and services that the main view model and the views resolve,
/// one instance each for the app's life.
/// </summary>
internal static class BaseballServices
{
    internal static void Register(ServiceContainer container)
    {
        container.RegisterInstance<IMessageBus>(MessageBus.Current);

        container.Register<IMainMenuStateProvider, MessageBusMainMenuStateProvider>(new PerContainerLifetime());
        container.Register<INavigationStateProvider, MessageBusNavigationStateProvider>(new PerContainerLifetime());
        container.Register<ISavedReportStateProvider, MessageBusSavedReportStateProvider>(new PerContainerLifetime());
        container.Register<IMultiGameStateProvider, MessageBusMultiGameStateProvider>(new PerContainerLifetime());
        container.Register<IMultiPracticeStateProvider, MessageBusMultiPracticeStateProvider>(new PerContainerLifetime());
        container.Register<IGameStateProvider, MessageBusGameStateProvider>(new PerContainerLifetime());
        container.Register<IPracticeGameStateProvider, MessageBusPracticeGameStateProvider>(new PerContainerLifetime());
        container.Register<ILocalizationStateProvider, MessageBusLocalizationStateProvider>(new PerContainerLifetime());
        container.Register<IMultiGameDataFilterStateProvider, MessageBusMultiGameDataFilterStateProvider>(new PerContainerLifetime());
        container.Register<IMultiPracticeDataFilterStateProvider, MessageBusMultiPracticeDataFilterStateProvider>(new PerContainerLifetime());
        // The filter views and the data panel's reports take the multi-game screen's filter and chart states; the
        // multi-practice screen's filter views are made by its own view model factory, over its own states (below).
        container.Register<IDataFilterStateProvider>(f => f.GetInstance<IMultiGameDataFilterStateProvider>());
        container.Register<IMultiEntityStateProvider>(f => f.GetInstance<IMultiGameStateProvider>());
        container.Register<IDataPanelStateProvider, MessageBusDataPanelStateProvider>(new PerContainerLifetime());

        // The web client over the configured server, and the data provider over it and the local
        // stores; the local database factory keeps each user's databases in their offline folder,
        // in LiteDB, which makes each baseball store's collection on first use (the configurator
        // creates only the shared collections, and SQLite has no table it was not given).
        container.RegisterSingleton<ISynergyClient>(f => new PelberiaWebClient(f.GetInstance<IOfflineConfiguration>().SynergyWebClientBaseAddress));
        container.RegisterSingleton<ILocalDatabaseFactory>(f =>
        {
            BaseballCollectionNamer.Init();
            var userContext = f.GetInstance<IUserContext>();
            var configuration = f.GetInstance<IOfflineConfiguration>();
            var collectionNamer = new CollectionNamer();
            return new LocalDatabaseFactory(new BaseballLocalUserContext(userContext),
                _ => userContext.Current is null ? null : Path.Combine(configuration.GetUserAppDir(userContext.Current.UserName), configuration.EnvironmentFolderName, userContext.Current.UserName, "Offline"),
                new Pelberia.Data.Local.LiteDb.LiteDbProxyFactory(), new PathHelper(), new HostVersionInfo(configuration.EnvironmentName),
                new LocalDatabaseConfigurator(collectionNamer), collectionNamer);
        });
        container.RegisterSingleton<IPermanentStoreFactory>(f => new BaseballPermanentStoreFactory(f.GetInstance<ILocalDatabaseFactory>()));
        container.RegisterSingleton<IChangesStoreFactory>(f => new ChangesStoreFactory(f.GetInstance<ILocalDatabaseFactory>(), new Pelberia.Data.Local.LiteDb.ObjectIdFactory(), new IdSelector()));
        container.RegisterSingleton<OfflineBaseballDataProvider>();
        container.Register<IBaseballDataProvider>(f => f.GetInstance<OfflineBaseballDataProvider>());

        container.Register<ICacheViewModelConfiguration, CacheViewModelConfiguration>(new PerContainerLifetime());
        container.Register<ILocalizationService, UsaLocalizationService>(new PerContainerLifetime());
        container.Register<Pelberia.Baseball.Video.Localization.IVideoLocalizationService>(f => f.GetInstance<ILocalizationService>());
        container.Register<IAppWindowService, AppWindowService>(new PerContainerLifetime());
        container.Register<ITimeZonesProvider, TimeZonesProvider>(new PerContainerLifetime());
        container.Register<IDataService, SynergyDataService>(new PerContainerLifetime());
        // The data service also keeps the clip edits the video player opens.
        container.Register<Pelberia.Baseball.Video.EditorApp.IManageClipEdits>(f => (Pelberia.Baseball.Video.EditorApp.IManageClipEdits)f.GetInstance<IDataService>());
        container.Register<InMemoryCacheHandler>(new PerContainerLifetime());
        container.Register<IVideoPrerollService, VideoPrerollService>(new PerContainerLifetime());
        container.Register<IReportNotificationService, ReportNotificationService>(new PerContainerLifetime());
        container.Register<IApplicationUpdateService, ApplicationUpdateService>(new PerContainerLifetime());

        container.Register<IScoutingTypeMapper, ScoutingTypeMapper>(new PerContainerLifetime());
        container.Register<IScoutingUserContext, ScoutingUserContextAdapter>(new PerContainerLifetime());
        container.Register<ITeamScheduleCache, TeamScheduleCache>(new PerContainerLifetime());
        container.Register<ISingleGameTelemetry, SingleGameTelemetry>(new PerContainerLifetime());
        container.Register<IVideoTelemetry, VideoTelemetry>(new PerContainerLifetime());
        // The multi-game and multi-practice chart views get their view models, and the services
        // those take, from the locator.
        container.Register<IChartsSettingsService>(_ => new ChartsSettingsService(Converters.GetBrushForPitchType, Converters.GetBrushForHitResult),
            new PerContainerLifetime());
        container.Register<IZoneSprayChartNamingService, ZoneSprayChartNamingService>(new PerContainerLifetime());
        container.Register<IScoutingContextBuilder, Pelberia.Baseball.Core.Services.Scouting.ScoutingContextBuilder>(new PerContainerLifetime());
        container.Register<Pelberia.Baseball.Data.DataExport.ICsvExportHelper, Pelberia.Baseball.Data.DataExport.CsvExportHelper>(new PerContainerLifetime());
        container.Register<Pelberia.Baseball.Model.IDbConstantsService, Pelberia.Baseball.DataBuilders.DbConstantsService>(new PerContainerLifetime());
        container.Register<Pelberia.Controls.Wrappers.IDispatcherWrapper>(_ => new Pelberia.Controls.Wrappers.DispatcherWrapper(Avalonia.Threading.Dispatcher.UIThread), new PerContainerLifetime());
        // The game view's CSV export, the practice view's session search and the view model
        // factory the reports panel and the pitch event rows create their view models through.
        container.Register<Pelberia.Baseball.Core.Services.Export.IGameCsvExporterFactory, Pelberia.Baseball.Core.Export.GameCsvExporterFactory>(new PerContainerLifetime());
        container.Register<Pelberia.Baseball.Model.Practice.IPracticeSessionSearchHelper, Pelberia.Baseball.Model.Practice.PracticeSessionSearchHelper>(new PerContainerLifetime());
        container.Register<IMultiGameViewModelFactory>(f =>
        {
            var factory = new MultiGameViewModelFactory();
            factory.Init(type => (Pelberia.Common.IViewModel)f.Create(type));
            return factory;
        }, new PerContainerLifetime());
        container.Register<IMultiPracticeViewModelFactory>(f =>
        {
            var factory = new MultiPracticeViewModelFactory();
            factory.Init(type => CreateOver(f, type, f.GetInstance<IMultiPracticeDataFilterStateProvider>(), f.GetInstance<IMultiPracticeStateProvider>()));
            return factory;
        }, new PerContainerLifetime());
        container.Register<Pelberia.Baseball.Core.ViewModels.MultiGame.MultiGameVisualizationViewModel>();
        container.Register<Pelberia.Baseball.Core.ViewModels.MultiGame.MultiPracticeVisualizationViewModel>();
        container.Register<Pelberia.Baseball.Core.ViewModels.MultiGame.MultiGameReportTabViewModel>();
        container.Register<Pelberia.Baseball.Core.ViewModels.MultiGame.MultiGameSaveReportDialogViewModel>();
        container.Register<Pelberia.Baseball.Core.ViewModels.MultiGame.MultiPracticeReportTabViewModel>();
        container.Register<Pelberia.Baseball.Core.ViewModels.MultiGame.MultiPracticeSaveReportDialogViewModel>();
        container.Register<Pelberia.Baseball.Core.ViewModels.MultiGame.MultiGameFilterSummaryViewModel>();
        container.Register<Pelberia.Baseball.Core.ViewModels.MultiGame.MultiPracticeFilterSummaryViewModel>();
        container.Register<Pelberia.Baseball.Core.ViewModels.Persistence.ShareReportViewModel>();
        // The single game view's game choice (its side panel).
        container.Register<Pelberia.Baseball.Core.ViewModels.Games.ChooseGameViewModel>();
        // The practice screen's session screens (sim game, batting practice, bullpen).
        container.Register<Pelberia.Baseball.Core.ViewModels.Practice.SimGameViewModel>();
        container.Register<Pelberia.Baseball.Core.ViewModels.Practice.BattingPracticeViewModel>();
        container.Register<Pelberia.Baseball.Core.ViewModels.Practice.BullpenViewModel>();
        // The data filter panels of the multi-game (and data panel) and multi-practice screens, on the UI thread's dispatcher.
        container.Register<Avalonia.Threading.IDispatcher>(_ => Avalonia.Threading.Dispatcher.UIThread, new PerContainerLifetime());
        container.Register<Pelberia.Baseball.Core.ViewModels.DataFilters.MultiGameDataFilterViewModel>();
        container.Register<Pelberia.Baseball.Core.ViewModels.DataFilters.MultiPracticeDataFilterViewModel>();

        // The message box view model is both the main window's message box and the app's
        // notification service.
        container.Register<Pelberia.Baseball.Core.ViewModels.MessageBoxViewModel>(new PerContainerLifetime());
        container.Register<INotificationService>(f => f.GetInstance<Pelberia.Baseball.Core.ViewModels.MessageBoxViewModel>());
        // The application controller holds the application state.
        container.Register<IApplicationStateProvider>(f => (IApplicationStateProvider)f.GetInstance<IApplicationController>());
        container.Register<MainViewModel>(new PerContainerLifetime());
        // The main window's settings panel, opened by the menu's Settings.
        container.Register<SettingsViewModel>(new PerContainerLifetime());
        // The main window's video cache dialog, opened by the video views' cache info and, while a
        // play's video is open, when the cache is over its limit or the disk runs short.
        container.Register<VideoCacheViewModel>(new PerContainerLifetime());
        // The main window's connection prompt answers the data provider's retry questions.
        container.Register(f =>
        {
            var connectionHealth = new ConnectionHealthViewModel(f.GetInstance<IApplicationStateProvider>());
            f.GetInstance<IBaseballDataProvider>().RegisterRetryQueryConfirmation(f.GetInstance<Pelberia.Common.Security.IAuthenticationService>(), connectionHealth.ConfirmRetry);
            return connectionHealth;
        }, new PerContainerLifetime());

        RegisterRootViewModels(container);
        RegisterViews(container);
    }

    /// <summary>
    /// A view model made with the given filter and chart states in place of those its constructor asks for, and the
    /// container's services for the rest.
    /// </summary>
    private static Pelberia.Common.IViewModel CreateOver(IServiceFactory f, Type type, IDataFilterStateProvider filterState, IMultiEntityStateProvider chartState)
    {
        var constructor = type.GetConstructors().OrderByDescending(c => c.GetParameters().Length).First();
        return (Pelberia.Common.IViewModel)constructor.Invoke(constructor.GetParameters()
            .Select(p => p.ParameterType == typeof(IDataFilterStateProvider) ? filterState
                : p.ParameterType == typeof(IMultiEntityStateProvider) ? chartState : f.GetInstance(p.ParameterType)).ToArray());
    }

    /// <summary>
    /// The screens the main view model navigates to (login, game, practice, multi-game, reports,
    /// video), resolved through the locator by their interface (ILoginViewModel, IGameViewModel…)
    /// or their own type (VideoViewModel, SideBySideVideoViewModel…): each root view model of the
    /// app's view models is registered under both.
    /// </summary>
    private static void RegisterRootViewModels(ServiceContainer container)
    {
        var rootViewModels = typeof(IRootViewModel).Assembly.GetTypes()
            .Where(t => t is { IsClass: true, IsAbstract: false, IsGenericTypeDefinition: false }
                        && t.Namespace?.StartsWith("Pelberia.Baseball.Core.ViewModels") == true
                        && typeof(IRootViewModel).IsAssignableFrom(t));

        foreach (var type in rootViewModels)
        {
            container.Register(type);
            foreach (var contract in type.GetInterfaces().Where(i => i != typeof(IRootViewModel) && typeof(IRootViewModel).IsAssignableFrom(i)))
            {
                container.Register(contract, type);
            }
        }
    }

    /// <summary>
    /// The app's views (Pelberia.Baseball.App), which the router's view locator finds through the
    /// locator by the IViewFor&lt;T&gt; each implements (LoginControl for ILoginViewModel…). The data panel
    /// reports' tabs (DataPanel.Fielding…) name their report's view model too, so they stay out: the report's view holds them.
    /// </summary>
    private static void RegisterViews(ServiceContainer container)
    {
        var views = typeof(LightInjectDependencyResolver).Assembly.GetTypes()
            .Where(t => t is { IsClass: true, IsAbstract: false, IsGenericTypeDefinition: false }
                        && t.Namespace?.StartsWith("Pelberia.Baseball.App") == true
                        && t.Namespace?.StartsWith("Pelberia.Baseball.App.DataPanel.") != true
                        && t.GetConstructor(Type.EmptyTypes) != null);

        foreach (var view in views)
        {
            foreach (var contract in view.GetInterfaces().Where(i => i.IsGenericType && i.GetGenericTypeDefinition() == typeof(IViewFor<>)))
            {
                // Made by its own constructor: the container would fill its ViewModel property with
                // a second view model of its own, which would go on answering the screen's messages.
                container.Register(new ServiceRegistration { ServiceType = contract, ImplementingType = view, ServiceName = "",
                    FactoryExpression = new Func<IServiceFactory, object>(_ => Activator.CreateInstance(view)!) });
            }
        }

        // The reports screen's view model is shown by the data panel view (as the main window's
        // view cache pairs them).
        container.Register(new ServiceRegistration
        {
            ServiceType = typeof(IViewFor<Pelberia.Baseball.Core.ViewModels.DataPanel.MultiGameDataPanelViewModel>),
            ImplementingType = typeof(Pelberia.Baseball.App.DataPanel.DataPanelView),
            FactoryExpression = new Func<IServiceFactory, object>(_ => new Pelberia.Baseball.App.DataPanel.DataPanelView()),
            ServiceName = "",
        });
    }
}
