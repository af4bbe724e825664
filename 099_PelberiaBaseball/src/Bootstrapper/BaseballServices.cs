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
using Pelberia.Baseball.Data.Service;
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
        container.Register<IDataPanelStateProvider, MessageBusDataPanelStateProvider>(new PerContainerLifetime());

        container.Register<ICacheViewModelConfiguration, CacheViewModelConfiguration>(new PerContainerLifetime());
        container.Register<ILocalizationService, UsaLocalizationService>(new PerContainerLifetime());
        container.Register<IAppWindowService, AppWindowService>(new PerContainerLifetime());
        container.Register<ITimeZonesProvider, TimeZonesProvider>(new PerContainerLifetime());
        container.Register<IDataService, SynergyDataService>(new PerContainerLifetime());
        container.Register<InMemoryCacheHandler>(new PerContainerLifetime());
        container.Register<IVideoPrerollService, VideoPrerollService>(new PerContainerLifetime());
        container.Register<IReportNotificationService, ReportNotificationService>(new PerContainerLifetime());
        container.Register<IApplicationUpdateService, ApplicationUpdateService>(new PerContainerLifetime());

        container.Register<IScoutingTypeMapper, ScoutingTypeMapper>(new PerContainerLifetime());
        container.Register<IScoutingUserContext, ScoutingUserContextAdapter>(new PerContainerLifetime());
        container.Register<ITeamScheduleCache, TeamScheduleCache>(new PerContainerLifetime());
        container.Register<ISingleGameTelemetry, SingleGameTelemetry>(new PerContainerLifetime());
        container.Register<IVideoTelemetry, VideoTelemetry>(new PerContainerLifetime());

        // The message box view model is both the main window's message box and the app's
        // notification service.
        container.Register<MessageBoxViewModel>(new PerContainerLifetime());
        container.Register<INotificationService>(f => f.GetInstance<MessageBoxViewModel>());
        // The application controller holds the application state.
        container.Register<IApplicationStateProvider>(f => (IApplicationStateProvider)f.GetInstance<IApplicationController>());
        container.Register<MainViewModel>(new PerContainerLifetime());
    }
}
