/*
 * Registers the editor's Avalonia-side services and then brings up its long-running ones.
 * RegisterAvaloniaBase only records registrations: singleton factories run on first resolve, so
 * the services they fetch and Application.Current need only be ready by then.
 * StartCrossPlatformServices then resolves a fixed list of services, which builds each singleton,
 * and calls Start, Setup or Cleanup on those that have one, so registration has to come first.
 * Both methods hand out the same token function, which asks for a refresh before reading the
 * current access token.
 */
using Avalonia.Controls;

using Pelberia.Asset.UploadService.Client;
using Pelberia.Client;
using Pelberia.Client.CowboyRemote.Interfaces;
using Pelberia.Client.CowboyRemote.Managed;
using Pelberia.Client.Controls.Avalonia.Controls;
using Pelberia.Client.Media.Interfaces;
using Pelberia.Client.Security.Authentication;
using Pelberia.Data;
using Pelberia.Data.Local;
using Pelberia.Data.Local.Sqlite;
using Pelberia.Data.Local.Storage;
using Pelberia.Data.OfflineSupport;
using Pelberia.Editor.Avalonia;
using Pelberia.Editor.Infrastructure.Events;
using Pelberia.Editor.Infrastructure.Services.CowboyRemote;
using Pelberia.Editor.Infrastructure.Services.Media.Local;
using Pelberia.Editor.Infrastructure.Services.Syncing;
using Pelberia.Editor.Infrastructure.Interfaces;
using Pelberia.Editor.Infrastructure.SourceManager.Mvvm.Services.LiveCapture;
using Pelberia.Editor.Services;
using Pelberia.Editor.Services.Configuration;
using Pelberia.Editor.Model.Services.Interfaces;
using Pelberia.Editor.Services.Interfaces;
using Pelberia.Editor.Services.LocalData;
using Pelberia.Editor.Services.MediaSync;
using Pelberia.Editor.Services.Messaging;
using Pelberia.Editor.Services.Security;
using Pelberia.Editor.View.Dialogs;
using Pelberia.Editor.View.Media;
using Pelberia.Editor.ViewModel.Media;
using Pelberia.Editor.ViewModel.Services;
using Pelberia.Editor.ViewModel.Services.Messaging;
using Pelberia.Editor.ViewModel.Services.ObjectMarking;
using Pelberia.Editor.ViewModel.Services.Reporting;
using Pelberia.SourceManager.VMS.Services;
using Pelberia.Themes;
using Pelberia.Themes.Avalonia;
using Pelberia.SourceManager.VMS.Services.Interfaces;
using Pelberia.VideoPlayer.Core;
using Pelberia.VideoPlayer.FFME.Avalonia;
using Pelberia.VideoPlayer.FFME.Core;

