/*
 * Sets up the editor's dependency container at start-up, in two steps. Initialize sets the hotkey
 * config, creates a Splat-backed container and publishes it through DependencyResolver.Container
 * and Splat's locator. It then registers the app's own instances, the extension sets and a long
 * list of view models, services and platform layers, mostly as singletons built on first resolve.
 * StartRootServices runs afterwards and reads that same container. It starts the shared and source
 * manager services and does the macOS full-screen setup. It creates the player timer manager,
 * pairs the update progress view model with its window, starts the update service and hands the
 * user context to telemetry.
 */
using Pelberia.Client.Communication;
using Pelberia.Client.Skia.Services;
using Pelberia.Client.Controls.TextOverlay.Serialization.Persistence;
using Pelberia.Data;
using Pelberia.Data.Commands;
using Pelberia.Data.Composition;
using Pelberia.Editor.Avalonia;
using Pelberia.Editor.Avalonia.Linux.Services;
using Pelberia.Editor.Avalonia.Win.Services.Taskbar;
using Pelberia.Editor.Infrastructure;
using Pelberia.Editor.Infrastructure.Composition;
using Pelberia.Editor.Infrastructure.Events;
using Pelberia.Editor.Infrastructure.Interfaces;
using Pelberia.Editor.Model.Events;
using Pelberia.Editor.Services;
using Pelberia.Editor.Services.Interfaces;
using Pelberia.Editor.App.Services;
using Pelberia.Editor.App.Services.Velopack;
using Pelberia.Editor.View.Services;
using Pelberia.Editor.View.Utilities;
using Pelberia.Client.Controls.Tagging.Hierarchy;
using Pelberia.Client.Controls.Tagging.ViewModels;
using Pelberia.Client.Controls.Tagging.ViewModels.Persistence;
using Pelberia.Editor.Model.Interfaces;
using Pelberia.Editor.ViewModel;
using Pelberia.Editor.ViewModel.Brokers;
using Pelberia.Editor.ViewModel.Services;
using Pelberia.Editor.ViewModel.Services.Sacs;
using Pelberia.Editor.ViewModel.Services.Tagging;
using Pelberia.Editor.ViewModel.ViewModel.Main;
using Pelberia.Editor.ViewModel.ViewModel.Panels.Content;
using Pelberia.Editor.Infrastructure.Services.Media.Local;
using Pelberia.Editor.Services.HotKeys;
using Pelberia.Editor.ViewModel.Services.HotKeys;
using Pelberia.Editor.ViewModel.Services.Media;
using Pelberia.Editor.ViewModel.Services.ObjectMarking;
using Pelberia.Editor.ViewModel.Services.Reporting;
using Pelberia.Editor.ViewModel.Dialogs;
using Pelberia.Editor.ViewModel.Interfaces;

namespace Pelberia.Editor.App.AppCode;

