/*
 * Registers the editor's services, data composition, authentication chain, media, playback, sync
 * and sports services on an IDependencyInjectionContainer through one extension method. Most
 * entries are singletons, given either as an interface and class pair or as a factory lambda.
 * IFlow, IHttpClientBuilder and IUniversalTimer are transient. Factory lambdas call
 * container.GetService only when their service is first resolved, so what they depend on must be
 * resolvable at that point, not while registering. One DataCompositionSetup is created up front,
 * and its DataProvider backs both the data registrations and the remote asset lookup.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using Microsoft.Extensions.Logging;
using Serilog;
using Pelberia.Asset.DownloadClient;
using Pelberia.Client;
using Pelberia.Client.Communication.Interfaces;
using Pelberia.Client.Communication.Services;
using Pelberia.Client.Controls.Tagging.Hierarchy;
using Pelberia.Client.Media;
using Pelberia.Client.Media.Core.Contracts;
using Pelberia.Client.Media.Core.Lookup;
using Pelberia.Client.Media.Core.Utilities;
using Pelberia.Client.Media.Interfaces;
using Pelberia.Client.Media.Sync.Services;
using Pelberia.Client.Security.Authentication;
using Pelberia.Client.Security.Store;
using Pelberia.Data;
using Pelberia.Data.Commands;
using Pelberia.Data.Composition;
using Pelberia.Data.Composition.OfflineSupport.Synchronization;
using Pelberia.Data.Local;
using Pelberia.Data.OfflineSupport;
using Pelberia.Data.Queries;
using Pelberia.Data.Storage;
using Pelberia.Data.Web;
using Pelberia.Editor.Infrastructure.Composition;
using Pelberia.Editor.Infrastructure.Data;
using Pelberia.Editor.Infrastructure.Events;
using Pelberia.Editor.Infrastructure.Events.Reactive;
using Pelberia.Editor.Infrastructure.Interfaces;
using Pelberia.Editor.Infrastructure.Bralavan;
using Pelberia.Editor.Infrastructure.Mvvm.Reactive;
using Pelberia.Editor.Infrastructure.Services;
using Pelberia.Editor.Infrastructure.Services.Content;
using Pelberia.Editor.Infrastructure.Services.Content.Import;
using Pelberia.Editor.Infrastructure.Services.Media.Local;
using Pelberia.Editor.Infrastructure.Services.Media.Lookup;
using Pelberia.Editor.Infrastructure.Services.Syncing;
using Pelberia.Editor.Infrastructure.Services.UserActivityTracking;
using Pelberia.Editor.Infrastructure.Timings;
using Pelberia.Editor.Infrastructure.Utilities;
using Pelberia.Editor.Model.Interfaces;
using Pelberia.Editor.Model.Services.Interfaces;
using Pelberia.Editor.Mvvm;
using Pelberia.Editor.Service.Playback;
using Pelberia.Editor.Services;
using Pelberia.Editor.Services.Configuration;
using Pelberia.Editor.Services.Content.Export;
using Pelberia.Editor.Services.Content.Interfaces;
using Pelberia.Editor.Services.Interfaces;
using Pelberia.Editor.Services.MediaSync;
using Pelberia.Editor.Services.Security;
using Pelberia.Editor.Services.Security.IdentityServer;
using Pelberia.Editor.Services.SessionPlayback;
using Pelberia.Editor.Services.Sports;
using Pelberia.Editor.Services.Tagging;
using Pelberia.SourceManager.VMS.Services;
using Pelberia.Themes;
using SyncJobsRegistry = Pelberia.Editor.Services.MediaSync.SyncJobsRegistry;

namespace Pelberia.Editor.Infrastructure
{
    /// <summary>
    /// Static holder for the extension method, so callers write container.RegisterInfrastructure().
    /// </summary>
    public static class DependencyInjectionExtensions
    {
        /// <summary>
        /// Apart from DataCompositionSetup, nothing is built here; every other service is created
        /// by the container when it is resolved. Because lambdas resolve lazily, a lambda may name
        /// a service registered further down this method without breaking.
        /// </summary>
        public static void RegisterInfrastructure(this IDependencyInjectionContainer container)
        {
            // Life cycle:
            container.RegisterSingleton<TimeProvider>(() => TimeProvider.System);
            container.RegisterSingleton<ISessionPlaybackRatePreference, SessionPlaybackRatePreference>();
            // Builds a Microsoft.Extensions.Logging factory whose loggers write through Serilog.
            // It is made once, on first resolution.
            container.RegisterSingleton<ILoggerFactory>(() => new LoggerFactory().AddSerilog());
            container.RegisterSingleton<IDateTimeService, DateTimeService>();
            container.RegisterSingleton<IOnline, Online>();
            container.RegisterSingleton<IOffline, Offline>();
            // Transient, so every resolution of IFlow yields a new Flow, unlike the singletons
            // around it.
            container.RegisterTransient<IFlow, Flow>();
            // The lambda returns the captured container itself, so services can take the container
            // as a dependency. The service type is the variable's static type,
            // IDependencyInjectionContainer.
            container.RegisterSingleton(() => container);
            container.RegisterSingleton<ISchedulerProvider, SchedulerProvider>();
            container.RegisterSingleton<IEventSchedulerProvider, EventSchedulerProvider>();

            // Data:
            var dataComposition = new DataCompositionSetup(container);
            // With no type argument, the service type is the declared type of each property. All
            // three lambdas read from the single dataComposition built above.
            container.RegisterSingleton(() => dataComposition.DataProvider);
            container.RegisterSingleton(() => dataComposition.DataAggregator);
            container.RegisterSingleton(() => dataComposition.Authentication);
            // The factory is a singleton, so its instance is the one every consumer of
            // IDataFetcherFactory receives.
            container.RegisterSingleton<IDataFetcherFactory, DataFetcherFactory>();
            // The credential store is named "PelberiaEditor" and built on IStorageManager.
            // Changing the name changes which stored tokens are found, so tokens saved under the
            // old name would no longer be seen.
            container.RegisterSingleton<ICredentialStore>(
                () => new StorageTokensStore("PelberiaEditor", container.GetService<IStorageManager>()));
            // The profile store is registered next to the credential store above, as the other
            // per-user store.
            container.RegisterSingleton<IUserProfileStore, StorageUserProfileStore>();

            container.RegisterSingleton<IUserContext, UserContext>();
            // IUserContextManager is the IUserContext singleton cast to the manager interface.
            // Both interfaces therefore reach one object and share its state.
            container.RegisterSingleton<IUserContextManager>(
                () => container.GetService<IUserContext>().CastTo<IUserContextManager>());
            container.RegisterSingleton<IUserConfigurationService, UserConfigurationService>();
            container.RegisterSingleton<IInternalInterventionsProcessor, InternalInterventionsProcessor>();
            // This and the next three lines register four implementations under the one
            // IInternalIntervention service type.
            container.RegisterSingleton<IInternalIntervention,
                RemoveRightBracketAlternateKeyFromSetTrimOutInternalIntervention>();
            container.RegisterSingleton<IInternalIntervention, SetClearCacheAfterDaysTo30InternalIntervention>();
            container.RegisterSingleton<IInternalIntervention, PlaylistHideInOutPointsInternalIntervention>();
            container.RegisterSingleton<IInternalIntervention, PlaylistShowInOutPointsInternalIntervention>();

            // The factory is shared, so every consumer resolves the same
            // FilterOptionsProviderFactory.
            container.RegisterSingleton<IFilterOptionsProviderFactory, FilterOptionsProviderFactory>();
            container.RegisterSingleton<IMvvmManager, ReactiveMvvmManager>();
            // Registered under its concrete class only, so consumers must ask for
            // ActivePanelManager itself.
            container.RegisterSingleton<ActivePanelManager>();
            container.RegisterSingleton<ITimeSpentByEditViewTrackingService, TimeSpentByEditViewTrackingService>();
            container.RegisterSingleton<IUserActivityDetectionService, UserActivityDetectionService>();
            container.RegisterSingleton<IOptionsProvider, AppUserOptionsProvider>();
            // The event manager gets its ExceptionHandler from IApplication at first resolution.
            // IApplication must be resolvable by then, or building the event manager fails.
            container.RegisterSingleton<IEventManager>(() =>
            {
                var eventManager = new ReactiveEventManager
                {
                    ExceptionHandler = container.GetService<IApplication>().GetExceptionHandler()
                };

                return eventManager;
            });

            // General services:
            container.RegisterSingleton<IIdentityServerConfiguration, IdentityServerConfiguration>();
            // AppConfigurationService supplies ExternalAssetEndpoint and RemoteCheckUrl to the
            // asset factories further down.
            container.RegisterSingleton<IAppConfigurationService, AppConfigurationService>();
            container.RegisterSingleton<IScopeAccessProvider, ScopeAccessProvider>();
            // Registered by concrete class, because the authentication chain below asks for
            // BusyDispatcher directly.
            container.RegisterSingleton<BusyDispatcher>();
            container.RegisterSingleton<IUriHandler, UriHandler>();
            container.RegisterSingleton<IRefreshCredentialsOperation, RefreshCredentialsOperation>();
            // The concrete refresher is registered so the next registration can wrap it.
            container.RegisterSingleton<AccessTokenRefresher>();
            // Consumers of IAccessTokenRefresher get the SynchronizedAccessTokenRefresher wrapper
            // around the single AccessTokenRefresher instance, not the bare refresher.
            container.RegisterSingleton<IAccessTokenRefresher>(() =>
                new SynchronizedAccessTokenRefresher(container.GetService<AccessTokenRefresher>()));

            // Authentication service:
            container.RegisterSingleton<AuthenticationService, AuthenticationService>();
            // The adapter is registered under its own class, taken from the constructor
            // expression. It wraps the concrete AuthenticationService together with the event
            // manager.
            container.RegisterSingleton(() =>
                new AuthenticationServicePrismEventsAdapter(
                    container.GetService<AuthenticationService>(), container.GetService<IEventManager>()));
            // IAuthenticationService is the outermost layer: the BusyDispatcher wrapper around the
            // events adapter, around AuthenticationService. Callers of the interface pass through
            // all three, while resolving AuthenticationService directly skips both wrappers.
            container.RegisterSingleton<IAuthenticationService>(() =>
                new BusyDispatcherAuthenticationService(
                    container.GetService<BusyDispatcher>(),
                    container.GetService<AuthenticationServicePrismEventsAdapter>()));
            // Registered by concrete class, so consumers must ask for RefreshCredentialsService
            // itself.
            container.RegisterSingleton<RefreshCredentialsService>();

            // Media API services:
            container.RegisterSingleton<IClientHttpClientFactory, EditorHttpClientFactory>();
            // Transient, so each resolution starts a new builder. Settings made on one builder,
            // such as authentication, do not carry over to the next.
            container.RegisterTransient<IHttpClientBuilder, HttpClientBuilder>();
            container.RegisterSingleton<IOidcClientFactory, OidcClientFactory>();
            // EditorWebClientFactory is the shared IClientFactory, one instance for every
            // consumer.
            container.RegisterSingleton<IClientFactory, EditorWebClientFactory>();
            // The token delegate runs on every call. It asks for a refresh first and then reads
            // whatever access token the current user context holds at that moment. TryRefresh is
            // awaited, so the token returned is the one after the refresh. If there
            // is no current user or no tokens, the delegate yields a null token.
            container.RegisterSingleton<IEditorExternalAssetClientFactory>(() => new EditorExternalAssetClientFactory(
                                       async () =>
                                       {
                                           // Both services are looked up inside the delegate on
                                           // each call rather than captured once.
                                           await container.GetService<IAccessTokenRefresher>().TryRefresh();
                                           return
                                               container.GetService<IUserContext>().Current?.Tokens
                                                                   ?.AccessToken;
                                       },
                                       container.GetService<IAppConfigurationService>().ExternalAssetEndpoint));
            // The checker is a singleton, so all consumers share one
            // ExternalRefreshTokenCheckerService.
            container.RegisterSingleton<IExternalRefreshTokenCheckerService, ExternalRefreshTokenCheckerService>();
            container.RegisterSingleton<IModelStateVersioner, ModelStateVersioner>();
            container.RegisterSingleton<ISessionManager, SessionManager>();
            // Transient, so each consumer gets its own RxTimer instead of sharing one.
            container.RegisterTransient<IUniversalTimer, RxTimer>();
            container.RegisterSingleton<ISettings, Settings>();
            // Built by a lambda calling the parameterless constructor, so the container injects
            // nothing into it.
            container.RegisterSingleton<IThemeProvider>(() => new ThemesFileProvider());
            container.RegisterSingleton<IAppActionToolTipProvider, AppActionToolTipProvider>();

            // Utils
            container.RegisterSingleton<IFileSystemHelper, FileSystemHelper>();
            // Like the file helper above, the analyzer is a single shared instance.
            container.RegisterSingleton<IMediaFileAnalyzer, MediaFileAnalyzer>();

            // Playback
            container.RegisterSingleton<IPlaybackProviderFactory, PlaybackProviderFactory>();
            // MediaPlaybackService is registered right after the provider factory, as the shared
            // IMediaPlaybackService.
            container.RegisterSingleton<IMediaPlaybackService, MediaPlaybackService>();
            container.RegisterSingleton<ISessionPlaybackRateToggle, SessionPlaybackRateToggleService>();
            container.RegisterSingleton<IPressAndHoldHotKeyInteraction, PressAndHoldHotKeyService>();
            container.RegisterSingleton<IMediaControlStateProvider, MediaControlStateProvider>();
            container.RegisterSingleton<IMediaPlayerStateProvider, MediaPlayerStateProvider>();
            // IMediaPlayerPlacementService is backed by MediaPlayerPositionService; the two names
            // differ.
            container.RegisterSingleton<IMediaPlayerPlacementService, MediaPlayerPositionService>();
            container.RegisterSingleton<IMediaPlayerCurrentItemService, MediaPlayerCurrentItemService>();

            //Media sync
            container.RegisterSingleton<IMediaSyncJobFactory, MediaSyncJobFactory>();
            // The sync service, job factory and job registry are each a single shared instance.
            container.RegisterSingleton<IMediaSyncService, ManagedMediaSyncService>();
            // SyncJobsRegistry comes from the alias at the top of the file, the MediaSync class.
            container.RegisterSingleton<ISyncJobsRegistry, SyncJobsRegistry>();

            //Sports
            container.RegisterSingleton<ISportsContentAdapterFactory>(() =>
                new SportsContentAdapterFactory(
                    () => container.GetService<IUserContext>(),
                    container.GetService<IdFactory>(),
                    container.GetService<ITagHierarchyRepository>()));
            // Like the adapter factory above, this receives a delegate for IUserContext instead of
            // an instance, so the context is fetched each time the delegate runs. The adapter
            // factory's IdFactory and ITagHierarchyRepository, by contrast, are resolved once when
            // that factory is created.
            container.RegisterSingleton<ISportsContentContextFactory>(() =>
                new SportsContentContextFactory(() => container.GetService<IUserContext>()));

            // ICommServiceDataDeserializer is served by EditorCommServiceDataProcessor.
            container.RegisterSingleton<ICommServiceDataDeserializer, EditorCommServiceDataProcessor>();

            // Maps asset ids to assets through the shared DataProvider's Assets.GetAll, turning
            // the sequence into an array first. It captures dataComposition directly, not the
            // container.
            Func<IEnumerable<string>, Task<IEnumerable<LanvaLix.Assets.Asset>>> dataProviderTask =
                async assetIds =>
                    await dataComposition.DataProvider.Assets.GetAll(assetIds.ToArray());
            // RemoteCheckUrl is read once, when the service is created; the ! does no null check
            // at run time. The client delegate resolves a new transient builder on each call, sets
            // it to refresh the access token and authenticate, and builds a fresh client. IOnline
            // is resolved once and handed over as an instance.
            container.RegisterSingleton<IRemoteAssetsService>(() => new RemoteAssetsService(
                                                                  container.GetService<IAppConfigurationService>()
                                                                      .RemoteCheckUrl!,
                                                                  dataProviderTask,
                                                                  () => container.GetService<IHttpClientBuilder>()
                                                                                 .RefreshAccessToken().Authenticate()
                                                                                 .Build(),
                                                                  container.GetService<IOnline>()));
            container.RegisterSingleton<IHyperManagerService, HyperManagerService>();
            // The locator repository is registered next to HyperManagerService as its own shared
            // singleton.
            container.RegisterSingleton<IHyperManagerLocatorRepository, HyperManagerLocatorRepository>();
            container.RegisterSingleton<IOriginalVideoLinkProvider, OriginalVideoLinkProvider>();
            container.RegisterSingleton<IMediaAssetInfoService, MediaAssetInfoService>();
            // ITaggingCommander is served by EventsTaggingCommander.
            container.RegisterSingleton<ITaggingCommander, EventsTaggingCommander>();
            container.RegisterSingleton<IContentExportService, ContentExportService>();
            // Import and export services are separate singletons; the Bralavan XML import below
            // has its own service.
            container.RegisterSingleton<IContentImportService, ContentImportService>();
            container.RegisterSingleton<IBralavanXmlImportService, BralavanXmlImportService>();
            // A single authentication service is shared by all asset download consumers.
            container.RegisterSingleton<IAssetDownloadAuthenticationService, AssetDownloadAuthenticationService>();
            // The two cleanup services are registered separately, each as one shared instance.
            container.RegisterSingleton<IMediaCacheCleanupService, MediaCacheCleanupService>();
            container.RegisterSingleton<IInvalidConversionsCleanupService, InvalidConversionsCleanupService>();
            // The live video and live game services are each a single shared instance.
            container.RegisterSingleton<ILiveVideoService, LiveVideoService>();
            container.RegisterSingleton<ILiveGameService, LiveGameService>();
            container.RegisterSingleton<IEditRelatedDataHelper, EditRelatedDataHelper>();
            // These two Bralavan classes are registered by concrete class only, unlike
            // IBralavanAuthentication on the next line.
            container.RegisterSingleton<BralavanExternalBrowser>();
            container.RegisterSingleton<BralavanServerConfiguration>();
            container.RegisterSingleton<IBralavanAuthentication, BralavanAuthentication>();
            // One SystemSleepService instance serves every ISystemSleepService consumer.
            container.RegisterSingleton<ISystemSleepService, SystemSleepService>();
            container.RegisterSingleton<ILogDownloadStatService, LogDownloadStatService>();
            // The offline availability service is registered next to the info stores on the
            // following lines.
            container.RegisterSingleton<IEditAvailableOfflineService, EditAvailableOfflineService>();
            // Both stores are registered under their own classes, so consumers request
            // LocalAvailableOfflineInfoStore or FetchedEditsInfoStore directly.
            container.RegisterSingleton<LocalAvailableOfflineInfoStore>();
            container.RegisterSingleton<FetchedEditsInfoStore>();
            // Unlike the two stores above, this one is exposed through an interface.
            container.RegisterSingleton<ISlideLayoutTemplatesInfoStore, SlideLayoutTemplatesInfoStore>();
            // Both sync services are registered by class with no interface, so only code asking
            // for ChatMessagesSyncService or SyncJobNotificationsService by name resolves them.
            container.RegisterSingleton<ChatMessagesSyncService>();
            container.RegisterSingleton<SyncJobNotificationsService>();
        }
    }
}