using System;
using Pelberia.Client.Security;
using Pelberia.Editor.Infrastructure.SourceManager.Mvvm.Services;
using Pelberia.Editor.Infrastructure.Composition;
namespace Pelberia.Editor.Infrastructure
{
    public static class AvaloniaDependencyInjectionExtensions
    {
        /// <summary>
        /// Nothing in this method resolves a service; each lambda runs later, when its service is
        /// first requested.
        /// </summary>
        public static void RegisterAvaloniaBase(this IDependencyInjectionContainer container)
        {
            // Controls
            container.RegisterSingleton<ICustomColorPaletteStore, UserConfigurationCustomColorPaletteStore>();
            // The keys held now: the hot-key behaviour records them, the overlay tools read their modifiers.
            container.RegisterSingleton<Pelberia.Client.Controls.Avalonia.AvaloniaKeyboardStateProvider>();
            // Both keyboard contracts forward to the concrete singleton registered above, so all
            // three resolve to one object and keys recorded through one contract are read through
            // the others.
            container.RegisterSingleton<Pelberia.Client.Controls.Avalonia.IAvaloniaKeyboardStateProvider>(
                () => container.GetService<Pelberia.Client.Controls.Avalonia.AvaloniaKeyboardStateProvider>());
            container.RegisterSingleton<Pelberia.Client.Skia.Services.IKeyboardStateProvider>(
                () => container.GetService<Pelberia.Client.Controls.Avalonia.AvaloniaKeyboardStateProvider>());
            container.RegisterSingleton<Pelberia.Client.Controls.Avalonia.KeyboardWatcher>();

            // Themes and the window logo, over the application's resources
            container.RegisterSingleton<IThemeConfigProvider>(() => new ThemesFileConfigProvider(container.GetService<IThemeProvider>()));
            // The theme's colours go to the application's resources and to the Skia views' colour table.
            container.RegisterSingleton<IThemeTarget>(() => new CompositeThemeTarget(
                new AvaloniaThemeTarget(container.GetService<IThemeConfigProvider>(), global::Avalonia.Application.Current!.Resources),
                new Pelberia.Themes.Skia.SkiaThemeTarget()));
            // The logo provider needs the running application too, along with the event manager
            // and scope access provider.
            container.RegisterSingleton<ILogoProvider>(() => new LogoProvider(
                global::Avalonia.Application.Current!, container.GetService<IEventManager>(), container.GetService<IScopeAccessProvider>()));

            // Started in StartCrossPlatformServices; CreateNewEditService on the next line is only
            // resolved there, not started.
            container.RegisterSingleton<AppActivityMonitor>();
            container.RegisterSingleton<CreateNewEditService>();
            // The playlist columns' value converters, under the contracts the columns name.
            container.RegisterSingleton<ITimeSpanToStringConverter, Pelberia.Editor.View.ValueConverters.TimeSpanToStringConverter>();
            // Same converter type as the registrations beside it, but built by hand with
            // DecimalPlaces set to Two; the type-mapped ones keep the converter's default.
            container.RegisterSingleton<ITimeSpanToStringWithHundredsConverter>(() => new Pelberia.Editor.View.ValueConverters.TimeSpanToStringConverter { DecimalPlaces = DurationDecimalPlaces.Two });
            container.RegisterSingleton<IDurationToStringConverter, Pelberia.Editor.View.ValueConverters.TimeSpanToStringConverter>();
            container.RegisterSingleton<IGameClockToStringConverter, Pelberia.Editor.View.ValueConverters.GameClockToStringConverter>();
            container.RegisterSingleton<IGameDateToStringConverter, Pelberia.Editor.View.ValueConverters.GameDateToStringConverter>();
            container.RegisterSingleton<IGamePeriodToStringConverter, Pelberia.Editor.View.ValueConverters.GamePeriodToStringConverter>();
            container.RegisterSingleton<IRoundingNumberConverter, Pelberia.Editor.View.ValueConverters.RoundingNumberConverter>();
            container.RegisterSingleton<IPelberiaStringToExportConverter, Pelberia.Editor.View.ValueConverters.SynergyStringToExportConverter>();
            container.RegisterSingleton<ITagsConverter, Pelberia.Editor.View.ValueConverters.TagsConverter>();
            container.RegisterSingleton<ISportExcludingPlayTypeAndPlayCallTagsConverter, Pelberia.Editor.View.ValueConverters.SportExcludingPlayTypeAndPlayCallTagsConverter>();
            container.RegisterSingleton<IPlayerTagsConverter, Pelberia.Editor.View.ValueConverters.PlayerTagsConverter>();
            container.RegisterSingleton<IPlayTypeConverter, Pelberia.Editor.View.ValueConverters.PlayTypeConverter>();
            container.RegisterSingleton<IPlayCallConverter, Pelberia.Editor.View.ValueConverters.PlayCallConverter>();
            container.RegisterSingleton<ITeamTagsConverter, Pelberia.Editor.View.ValueConverters.TeamTagsConverter>();
            // Registered as a singleton here and started in StartCrossPlatformServices.
            container.RegisterSingleton<IMessagingService, MessagingService>();
            container.RegisterSingleton<Pelberia.Editor.ViewModel.Interfaces.IFilterPopupService, Pelberia.Editor.View.Services.FilterPopupService>();
            container.RegisterSingleton<Pelberia.Editor.View.Services.IPlayerHostService, Pelberia.Editor.View.Services.PlayerHostService>();
            // The context menus of the Skia views (timeline, matrix, tagging canvas) and of the custom menu item views.
            container.RegisterSingleton<Pelberia.Editor.View.Services.IContextMenuService, Pelberia.Editor.View.Services.ContextMenuService>();
            container.RegisterSingleton<Pelberia.Client.Controls.Tagging.Avalonia.ContextMenu.ITaggingShapesContextMenuViewFactory, Pelberia.Editor.View.Services.TaggingShapesContextMenuViewFactory>();
            // The custom menu item views, one per menu item, under the contracts their item view models name.
            container.RegisterTransient<Pelberia.Editor.ViewModel.Interfaces.IViewOfMenuItemWithCustomView, Pelberia.Editor.View.Panels.ColorPickerContextMenuItemView>("ColorPickerMenuItemCustomView");
            container.RegisterTransient<Pelberia.Editor.ViewModel.Interfaces.IViewOfMenuItemWithCustomView, Pelberia.Editor.View.Panels.OutlinePickerContextMenuItemView>("OutlinePickerMenuItemCustomView");
            container.RegisterTransient<Pelberia.Editor.ViewModel.Interfaces.IViewOfMenuItemWithCustomView, Pelberia.Editor.View.Panels.TaggingCanvasTagsGroupContextMenuItemView>("TaggingCanvasTagsGroupContextMenuItemView");
            container.RegisterTransient<Pelberia.Editor.ViewModel.Interfaces.IViewOfMenuItemWithCustomView, Pelberia.Editor.View.Panels.TaggingCanvasTagsContextMenuItemView>("TaggingCanvasTagsContextMenuItemView");
            container.RegisterTransient<Pelberia.Editor.ViewModel.Interfaces.IViewOfMenuItemWithCustomView, Pelberia.Editor.View.Panels.AddClipTagsGroupContextMenuItemView>("AddClipTagsGroupContextMenuItemView");
            container.RegisterTransient<Pelberia.Editor.ViewModel.Interfaces.IViewOfMenuItemWithCustomView, Pelberia.Editor.View.Panels.TaggingCanvasRenameShapeContextMenuItemView>("TaggingCanvasRenameShapeContextMenuItemView");
            // The player host's status line, and the player window that undocking opens.
            container.RegisterTransient<Pelberia.Editor.ViewModel.ViewModel.Media.VideoPlayerStatusTextViewModel>();
            container.RegisterTransient<Pelberia.Editor.ViewModel.Dialogs.PlayerDialogViewModel>();
            // Its paths are derived from the root held by IStorageLocator.
            container.RegisterSingleton<ISourceManagerStorageLocator, SourceManagerDiskStorageLocator>();
            // The factory hands out polling watchers.
            container.RegisterSingleton<IFileSystemWatcherFactory, FileSystemWatcherFactory>();
            container.RegisterSingleton<IEncodeClientProvider, EncodeClientProvider>();
            container.RegisterSingleton<IUploadManager, UploadManager>();
            // The method group is the factory: it pulls its services from the global
            // DependencyResolver when first resolved, including the configurator and collection
            // namer registered on the next lines.
            container.RegisterSingleton<ILocalDatabaseFactory>(LocalDataFactories.SetupLocalDatabaseFactory);
            container.RegisterSingleton<LocalDatabaseConfigurator>();
            container.RegisterSingleton<ICollectionNamer, CollectionNamer>();
            // Id creation is served by ObjectIdFactory, while IdSelector on the next line is
            // registered under its own type.
            container.RegisterSingleton<IdFactory>(() => new ObjectIdFactory());
            container.RegisterSingleton(() => new Pelberia.Data.OfflineSupport.IdSelector());
            // The wrapper is given a function that builds the managed remote, not a built
            // instance.
            container.RegisterSingleton<ICowboyRemote>(() => new CowboyRemoteWrapper(() => new CowboyRemoteManaged(null)));
            container.RegisterSingleton<CowboyRemoteService>();
            // Transient: every resolve builds a new player control, its adapter and the view that
            // pairs them, and registers that player for snapshots.
            container.RegisterTransient<IVideoPlayerControlView<Control>>(() =>
            {
                var storageLocator = container.GetService<IStorageLocator>();
                // The video cache comes from the storage locator, so it follows the root chosen
                // at startup.
                var controlView = new FFMEVideoPlayerAvalonia(automaticLogging: true, hlsCaching: true, cacheFolder: storageLocator.VideoCache);

                // The adapter wraps the control with the event manager, configuration and
                // dispatcher; the settings below are applied after both exist.
                var videoPlayerControl = new FFMEVideoPlayerAdapter(
                  controlView,
                  container.GetService<IEventManager>(),
                  container.GetService<IAppConfigurationService>(),
                  container.GetService<IDispatcher>());

                controlView.EnableQuickReload = true;
                // The player fetches tokens through the same refresh-then-read function that
                // StartCrossPlatformServices gives the HTTP client.
                controlView.RetrieveAuthenticationToken = GetRetrieveAuthenticationTokenFunc(container);
                videoPlayerControl.MaxVideoRenderedHeight = 1080;
                // The snapshot menu items take their image from the player made last.
                container.GetService<PlayerSnapshotService>().RegisterPlayerControl(() => System.Threading.Tasks.Task.FromResult(controlView.Snapshot(CaptureBitmapFormat.Png)?.RawImage));

                // The cast requires the player's control to be an Avalonia Control; it is returned
                // alongside the adapter.
                return new VideoPlayerControlView<Control>(videoPlayerControl, (Control)controlView.Control);
            });
        }