public static class AppBootstrapper
{
    /// <summary>
    /// Builds the container and registers every service set, so it must run before
    /// StartRootServices, which resolves from it. Registrations are lazy: a factory runs on the
    /// first resolve, when the services it needs are registered.
    /// </summary>
    public static void Initialize(IApplication appInstance, IStorageLocator storageLocator)
    {
        // The hotkeys (SystemHotKeys and the option tables) read the platform's modifiers from here.
        HotKey.Init(new AvaloniaHotKeyConfig());

        // Everything below registers into this one instance, and the factories close over this
        // local rather than looking the container up again.
        var container = new SplatDependencyInjectionContainer();
        // Published before any registration, so code that goes through DependencyResolver, such as
        // StartRootServices, reads this same container.
        DependencyResolver.Container = container;

        // The same instances are returned on every resolve.
        container.RegisterSingleton(() => storageLocator);
        container.RegisterSingleton(() => appInstance);
        // Storage is read from appInstance once, on the first resolve, and that value is kept; a
        // later reassignment of appInstance.Storage does not reach this registration.
        container.RegisterSingleton(() => appInstance.Storage);
        // Registered on every OS: WindowsDispatcher adds no members, so this is the editor's
        // UI-thread dispatcher under the IDispatcher interface.
        container.RegisterSingleton<IDispatcher>(() => new WindowsDispatcher());
        // Resolved by delegate type, so any service taking an Action<string, string> gets this
        // one. The first argument is the header and the second the message, and each call raises
        // an ApplicationMessageBoxEvent through RaiseWhenUILoaded.
        container.RegisterSingleton<Action<string, string>>(() => (header, message) =>
        {
            // The event manager is looked up each time a message is shown, not at registration.
            container.GetService<IEventManager>()
                .RaiseWhenUILoaded<ApplicationMessageBoxEvent, ApplicationMessageBoxEventArgs>(new ApplicationMessageBoxEventArgs
                {
                    Message = message,
                    Header = header
                });
        });

        // Views that Avalonia builds through their parameterless constructors ask Splat's locator for the container.
        Splat.Locator.CurrentMutable.Register(() => container, typeof(IDependencyInjectionContainer));
        // The extension sets fill the same container. Since a factory runs only on resolve, a set
        // may register services whose dependencies come from a later set or from the lines below.
        container.RegisterInfrastructure();
        // The data set registers its aggregator under its class; the services take the interface.
        container.RegisterSingleton<IDataAggregator>(() => container.GetService<DataAggregator>());
        container.RegisterAvaloniaBase();
        container.RegisterSourceManagerInfrastructure();
        container.RegisterViewModelInternalInterventions();

        // The view models and the services they take that no registration set names: the brokers,
        // the main window with its menu and tagging, the info dialogs, the recent items, the
        // tagging templates and their persistence, and the SACS login.
        container.RegisterSingleton<InfrastructureBroker>();
        // UpdateProgressDialogViewModel takes the infrastructure and app brokers from these
        // registrations.
        container.RegisterSingleton<AppBroker>();
        container.RegisterSingleton<ContextBroker>();
        container.RegisterSingleton<DataBroker>();
        container.RegisterSingleton<IAppActionService, AppActionService>();
        container.RegisterSingleton<IInfoDialogProvider, InfoDialogProvider>();
        container.RegisterSingleton<IInfoBubbleProvider, InfoBubbleProvider>();
        container.RegisterSingleton<IRecentlyOpenItemsService, RecentlyOpenItemsService>();
        container.RegisterSingleton<ITagHierarchyRepository, TagHierarchyRepository>();
        container.RegisterSingleton<ITaggingShapeFactory, ShapeFactory>();
        container.RegisterSingleton<ITaggingTemplateModelMigrator, TaggingTemplateModelMigrator>();
        container.RegisterSingleton<ITaggingModelSerializer, TaggingModelSerializer>();
        container.RegisterSingleton<ITaggingModelDeserializer, TaggingModelDeserializer>();
        container.RegisterSingleton<ITaggingTemplateRepository, TaggingTemplateRepository>();
        // The SACS repository, services and login view model are all singletons, so one of each
        // serves the whole process.
        container.RegisterSingleton<ISacsRepository, SacsRepository>();
        container.RegisterSingleton<SacsServices>();
        container.RegisterSingleton<SacsLoginViewModel>();
        container.RegisterSingleton<TaggingViewModel>();
        container.RegisterSingleton<AppMenuViewModel>();
        container.RegisterSingleton<MainWindowViewModel>();
        container.RegisterSingleton<Pelberia.Editor.Infrastructure.Interfaces.IOpenTaggingPaneService, OpenTaggingPaneService>();
        // Built with new, so PaneFactory's constructor receives nothing from the container.
        container.RegisterSingleton<IPaneFactory>(() => new PaneFactory());
        container.RegisterSingleton<IPanelFactory, PanelFactory>();
        container.RegisterSingleton<FnHotKeyManager>();
        // Both hotkey interfaces forward to the class registration above, so they share one
        // FnHotKeyManager instance and its state. The class registration must stay for these to
        // resolve.
        container.RegisterSingleton<IFnHotKeyManager>(() => container.GetService<FnHotKeyManager>());
        container.RegisterSingleton<IFnHotKeyQuery>(() => container.GetService<FnHotKeyManager>());
        container.RegisterSingleton<IContentHelper, ContentHelper>();
        container.RegisterSingleton<Pelberia.Editor.Infrastructure.Services.Media.Local.IEditLevelSyncService, EditLevelSyncService>();
        container.RegisterSingleton<IUnseenEditsMarkerService, UnseenEditsMarkerService>();
        // Every resolve of ISportReportStatsParser gets the basketball box-score parser, the one
        // implementation registered for it here.
        container.RegisterSingleton<Pelberia.Editor.ViewModel.Services.ISportReportStatsParser, Pelberia.Editor.ViewModel.Services.BoxScore.BasketballBoxScoreStatsParser>();
        container.RegisterSingleton<IReportDataService, ReportDataService>();
        container.RegisterSingleton<BoxScoreReportDataProvider>();
        // Made with its data provider and shot chart adapters (its parameterless constructor builds no chart).
        container.RegisterSingleton(() => new ShotChartReportDataProvider(
            container.GetService<Pelberia.Data.Queries.IDataProvider>(),
            container.GetService<Pelberia.Editor.ViewModel.ViewModel.Panels.ShotChart.Adapters.IShotChartAdapterFactory>(),
            container.GetService<Pelberia.Editor.Services.Sports.ISportsContentAdapterFactory>()));
        container.RegisterSingleton<UserTagsReportDataProvider>();
        container.RegisterSingleton<IReportingService, ReportingService>();
        container.RegisterSingleton<UnseenEditsHandlerService>();
        container.RegisterSingleton<Pelberia.Editor.Services.Messaging.MessagingNotificationsService>();
        container.RegisterSingleton<Pelberia.Editor.ViewModel.Services.PlayerSnapshotService>();

        // The panels' services (edits, panes and their docking by drag, content management, publishing, slide templates,
        // auto titles, the layout options, the condensed playback) and the panel view models
        // the panels take.
        container.RegisterSingleton<Pelberia.Editor.Services.Interfaces.IContentManagementService, Pelberia.Editor.ViewModel.Services.Content.ManagedContentManagementService>();
        container.RegisterSingleton<Pelberia.Editor.Services.IPaneService, Pelberia.Editor.Services.PaneService>();
        container.RegisterSingleton<Pelberia.Editor.ViewModel.Playlist.PlaylistUserTagCategoryColumnCoordinator>();
        container.RegisterSingleton<Pelberia.Editor.ViewModel.ViewModel.Tools.DockingOverlayService>();
        container.RegisterSingleton<Pelberia.Editor.Interfaces.IContentManagementUserInteraction, Pelberia.Editor.ViewModel.Services.Dialogs.ContentManagementUserInteraction>();
        container.RegisterSingleton<Pelberia.Editor.ViewModel.Services.TeamMemberLabeling.ITeamMembersLabelService, Pelberia.Editor.ViewModel.Services.TeamMemberLabeling.TeamMembersLabelService>();
        container.RegisterSingleton<Pelberia.Editor.ViewModel.ViewModel.TeamMemberLabeling.TeamMemberLabelsViewModel>();
        container.RegisterSingleton<Pelberia.Editor.Infrastructure.SourceManager.Mvvm.Interfaces.Services.IGamePickerProvider, Pelberia.Editor.ViewModel.Services.Dialogs.GamePickerProvider>();
        // Two condensed playback handlers exist side by side: this no-content one and the
        // ICondensePlaybackHandler registered further down, each under its own interface.
        container.RegisterSingleton<Pelberia.Editor.ViewModel.ICondensePlaybackHandlerNoContent, Pelberia.Editor.ViewModel.CondensePlaybackHandlerNoContent>();
        container.RegisterSingleton<Pelberia.Editor.ViewModel.Services.ICondensePlaybackSessionState, Pelberia.Editor.ViewModel.Services.CondensePlaybackSessionState>();
        container.RegisterSingleton<Pelberia.Editor.ViewModel.Interfaces.Dialog.IDefaultViewTypeRepository, Pelberia.Editor.ViewModel.ViewModel.Panels.Content.DefaultViewTypeRepository>();
        container.RegisterSingleton<Pelberia.Editor.ViewModel.Interfaces.IAutoTitleService, Pelberia.Editor.ViewModel.Services.AutoTitleService>();
        container.RegisterSingleton<Pelberia.Editor.ViewModel.Interfaces.IEditProvider, Pelberia.Editor.ViewModel.Services.EditProvider>();
        // The job progress manager is the JobProgressStatsViewModel instance itself, so progress
        // reported through IJobProgressManager lands in that view model.
        container.RegisterSingleton<Pelberia.Editor.ViewModel.Interfaces.IJobProgressManager, Pelberia.Editor.ViewModel.Tools.JobProgressStatsViewModel>();
        container.RegisterSingleton<Pelberia.Editor.ViewModel.Interfaces.ILayoutOptionsRepository, Pelberia.Editor.ViewModel.ViewModel.Tools.LayoutOptionsRepository>();
        container.RegisterSingleton<Pelberia.Editor.ViewModel.Interfaces.ISkiaShapesRenderer, Pelberia.Editor.ViewModel.Services.Skia.SkiaShapesRenderer>();
        container.RegisterSingleton<Pelberia.Editor.ViewModel.Interfaces.ISlideLayoutTemplatesRepository, Pelberia.Editor.ViewModel.Services.SlideTemplates.SlideLayoutTemplatesRepository>();
        container.RegisterSingleton<Pelberia.Editor.ViewModel.Interfaces.ISlideLayoutThumbnailImageService, Pelberia.Editor.ViewModel.Services.SlideTemplates.SlideLayoutThumbnailImageService>();
        container.RegisterSingleton<Pelberia.Editor.ViewModel.Interfaces.ITeamSitePublishAdapter, Pelberia.Editor.ViewModel.Services.Publishing.TeamSitePublishAdapter>();
        container.RegisterSingleton<Pelberia.Editor.ViewModel.Interfaces.ITeamSitePublishService, Pelberia.Editor.ViewModel.Services.Publishing.TeamSitePublishService>();
        container.RegisterSingleton<Pelberia.Editor.ViewModel.Services.MediaUploadBatchClose.IMediaUploadBatchCloseConfirmation, Pelberia.Editor.ViewModel.Services.MediaUploadBatchClose.MediaUploadBatchCloseConfirmation>();
        container.RegisterSingleton<Pelberia.Editor.ViewModel.Services.TempEditAutoSaving.ITempEditBatchCloseConfirmation, Pelberia.Editor.ViewModel.Services.TempEditAutoSaving.TempEditBatchCloseConfirmation>();
        container.RegisterSingleton<Pelberia.Editor.Services.TextOverlay.ITextOverlayImageDownloader, Pelberia.Editor.Services.TextOverlay.TextOverlayImageDownloader>();
        container.RegisterSingleton<Pelberia.Client.Controls.TextOverlay.ViewModels.ITextOverlayShapeFactory, Pelberia.Client.Controls.TextOverlay.ViewModels.ShapeFactory>();
        container.RegisterSingleton<Pelberia.Editor.ViewModel.Media.ILivePreviewControlViewModel, Pelberia.Editor.ViewModel.Media.GeneralLivePreviewControlViewModel>();
        container.RegisterSingleton<Pelberia.Editor.Interfaces.IEditMediaUploader, Pelberia.Editor.ViewModel.Services.MediaUploadBatchClose.EditMediaUploader>();
        container.RegisterSingleton<IEditMediaUploadReminder, Pelberia.Editor.ViewModel.Services.MediaUploadBatchClose.EditMediaUploadReminder>();
        container.RegisterSingleton<Pelberia.Editor.ViewModel.Services.TempEditAutoSaving.InMemoryAutoSavedEditRegistry>();
        // Both registry interfaces return the InMemoryAutoSavedEditRegistry singleton from the
        // line above, so entries written through IAutoSavedEditRegistry are the ones read through
        // IRegistryQuery.
        container.RegisterSingleton<Pelberia.Editor.ViewModel.Services.TempEditAutoSaving.IAutoSavedEditRegistry>(() => container.GetService<Pelberia.Editor.ViewModel.Services.TempEditAutoSaving.InMemoryAutoSavedEditRegistry>());
        container.RegisterSingleton<Pelberia.Editor.ViewModel.Services.TempEditAutoSaving.IRegistryQuery>(() => container.GetService<Pelberia.Editor.ViewModel.Services.TempEditAutoSaving.InMemoryAutoSavedEditRegistry>());
        container.RegisterSingleton<Pelberia.Editor.ViewModel.Panels.EditRowFactory>();
        container.RegisterSingleton<Pelberia.Editor.ViewModel.Tools.MediaSyncStatsViewModel>();
        container.RegisterSingleton<Pelberia.Editor.ViewModel.Tools.DiskUsageStatsViewModel>();
        container.RegisterSingleton<Pelberia.Editor.ViewModel.Tools.OfflineIndicatorViewModel>();
        container.RegisterSingleton<Pelberia.Editor.ViewModel.Tools.FrameRateViewModel>();
        container.RegisterSingleton<Pelberia.Editor.ViewModel.Tools.NotificationsViewModel>();
        container.RegisterSingleton<Pelberia.Editor.ViewModel.ViewModel.Main.LayoutOptionsViewModel>();
        // Transient: each resolve builds a new pane header actions view model, so pane headers do
        // not share its state; the same holds for the shot chart view model below.
        container.RegisterTransient<Pelberia.Editor.ViewModel.ViewModel.Panels.Content.PaneHeaderSharedActionsViewModel>();
        container.RegisterTransient<Pelberia.Client.Controls.ShotChart.ViewModels.ShotChartViewModel>();

        // The playback stats (watched clips) and the waiting dialog of a live capture start.
        container.RegisterSingleton<Pelberia.Editor.Services.Content.IStatsReportingService, Pelberia.Editor.Services.Stats.StatsReportingService>();
        container.RegisterSingleton<Pelberia.Editor.Infrastructure.SourceManager.Mvvm.Interfaces.Services.IWaitingConnectionService, Pelberia.Editor.ViewModel.Services.Dialogs.WaitingConnectionService>();
        // The services the panes and dialogs take that no set registers: the panels' rows, trims, copied clips,
        // text overlays, filters, tags, shot charts, timeline and matrix perspectives, the
        // sport context of a timeline (one per panel), the options' export folder and cache, the
        // live preview, the slide import, the tagging canvas, the messages and the export's text overlay images.
        container.RegisterSingleton<Pelberia.Editor.ViewModel.Interfaces.IClipTrimService, Pelberia.Editor.ViewModel.Services.ClipTrimService>();
        container.RegisterSingleton<Pelberia.Editor.ViewModel.Interfaces.IClipRowsClipboard, Pelberia.Editor.ViewModel.Services.ClipRowsClipboard>();
        container.RegisterSingleton<Pelberia.Editor.ViewModel.Services.SlideRowViewModelFactory>();
        container.RegisterSingleton<Pelberia.Editor.ViewModel.Interfaces.IPlaylistRowFactory, Pelberia.Editor.ViewModel.Services.PlaylistRowFactory>();
        container.RegisterSingleton<Pelberia.Editor.ViewModel.Services.IBulkTextOverlayService, Pelberia.Editor.ViewModel.Services.BulkTextOverlayService>();
        container.RegisterSingleton<Pelberia.Editor.ViewModel.Dialogs.TextOverlays.TextOverlayCanvasViewModelEx>();
        // The canvas saver is the text overlay canvas view model itself, the same singleton a
        // caller gets by resolving that class.
        container.RegisterSingleton<Pelberia.Editor.ViewModel.Dialogs.TextOverlays.ITextOverlayCanvasSaver>(() => container.GetService<Pelberia.Editor.ViewModel.Dialogs.TextOverlays.TextOverlayCanvasViewModelEx>());
        container.RegisterSingleton<Pelberia.Editor.ViewModel.Interfaces.ISearchPanelFilterPresetRepository, Pelberia.Editor.ViewModel.Services.SearchPanelFilters.SearchPanelFilterPresetRepository>();
        container.RegisterSingleton<Pelberia.Editor.Model.Content.Interfaces.ITagsInfoProvider, Pelberia.Editor.ViewModel.Services.Tagging.TagsInfoProvider>();
        container.RegisterSingleton<Pelberia.Editor.ViewModel.ViewModel.Panels.ShotChart.Adapters.IShotChartAdapterFactory, Pelberia.Editor.ViewModel.ViewModel.Panels.ShotChart.Adapters.ShotChartAdapterFactory>();
        container.RegisterSingleton<Pelberia.Editor.ViewModel.Interfaces.ITimelineContentBridgeFactory, Pelberia.Editor.ViewModel.Panels.EditToTimelineFactory>();
        container.RegisterSingleton<Pelberia.Editor.ViewModel.Interfaces.IMatrixPerspectiveProviderFactory, Pelberia.Editor.ViewModel.Services.Matrix.MatrixPerspectiveProviderFactory>();
        container.RegisterSingleton<Pelberia.Editor.ViewModel.Panels.IClipRowTagsContextMenuViewModelProvider, Pelberia.Editor.ViewModel.Panels.ClipRowTagsContextMenuViewModelProvider>();
        container.RegisterSingleton<Pelberia.Editor.ViewModel.Timeline.ITimelineSourceEditPerspectivesProvider, Pelberia.Editor.ViewModel.Timeline.TimelineSourceEditPerspectivesProvider>();
        // Transient, so the factory is looked up and GetDefault is called on every resolve instead
        // of once.
        container.RegisterTransient<Pelberia.Editor.Services.Sport.ISportsContentContext>(() => container.GetService<Pelberia.Editor.Services.Sports.ISportsContentContextFactory>().GetDefault());
        container.RegisterSingleton<Pelberia.Editor.Infrastructure.Utilities.IExportFolderProvider, Pelberia.Editor.Infrastructure.Utilities.ExportFolderProvider>();
        container.RegisterSingleton<Pelberia.Editor.ViewModel.Dialogs.IClearCacheNowHandler, Pelberia.Editor.ViewModel.Dialogs.ClearCacheNowHandler>();
        container.RegisterSingleton<Pelberia.Editor.Services.Media.ILivePreviewPlayerDialogService, Pelberia.Editor.Services.Media.LivePreviewPlayerDialogService>();
        container.RegisterSingleton<Pelberia.SourceManager.VMS.Services.Interfaces.ILivePreviewManager, Pelberia.SourceManager.VMS.Services.LivePreview.LivePreviewManager>();
        container.RegisterSingleton<Pelberia.Editor.ViewModel.Interfaces.ILastUsedPathsService, Pelberia.Editor.ViewModel.Services.LastUsedPathsService>();
        container.RegisterSingleton<Pelberia.Editor.ViewModel.Interfaces.IImageFileInfoFactory, Pelberia.Editor.ViewModel.Services.ImageFileInfoFactory>();
        container.RegisterSingleton<Pelberia.Editor.ViewModel.Interfaces.IRecentImageSlidesService, Pelberia.Editor.ViewModel.Services.RecentImageSlidesService>();
        container.RegisterSingleton<Pelberia.Editor.ViewModel.Interfaces.IFrameRateCalculator, FrameRateCalculator>();
        container.RegisterSingleton<Pelberia.Editor.ViewModel.ICondensePlaybackHandler, Pelberia.Editor.ViewModel.CondensePlaybackHandler>();
        container.RegisterSingleton<Pelberia.Client.Controls.Tagging.Hierarchy.ITagPicker, Pelberia.Editor.ViewModel.ViewModel.Dialogs.Tagging.TagsSelectionDialog.TagPicker>();
        container.RegisterSingleton<Pelberia.Client.Controls.Skia.ViewModels.IPlatformDialogService, Pelberia.Editor.ViewModel.Services.SkiaHostDialogService>();
        container.RegisterSingleton<Pelberia.Client.Controls.Skia.ViewModels.ShapesClipboard>();
        // The tagging and text overlay clipboards both resolve to the one ShapesClipboard, so both
        // interfaces share one clipboard's contents.
        container.RegisterSingleton<Pelberia.Client.Controls.Skia.ViewModels.ITaggingShapesClipboard>(() => container.GetService<Pelberia.Client.Controls.Skia.ViewModels.ShapesClipboard>());
        container.RegisterSingleton<Pelberia.Client.Controls.Skia.ViewModels.ITextOverlayShapesClipboard>(() => container.GetService<Pelberia.Client.Controls.Skia.ViewModels.ShapesClipboard>());
        container.RegisterSingleton<Pelberia.Client.Controls.TextOverlay.ViewModels.ITextOverlayClickOperationsProvider, Pelberia.Client.Controls.TextOverlay.ViewModels.TextOverlayClickOperationsProvider>();
        container.RegisterSingleton<Pelberia.Client.Controls.TextOverlay.ViewModels.ITextOverlayMediaPlayer, Pelberia.Editor.ViewModel.Media.TextOverlayPlayerStateProvider>();
        container.RegisterSingleton<Pelberia.Editor.ViewModel.Services.ITextOverlayRegistryService, Pelberia.Editor.ViewModel.Services.TextOverlayRegistryService>();
        container.RegisterSingleton<Pelberia.Editor.ViewModel.Services.IBulkTextOverlayPersistence, Pelberia.Editor.ViewModel.Services.BulkTextOverlayPersistence>();
        container.RegisterSingleton<Pelberia.Editor.Infrastructure.Interfaces.ITextOverlayContentGenerator, Pelberia.Editor.ViewModel.Services.ClipTextOverlayContentGenerator>();
        container.RegisterSingleton<Pelberia.Editor.Services.Interfaces.ISelectedFolderService, Pelberia.Editor.Services.SelectedFolderService>();
        container.RegisterSingleton<Pelberia.Client.Controls.Tagging.ViewModels.ITaggingClickOperationsProvider, Pelberia.Client.Controls.Tagging.ViewModels.TaggingClickOperationsProvider>();
        // Built with new, so ClipboardProvider receives nothing from the container.
        container.RegisterSingleton<Pelberia.Client.IClipboardProvider>(() => new ClipboardProvider());
        container.RegisterSingleton<Pelberia.Editor.ViewModel.Brokers.MediaBroker>();
        container.RegisterSingleton<Pelberia.Editor.ViewModel.Services.Messaging.IEditAndClipInfoCache, Pelberia.Editor.ViewModel.Services.Messaging.EditAndClipInfoCache>();
        container.RegisterSingleton<Pelberia.Editor.Infrastructure.SourceManager.Mvvm.Interfaces.Services.IAssetOperationsMonitor, Pelberia.Editor.Infrastructure.SourceManager.Mvvm.Services.HyperAsset.AssetOperationsMonitor>();

        // The text overlays: read in every stored version, written in the current one.
        container.RegisterSingleton<ITextOverlayDeserializer>(() => new TextOverlayDeserializer(new ITextOverlayDeserializerEx[]
        {
            new LegacyTextOverlayDeserializer(), new TextOverlayDeserializerV1(), new TextOverlayDeserializerV2()
        }));
        // Writing has the single V2 implementation, while the deserializer above is handed three
        // readers in the order legacy, V1, V2.
        container.RegisterSingleton<ITextOverlaySerializer, TextOverlaySerializerV2>();
        // Not a separate service: the data provider is resolved on first use, and its TextOverlays
        // member is kept as this singleton.
        container.RegisterSingleton<Pelberia.Data.Queries.IDataTextOverlaysProvider>(() => container.GetService<Pelberia.Data.Queries.IDataProvider>().TextOverlays);

        // The views: the dialog service shows each dialog view model in the window its locator names
        container.RegisterSingleton<IDependencyInjectionContainer>(() => container);
        // The dialog service gets its view-model-to-window pairs from this locator, and
        // StartRootServices adds the update progress pair to it. The container registered just
        // above as IDependencyInjectionContainer is the same instance Splat's locator hands to
        // views.
        container.RegisterSingleton<IDialogLocator, DialogLocator>();
        container.RegisterSingleton<IWindowPositionRepository, WindowPositionRepository>();
        container.RegisterSingleton<IDialogService, DialogService>();
        // The sign-in and sign-out dialogs' window: the login window with its web view.
        container.RegisterSingleton<ILoginDialogFactory, Pelberia.Editor.Avalonia.Mac.Services.LoginDialogFactory>();
        container.RegisterSingleton<NativeMenuBuilder>();

        // The Windows layer
        container.RegisterSingleton<IUpdater>(() => new VelopackUpdater());
        // UpdateService is resolved and started only in StartRootServices. The IUpdater above is a
        // VelopackUpdater, which reads its update URL from the app settings when first built.
        container.RegisterSingleton<UpdateService>();
        // Registered here but created only when StartRootServices resolves it.
        container.RegisterSingleton<PlayerTimerGranularityManager>();
        // The choice is made on first resolve: Windows gets the Windows badge service, and any
        // other OS, macOS included, gets the Linux one.
        container.RegisterSingleton<ITaskbarBadgeService>(() =>
            OperatingSystem.IsWindows() ? new TaskbarBadgeServiceWin() : new TaskbarBadgeServiceLinux());

        // The Linux layer
        container.RegisterSingleton<ISystemNotificationService, LinuxSystemNotificationService>();

        // The macOS layer
        container.RegisterSingleton<Pelberia.Editor.Avalonia.Mac.Services.MacOsWindowFullScreenHandler>();
    }