        /// <summary>
        /// Lines that only call GetService build the singleton so its constructor runs; the rest
        /// also call Start, Setup or Cleanup, in the order listed.
        /// </summary>
        public static void StartCrossPlatformServices(this IDependencyInjectionContainer container)
        {
            // Set first, before any service below is built, and read from the global resolver's
            // container rather than from the argument.
            OpenTelemetryHelper.UserContext = DependencyResolver.Container.GetService<IUserContext>();

            container.GetService<ILiveCaptureMonitoringService>();
            // Asset download authentication and media cache cleanup are set up before media sync
            // starts.
            container.GetService<IAssetDownloadAuthenticationService>().Setup();
            container.GetService<IMediaCacheCleanupService>().Setup();
            container.GetService<IMediaSyncService>().Start();
            container.GetService<RefreshCredentialsService>();
            container.GetService<CreateNewEditService>();
            container.GetService<Pelberia.Editor.Services.Interfaces.IContentManagementService>();
            container.GetService<UnseenEditsHandlerService>();
            container.GetService<IReportingService>().Start();
            // Conversion cleanup is called once per start, between starting reporting and starting
            // the activity monitor.
            container.GetService<IInvalidConversionsCleanupService>().Cleanup();
            container.GetService<AppActivityMonitor>().Start();
            container.GetService<IUploadedAssetsCleanupService>().Start();
            container.GetService<CowboyRemoteService>();
            container.GetService<IPressAndHoldHotKeyInteraction>();
            container.GetService<LiveCaptureTaskbarNotifierService>().Start();
            container.GetService<ITimeSpentByEditViewTrackingService>().Start();
            container.GetService<IEditAvailableOfflineService>().Start();
            // Messaging starts before the chat sync and the two notification services that follow
            // it.
            container.GetService<IMessagingService>().Start();
            container.GetService<ChatMessagesSyncService>().Start();
            container.GetService<SyncJobNotificationsService>().Start();
            container.GetService<MessagingNotificationsService>().Start();
            // Also resolved by every player built from the factory above, which registers with it.
            container.GetService<PlayerSnapshotService>();

            // Set after all services are up; each token request refreshes first, then reads.
            SynergyAuthenticatedHttpClient.RetrieveAuthenticationToken = GetRetrieveAuthenticationTokenFunc(container);
        }

        /// <summary>
        /// Builds a function that, on each call, resolves the refresher and user context anew,
        /// tries a refresh and then returns the current access token.
        /// </summary>
        private static Func<string> GetRetrieveAuthenticationTokenFunc(IDependencyInjectionContainer container)
        {
            return () =>
            {
                // TryRefresh's result is not checked; the token returned is whatever the user
                // context holds afterwards.
                container.GetService<IAccessTokenRefresher>().TryRefresh();
                // Null when there is no current user entry or it has no tokens.
                return container.GetService<IUserContext>().Current?.Tokens?.AccessToken;
            };
        }
    }
}