    /// <summary>
    /// Resolves and starts the root services in a fixed order. First come the shared and source
    /// manager sets and the macOS full-screen handler, then the player timer manager and the update
    /// service; the telemetry user context is set last.
    /// </summary>
    public static void StartRootServices()
    {
        DependencyResolver.Container.StartCrossPlatformServices();
        DependencyResolver.Container.StartSourceManagerServices();
        // Only on macOS is the full-screen handler resolved and set up; elsewhere it is registered
        // but never built.
        if (OperatingSystem.IsMacOS())
            DependencyResolver.Get<Pelberia.Editor.Avalonia.Mac.Services.MacOsWindowFullScreenHandler>().Setup();

        // === Start business logic ===
        DependencyResolver.Get<PlayerTimerGranularityManager>();

        // === Start the update service ===
        // Its download progress shows in the update progress dialog.
        DependencyResolver.Get<IDialogLocator>().Register<Dialogs.UpdateProgressDialogViewModel, Dialogs.UpddateProgressDialog>();
        // Runs after the dialog pairing above, so the progress view model already has its window
        // in the locator when the service starts.
        DependencyResolver.Get<Services.UpdateService>().Start();

        // A static property of the helper, so it keeps this IUserContext instance for the rest of
        // the process.
        OpenTelemetryHelper.UserContext = DependencyResolver.Container.GetService<IUserContext>();
    }
}
