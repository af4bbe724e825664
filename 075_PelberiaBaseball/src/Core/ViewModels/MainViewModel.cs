/*
 * Coordinates the main window. It keeps the router stack of root view models and the top-bar video
 * mode (player, editor or compare). It also holds the menu commands and runs the login, logout and
 * demo-switch lifecycle. The constructor wires the pieces together: application-state streams set
 * the user flags, navigation buses send video requests to GoToAtBatVideo and GoToDataPanelVideo,
 * and the three video option collections are loaded after each login. Every page change goes
 * through Navigate(IRootViewModel), which reorders or pushes the router stack, calls both
 * navigation hooks, invalidates caches and emits main-tab telemetry. A video request either sends
 * a filtered playlist to the external editor or opens the in-app video view, depending on which
 * exclusive mode flag is set.
 */
using ReactiveUI;
using ReactiveUI.SourceGenerators;
using Splat;
using Pelberia.Baseball.App;
using Pelberia.Baseball.Configuration;
using Pelberia.Baseball.Core.Services;
using Pelberia.Baseball.Core.Services.ReportNotificationService;
using Pelberia.Baseball.Core.Services.Telemetry;
using Pelberia.Baseball.Core.Services.Updates;
using Pelberia.Baseball.Core.Services.VideoPrerolls;
using Pelberia.Baseball.Data.Service;
using Pelberia.Baseball.Model;
using Pelberia.Baseball.Model.DataFilters;
using Pelberia.Baseball.Model.DataPanel;
using Pelberia.Baseball.Model.Games;
using Pelberia.Baseball.Model.MultiGame;
using Pelberia.Baseball.Model.Persistance;
using Pelberia.Baseball.Model.Practice;
using Pelberia.Baseball.Resources.Core;
using Pelberia.Baseball.Video;
using Pelberia.Baseball.Video.EditorApp;
using Pelberia.Common;
using Pelberia.Common.Collections;
using Pelberia.Common.Services;
using Pelberia.Controls.Wrappers;
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Reactive;
using System.Reactive.Concurrency;
using System.Reactive.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using static Pelberia.Baseball.Core.LogAreaBaseballClient;
using static Pelberia.Baseball.Resources.Core.Errors;
using static Pelberia.Controls.Resources.Resources;
using static Pelberia.Helpers;

namespace Pelberia.Baseball.Core.ViewModels
{
    public sealed partial class MainViewModel : ViewModelBase
    {
        #region Private fields

        /// <summary>
        /// Saves and restores the window placement, and receives the new minimum window size on
        /// every call to Navigate(IRootViewModel).
        /// </summary>
        private readonly IAppWindowService _windowService;
        private readonly IApplicationController _appController;
        private readonly ICacheViewModelConfiguration _cacheConfiguration;
        private readonly IConfigurationProvider _configurationProvider;
        private readonly IMultiGameDataFilterStateProvider _multiGameDataFilterStateProvider;
        private readonly IMultiPracticeDataFilterStateProvider _multiPracticeDataFilterStateProvider;
        /// <summary>
        /// Used for two things only: its cache is cleared on a demo switch, and its logger sends
        /// the fingerprint after login.
        /// </summary>
        private readonly IDataService _dataProvider;
        /// <summary>
        /// Launched when edit mode turns on, initialized after each login, and given playlists by
        /// both video handlers.
        /// </summary>
        private readonly IEditorLauncher _editorLauncher;
        private readonly IGameStateProvider _gameStateProvider;
        private readonly IPracticeGameStateProvider _practiceGameStateProvider;
        private readonly Pelberia.Baseball.Core.Services.StateProvider.Localization.ILocalizationStateProvider _localizationStateProvider;
        private readonly IMultiGameStateProvider _multiGameStateProvider;
        private readonly IMultiPracticeStateProvider _multiPracticeStateProvider;
        /// <summary>
        /// Cleared on every login in OnLoggedIn, after the first navigation to the multi-game view.
        /// </summary>
        private readonly InMemoryCacheHandler _inMemoryCacheHandler;
        private readonly INotificationService _notificationService;
        private readonly IReportNotificationService _reportNotificationService;
        private readonly ISavedReportStateProvider _savedReportState;
        /// <summary>
        /// Used only for video cache deletion, both on window close and on a demo switch, through
        /// ClearVideoCacheOnCloseIfConfiguredAsync.
        /// </summary>
        private readonly IVideoFolderManagement _videoCacheManagement;
        private readonly IVideoPrerollService _prerollService;
        private readonly ISingleGameTelemetry _singleGameTelemetry;
        private readonly IVideoTelemetry _videoTelemetry;
        private readonly IDataPanelStateProvider _dataPanelStateProvider;

        /// <summary>
        /// Commands are stored as concrete fields so the class can call Execute on them directly,
        /// for example in GoToMultiGameView and in the editor failure path. Only the ICommand view
        /// is exposed publicly.
        /// </summary>
        private readonly ReactiveCommand<Unit> _showGameCommand;
        private readonly ReactiveCommand<Unit> _showPracticeCommand;
        private readonly ReactiveCommand<Unit> _showZoneSprayCommand;
        private readonly ReactiveCommand<Unit> _showMultiPracticeCommand;
        private readonly ReactiveCommand<Unit> _showDataPanelCommand;
        private readonly ReactiveCommand<Unit> _showSavedReportsCommand;
        private readonly ReactiveCommand<Unit> _logoutCommand;
        private readonly ReactiveCommand<Unit> _playbackCommand;
        private readonly ReactiveCommand<Unit> _editCommand;
        private readonly ReactiveCommand<Unit> _compareVideosCommand;
        private readonly ReactiveCommand<Unit> _openSettingsCommand;
        private readonly ReactiveCommand<Unit> _showAboutCommand;
        private readonly ReactiveCommand<Unit> _goToHelpCommand;
        private readonly ReactiveCommand<Unit> _openVideoGuidesCommand;
        private readonly ReactiveCommand<Unit> _openUploadScheduleCommand;
        private readonly ReactiveCommand<Unit> _openAccountManagementCommand;
        /// <summary>
        /// Unlike the fields above, this is a plain ReactiveUI command with no can-execute stream,
        /// so it is always enabled.
        /// </summary>
        private readonly ICommand _checkForUpdatesCommand;
        /// <summary>
        /// Navigation stack shared with the view layer. Navigate(IRootViewModel) moves an existing
        /// entry to the top instead of pushing it again, so each view model instance appears at
        /// most once and the last entry is the current page.
        /// </summary>
        private readonly RoutingState _router;
        /// <summary>
        /// Passed as the send-source argument in the structured log written after a playlist
        /// reaches the editor.
        /// </summary>
        private const string ClientAppViewString = "Client App View";

        /// <summary>
        /// Angle names pre-selected in the editor. GetCurrentAngle(assets) also compares them
        /// against real asset angle names, and RemoveNoVideoAssets compares the current angle
        /// against the first one.
        /// </summary>
        private const string DefaultPitchCurrentAngleString = "As Logged";
        private const string DefaultPickoffCurrentAngleString = "Broadcast";
        /// <summary>
        /// Built once per process. The menu commands pick the baseball or softball variant at
        /// execution time from IsBaseball.
        /// </summary>
        private static readonly string BaseballUploadScheduleUrl = new UriBuilder("https", "baseball-web.vendor.example").ToString();
        private static readonly string SoftballUploadScheduleUrl = new UriBuilder("https", "softball-web.vendor.example").ToString();
        private static readonly string BaseballAccountManagementUrl = new UriBuilder("https", "accounts.vendor.example/baseball-accounts/Sport/Baseball/web/Admin/UserMgt.aspx").ToString();
        private static readonly string SoftballAccountManagementUrl = new UriBuilder("https", "accounts.vendor.example/softball-accounts/Sport/Pages/web/Admin/UserMgt.aspx").ToString();
        private static readonly string VideoGuidesUrl = new UriBuilder("https", "www.youtube.com/@VendorVideoGuides").ToString();
        private static readonly string SupportUrl = new UriBuilder("https", "support.vendor.example").ToString();

        #endregion Private fields

        #region Fields

        /// <summary>
        /// Set by ShowAboutCommand and cleared by CloseAboutCommand or by CloseDialogs when an
        /// access token expires.
        /// </summary>
        [Reactive]
        public partial bool IsOpenAbout { get; private set; }

        /// <summary>
        /// Set when an editor launch fails with the install error message.
        /// CloseEditorDownloadMessageBoxControlCommand clears it.
        /// </summary>
        [Reactive]
        public partial bool IsEditorDownloadOpened { get; private set; }

        /// <summary>
        /// Mirrors every value pushed by the report notification service's count stream.
        /// </summary>
        [Reactive]
        public partial int NewReportsCount { get; private set; }

        /// <summary>
        /// Set at the start of OnClosingAsync and never reset.
        /// ClearVideoCacheOnCloseIfConfiguredAsync reads it to choose the app-close busy label.
        /// </summary>
        [Reactive]
        public partial bool IsClosing { get; private set; }

        /// <summary>
        /// IsInEditMode, IsPlayerBackMode and IsCompareVideos are written only through
        /// SetInEditModeOrCompareVideosButtons, so exactly one of them is true after any call. A
        /// true IsInEditMode also triggers the editor-launch subscription in the constructor.
        /// </summary>
        [Reactive]
        public partial bool IsInEditMode { get; private set; }

        [Reactive]
        public partial bool IsPlayerBackMode { get; private set; }

        [Reactive]
        public partial bool IsCompareVideos { get; private set; }

        /// <summary>
        /// Each of these three flags is set true by its matching GetGoTo method. Only
        /// IsPitchSprayButton is set back to false, when Navigate targets the login view.
        /// </summary>
        [Reactive]
        public partial bool IsPitchSprayButton { get; private set; }

        [Reactive]
        public partial bool IsMultiPracticeButton { get; private set; }

        [Reactive]
        public partial bool IsReportsButton { get; private set; }

        /// <summary>
        /// Follows the user stream. It is true only when the current user exists and reports
        /// IsAdmin as true, and a demo switch clears it.
        /// </summary>
        [Reactive]
        public partial bool IsAdmin { get; private set; }

        /// <summary>
        /// Read live from configuration with no change notification, so bindings see its value at
        /// bind time.
        /// </summary>
        public bool IsBaseball => _configurationProvider.IsBaseball;

        /// <summary>
        /// Computed with no backing notification. The user stream and Navigate(IRootViewModel)
        /// therefore raise PropertyChanged for it explicitly. It is false on the saved-reports page
        /// and whenever no user is logged in.
        /// </summary>
        private bool IsEditorToggleVisible => IsLoggedIn && CurrentViewModel is not Persistence.SavedReportsViewModel;

        /// <summary>
        /// Written only by the user stream on the UI thread. HasPracticeAccess reads it.
        /// </summary>
        [Reactive] private partial User? CurrentUser { get; set; }

        /// <summary>
        /// Gates the game, multi-game, data panel, saved reports, settings and about commands. It
        /// is written by the user stream, by OnLoggedIn and by the demo reset.
        /// </summary>
        [Reactive] public partial bool IsLoggedIn { get; set; }

        /// <summary>
        /// Returns false when signed out. Otherwise it is the external-access check for the
        /// configured sport.
        /// </summary>
        public bool HasPracticeAccess
        {
            // The getter has no backing field and raises nothing itself. The practice commands
            // react to it only because the constructor raises its change whenever IsLoggedIn
            // changes.
            get
            {
                if (CurrentUser is null)
                {
                    return false;
                }

                // When IsBaseball is false the softball access check applies; otherwise the
                // baseball check applies. The result is returned as is.
                var isExternalWithoutPracticeAccess = !_configurationProvider.IsBaseball
                        ? CurrentUser.IsExternalWithSoftballAccess()
                        : CurrentUser.IsExternalWithBaseballAccess();

                return isExternalWithoutPracticeAccess;
            }
        }

        /// <summary>
        /// Follows the application state's Offline value. DistinctUntilChanged means repeated
        /// identical states do not re-raise it.
        /// </summary>
        [Reactive]
        public partial bool IsOffline { get; private set; }

        #endregion Fields

        #region ctor

        /// <summary>
        /// Builds the members that need no services. The public constructor chains here first, so
        /// the collections and router exist before any subscription touches them.
        /// </summary>
        private MainViewModel()
        {
            _router = new RoutingState();

            // Both compare sides start with empty playlist names. The demo reset clears the
            // dictionary entirely, so after a reset it holds no keys at all.
            PlayListNameDictionary = new Dictionary<VideoCompareMode, string>() {
                {VideoCompareMode.AddCompareToLeft, "" },
                {VideoCompareMode.AddCompareToRight, "" },
            };

            VideoAssetTypes = new LoadableCollectionEx<NamedModel<VideoAssetType>>(true);
            VideoPrerolls = new LoadableCollectionEx<NamedModel<TimeSpan>>(true);
            VideoCompareModes = new LoadableCollectionEx<NamedModel<VideoCompareMode>>(true);

            // The multi-game button starts highlighted before any navigation happens.
            IsPitchSprayButton = true;
        }

        public MainViewModel(
            IMainMenuStateProvider stateProvider,
            IApplicationController appController,
            INavigationStateProvider navigationStateProvider,
            ICacheViewModelConfiguration cacheConfiguration,
            ISavedReportStateProvider savedReportState,
            INotificationService notificationService,
            IMultiGameStateProvider multiGameStateProvider,
            IMultiPracticeStateProvider multiPracticeStateProvider,
            IGameStateProvider gameStateProvider,
            IPracticeGameStateProvider practiceGameStateProvider,
            IEditorLauncher editorLauncher,
            IConfigurationProvider configurationProvider,
            ILocalizationService localizationService,
            Pelberia.Baseball.Core.Services.StateProvider.Localization.ILocalizationStateProvider localizationStateProvider,
            IAppWindowService windowService,
            IMultiGameDataFilterStateProvider multiGameDataFilterStateProvider,
            IMultiPracticeDataFilterStateProvider multiPracticeDataFilterStateProvider,
            IDataService dataProvider,
            InMemoryCacheHandler inMemoryCacheHandler,
            IVideoPrerollService prerollService,
            IReportNotificationService reportNotificationService,
            IVideoFolderManagement videoCacheManagement,
            IApplicationUpdateService applicationUpdateService,
            ISingleGameTelemetry singleGameTelemetry,
            IVideoTelemetry videoTelemetry,
            IDataPanelStateProvider dataPanelStateProvider) : this()
        {
            // Each check throws ArgumentNullException before any field is assigned or any
            // subscription is created.
            ArgumentNullException.ThrowIfNull(stateProvider);
            ArgumentNullException.ThrowIfNull(dataProvider);
            ArgumentNullException.ThrowIfNull(configurationProvider);
            ArgumentNullException.ThrowIfNull(appController);
            ArgumentNullException.ThrowIfNull(cacheConfiguration);
            ArgumentNullException.ThrowIfNull(notificationService);
            ArgumentNullException.ThrowIfNull(multiGameStateProvider);
            ArgumentNullException.ThrowIfNull(multiPracticeStateProvider);
            ArgumentNullException.ThrowIfNull(gameStateProvider);
            ArgumentNullException.ThrowIfNull(practiceGameStateProvider);
            ArgumentNullException.ThrowIfNull(editorLauncher);
            ArgumentNullException.ThrowIfNull(localizationStateProvider);
            ArgumentNullException.ThrowIfNull(multiGameDataFilterStateProvider);
            ArgumentNullException.ThrowIfNull(multiPracticeDataFilterStateProvider);
            ArgumentNullException.ThrowIfNull(windowService);
            ArgumentNullException.ThrowIfNull(savedReportState);
            ArgumentNullException.ThrowIfNull(inMemoryCacheHandler);
            ArgumentNullException.ThrowIfNull(prerollService);
            ArgumentNullException.ThrowIfNull(reportNotificationService);
            ArgumentNullException.ThrowIfNull(videoCacheManagement);
            ArgumentNullException.ThrowIfNull(applicationUpdateService);
            ArgumentNullException.ThrowIfNull(singleGameTelemetry);
            ArgumentNullException.ThrowIfNull(videoTelemetry);
            ArgumentNullException.ThrowIfNull(dataPanelStateProvider);

            // Fields are assigned before the subscriptions below, because several of those
            // pipelines and command bodies read them.
            _singleGameTelemetry = singleGameTelemetry;
            _videoTelemetry = videoTelemetry;
            _dataPanelStateProvider = dataPanelStateProvider;

            _dataProvider = dataProvider;
            _configurationProvider = configurationProvider;
            _appController = appController;
            _cacheConfiguration = cacheConfiguration;
            _notificationService = notificationService;
            _multiGameStateProvider = multiGameStateProvider;
            _multiPracticeStateProvider = multiPracticeStateProvider;
            _gameStateProvider = gameStateProvider;
            _practiceGameStateProvider = practiceGameStateProvider;
            _editorLauncher = editorLauncher;
            _localizationStateProvider = localizationStateProvider;
            _multiGameDataFilterStateProvider = multiGameDataFilterStateProvider;
            _multiPracticeDataFilterStateProvider = multiPracticeDataFilterStateProvider;
            _windowService = windowService;
            _savedReportState = savedReportState;
            _inMemoryCacheHandler = inMemoryCacheHandler;
            _prerollService = prerollService;
            _reportNotificationService = reportNotificationService;
            _videoCacheManagement = videoCacheManagement;

            // Both practice commands are enabled by HasPracticeAccess. Single practice goes
            // through NavigateAsync so its view model can run its one-time async initialization.
            _showPracticeCommand = ReactiveCommandFactory.Create(this.WhenAnyValue(vm => vm.HasPracticeAccess), async () => await NavigateAsync<Practice.IPracticeViewModel>());
            _showMultiPracticeCommand = ReactiveCommandFactory.Create(this.WhenAnyValue(vm => vm.HasPracticeAccess), GetGoToMultiPracticeViewModel);
            // These four commands are enabled while a user is logged in. The multi-game and data
            // panel variants also update their button flag and may cancel new filters first.
            _showGameCommand = ReactiveCommandFactory.Create(this.WhenAnyValue(vm => vm.IsLoggedIn), () => this.Navigate<Games.IGameViewModel>());
            _showZoneSprayCommand = ReactiveCommandFactory.Create(this.WhenAnyValue(vm => vm.IsLoggedIn), GetGoToMultiGameViewModel);
            _showDataPanelCommand = ReactiveCommandFactory.Create(this.WhenAnyValue(vm => vm.IsLoggedIn), GetGoToDataPanelViewModel);
            _showSavedReportsCommand = ReactiveCommandFactory.Create(this.WhenAnyValue(vm => vm.IsLoggedIn), () => this.Navigate<Persistence.ISavedReportsViewModel>());

            // When saved reports are loaded, the first report's filter mode picks the destination
            // view. First() throws InvalidOperationException if the batch is empty.
            savedReportState.LoadReports
                .Listen(this, (e) =>
                {
                    var reportModeTypes = e.First().DataFilterMode;

                    switch (reportModeTypes)
                    {
                        case DataFilterMode.MultiGame:
                            GetGoToMultiGameViewModel();
                            break;

                        case DataFilterMode.MultiPractice:
                            GetGoToMultiPracticeViewModel();
                            break;

                        // DataPanel and any other mode both open the data panel view.
                        case DataFilterMode.DataPanel:
                            GetGoToDataPanelViewModel();
                            break;

                        default:
                            GetGoToDataPanelViewModel();
                            break;
                    }
                })
                .DisposeWith(this);

            // Logout is enabled only while the application state is online. StartWith feeds the
            // current value, so the command's enabled state is correct before the first state
            // change arrives.
            _logoutCommand = ReactiveCommandOld.CreateAsyncTask(
              appController.State.Changed
                  .Select(x => x.New.Online)
                  .StartWith(appController.State.Current.Online)
                  .ObserveOnUI(),
              _ => this.LogoutWithConfirmation()
            );

            // Mirrors the logged-in user into CurrentUser, IsLoggedIn and IsAdmin on the UI
            // thread. StartWith seeds the current user. DistinctUntilChanged skips repeats of the
            // same user value, so the flags and the toggle-visibility notification fire only on a
            // real change.
            appController.State.Changed
                .Select(x => x.New.User)
                .StartWith(appController.State.Current.User)
                .DistinctUntilChanged()
                .ObserveOnUI()
                .Do(user => this.CurrentUser = user)
                .Do(user => this.IsLoggedIn = user is not null)
                .Do(user => this.IsAdmin = user?.IsAdmin == true)
                .Do(_ => this.RaisePropertyChanged(nameof(IsEditorToggleVisible)))
                .ReportErrorAndRetry()
                .Subscribe()
                .DisposeWith(this);

            MakeNavigationActions(navigationStateProvider);

            // Only user-change notifications whose new state has an expired access token reach
            // OnAccessTokenExpired, which runs on the main thread scheduler.
            appController.State.Changed
              .Where(x => x.Reason == ApplicationStateChangeReason.UserChanged && x.New.AccessTokenExpired)
              .ObserveOnUI()
              .SelectMany(_ => Observable.FromAsync(OnAccessTokenExpired, RxApp.MainThreadScheduler))
              .ReportErrorAndRetry()
              .Subscribe()
              .DisposeWith(this);

            // Every demo-mode switch triggers the full state reset in ResetOnDemoChangedAsync.
            appController.State.Changed
              .Where(x => x.Reason == ApplicationStateChangeReason.DemoChanged)
              .ObserveOnUI()
              .ReportErrorAndRetry()
              .SubscribeAsync(() => ResetOnDemoChangedAsync(navigationStateProvider));

            // The playback, edit and compare commands are each enabled only while their own mode
            // is off. Executing one switches all three flags to that mode and records the choice
            // as a top-bar video mode telemetry event.
            _playbackCommand = ReactiveCommandFactory.Create(
            this.WhenAnyValue(vm => vm.IsPlayerBackMode).Select(v => !v),
            () =>
            {
                SetInEditModeOrCompareVideosButtons(true, false, false);
                TrackVideoModeChanged("player");
            });

            _editCommand = ReactiveCommandFactory.Create(
            this.WhenAnyValue(vm => vm.IsInEditMode).Select(v => !v),
            () =>
            {
                SetInEditModeOrCompareVideosButtons(false, true, false);
                TrackVideoModeChanged("editor");
            });

            _compareVideosCommand = ReactiveCommandFactory.Create(
            this.WhenAnyValue(vm => vm.IsCompareVideos).Select(v => !v),
            () =>
            {
                SetInEditModeOrCompareVideosButtons(false, false, true);
                TrackVideoModeChanged("compare");
            });

            // Each menu link command records a telemetry action first and then opens the link in
            // the browser.
            _goToHelpCommand = ReactiveCommandFactory.Create(() =>
            {
                TrackHamburgerMenuAction("app.helpOpened", "User opened help");
                OpenInBrowser(SupportUrl);
            });

            _openVideoGuidesCommand = ReactiveCommandFactory.Create(() =>
            {
                TrackHamburgerMenuAction("app.videoGuidesOpened", "User opened video guides");
                OpenInBrowser(VideoGuidesUrl);
            });

            // The upload schedule and account management links depend on the configured sport.
            _openUploadScheduleCommand = ReactiveCommandFactory.Create(() =>
            {
                TrackHamburgerMenuAction("app.uploadScheduleOpened", "User opened upload schedule");
                OpenInBrowser(_configurationProvider.IsBaseball
                    ? BaseballUploadScheduleUrl
                    : SoftballUploadScheduleUrl);
            });

            _openAccountManagementCommand = ReactiveCommandFactory.Create(() =>
            {
                TrackHamburgerMenuAction("app.accountManagementOpened", "User opened account management");
                OpenInBrowser(_configurationProvider.IsBaseball
                    ? BaseballAccountManagementUrl
                    : SoftballAccountManagementUrl);
            });

            // The telemetry context records the configured default video quality, formatted by the
            // telemetry helper, at the moment settings are opened. The settings view itself is
            // reached by sending OpenSettings on the navigation bus.
            _openSettingsCommand = ReactiveCommandFactory.Create(this.WhenAnyValue(vm => vm.IsLoggedIn), () =>
            {
                TrackHamburgerMenuAction("app.settingsOpened", "User opened settings", $"open (vq: {UserActionTelemetryFormatters.FormatVideoQuality(_configurationProvider.DefaultVideoQuality)})");
                navigationStateProvider.OpenSettings.Send();
            });

            _showAboutCommand = ReactiveCommandFactory.Create(this.WhenAnyValue(vm => vm.IsLoggedIn), () =>
            {
                IsOpenAbout = true;
            });

            // userInitiated is true because this path runs only from the explicit menu action.
            _checkForUpdatesCommand = ReactiveUI.ReactiveCommand.CreateFromTask(() =>
                applicationUpdateService.CheckForUpdatesAsync(userInitiated: true));

            // HasPracticeAccess has no notification of its own. Raising it whenever IsLoggedIn
            // changes lets the practice commands re-evaluate their enabled state.
            this.WhenAnyValue(o => o.IsLoggedIn)
            .Subscribe(isLoggedIn => { this.RaisePropertyChanged(nameof(HasPracticeAccess)); })
            .DisposeWith(this);

            // Only transitions to true pass the filter, and ThrottleOnUISmall coalesces rapid
            // toggles before the editor is launched.
            this.WhenAnyValue(o => o.IsInEditMode)
                .Where(value => value)
                .ThrottleOnUISmall()
                .SubscribeAsync(async x =>
                {
                    try
                    {
                        // The status callback is deliberately empty here; progress is reported
                        // only when a playlist is sent.
                        await _editorLauncher.LaunchEditor((s) => { });
                    }
                    catch (Exception ex)
                    {
                        this.LogError("PelberiaData", ex);

                        // Any failure drops back to playback mode, which also clears IsInEditMode
                        // through SetInEditModeOrCompareVideosButtons.
                        _playbackCommand.Execute();

                        // Exact message equality decides between the download-editor prompt and a
                        // generic connection-failed dialog.
                        if (ex.Message == IntallEditorError)
                        {
                            DownloadEditorAppRequestMessage();
                        }
                        else
                        {
                            _ = await _notificationService.ShowCustomMessage(ConnectionFailed, ErrorHeader, MessageButtons.OK, MessageIcon.Error);
                        }
                    }
                });

            _reportNotificationService.NewReportsCountObservable
                .Subscribe(count => NewReportsCount = count)
                .DisposeWith(this);
            // InitLoad only registers each loader. The lists are filled when OnLoggedIn awaits
            // Load on each collection.
            VideoAssetTypes.InitLoad(_ => Task.FromResult(Games.MultiAngleVideoViewModel.BuildVideoAssetTypes(localizationService)));
            VideoPrerolls.InitLoad(_ => Task.FromResult(_prerollService.LocalizedPrerolls));
            VideoCompareModes.InitLoad(_ => Task.FromResult(Games.SideBySideVideoViewModel.BuildVideoCompareModesLocalize(localizationService)));

            var videoPrerollsSelected = GetVideoPrerollOrDefault();
            var videoAssetTypesSelected = GetVideoAssetTypeOrDefault();
            var videoCompareModeSelected = GetVideoCompareModesOrDefault();

            localizationStateProvider.CurrentCultureChanged.Listen(this, () =>
            {
                videoPrerollsSelected = VideoPrerolls.Selected;
                videoAssetTypesSelected = VideoAssetTypes.Selected;
                videoCompareModeSelected = VideoCompareModes.Selected;
            });
            // After every load, each selection is restored to the entry whose Model matches the
            // previous selection. Example: if the selected preroll Model was 3 seconds and the
            // reloaded list still has a 3-second entry, that new entry becomes Selected. If no
            // entry matches, the configured or service default is used.
            VideoPrerolls.Loaded.Subscribe(_ => VideoPrerolls.Selected = GetVideoPrerollOrDefault(VideoPrerolls.Selected));
            VideoAssetTypes.Loaded.Subscribe(_ => VideoAssetTypes.Selected = GetVideoAssetTypeOrDefault(VideoAssetTypes.Selected));
            VideoCompareModes.Loaded.Subscribe(_ => VideoCompareModes.Selected = GetVideoCompareModesOrDefault(VideoCompareModes.Selected));

            // Every compare-mode selection change is published on the navigation bus for the video
            // views.
            VideoCompareModes.SelectedChanged.Subscribe(selected =>
            {
                navigationStateProvider.VideoCompareModeState.Send(selected);
            });

            CloseAboutCommand = ReactiveCommandFactory.Create(() =>
            {
                IsOpenAbout = false;
            });

            CloseEditorDownloadMessageBoxControlCommand = ReactiveCommandFactory.Create(() =>
            {
                IsEditorDownloadOpened = false;
            });

            OpenDownloadEditorLinkCommand = ReactiveCommandFactory.Create(DownloadTheEditorApp);

            // Opening release notes from the menu uses the release-notes title.
            // ShowReleaseNotesIfNeeded uses the update title instead.
            ShowReleaseNotesCommand = ReactiveCommandFactory.Create(() =>
            {
                TrackHamburgerMenuAction("app.releaseNotesOpened", "User opened release notes");
                ReleaseNotesViewModel.Title = Master.ReleaseNotes;
                ReleaseNotesViewModel.IsVisible = true;
            });
            // Created after the command above. That is fine because the command's lambda reads
            // ReleaseNotesViewModel only when it executes.
            ReleaseNotesViewModel = new ReleaseNotesViewModel(_configurationProvider, _localizationStateProvider);

            // The window starts in playback mode before any login takes place.
            SetInEditModeOrCompareVideosButtons(true, false, false);
            MakeLogoutObservable();
            MakeOfflineObservable();

            // The login page is the first entry on the router stack. The returned view model is
            // not needed.
            _ = this.Navigate<ILoginViewModel>();
        }

        /// <summary>
        /// Handles each LoggedIn emission by running OnLoggedIn on the main thread scheduler.
        /// Because Do follows SelectMany over FromAsync, the editor launcher is initialized only
        /// after OnLoggedIn completes.
        /// </summary>
        private void MakeLogoutObservable()
        {
            _appController.State.LoggedIn
                .ObserveOnUI()
                .SelectMany(_ => Observable.FromAsync(OnLoggedIn, RxApp.MainThreadScheduler))
                .Do(_ => _editorLauncher.Initialize())
                .ReportErrorAndRetry()
                .Subscribe()
                .DisposeWith(this);
        }

        /// <summary>
        /// Seeded with the current Offline value so IsOffline is correct before the first state
        /// change arrives.
        /// </summary>
        private void MakeOfflineObservable()
        {
            _appController.State.Changed
              .Select(x => x.New.Offline)
              .StartWith(_appController.State.Current.Offline)
              .DistinctUntilChanged()
              .ObserveOnUI()
              .Subscribe(offline => IsOffline = offline)
              .DisposeWith(this);
        }

        /// <summary>
        /// Subscribes the navigation bus messages that this window handles. All subscriptions are
        /// tied to this view model's lifetime through Listen(this, ...) and DisposeWith.
        /// </summary>
        private void MakeNavigationActions(INavigationStateProvider navigationStateProvider)
        {
            navigationStateProvider.GoToAtBatVideo
                .Listen(this, GoToAtBatVideo)
                .DisposeWith(this);

            navigationStateProvider.GoToDataPanelVideo
                .Listen(this, GoToDataPanelVideo)
                .DisposeWith(this);

            navigationStateProvider.ReturnToPreviousView
                .Listen(this, ReturnToPreviousView)
                .DisposeWith(this);

            // Opening the side-by-side or multi-angle view switches the mode flags directly.
            // Unlike the top-bar commands, this path records no telemetry.
            navigationStateProvider.OpenSideBySidePlayView
                .Listen(this, (_) => SetInEditModeOrCompareVideosButtons(false, false, true))
                .DisposeWith(this);

            navigationStateProvider.OpenMultiangleVideoView
                .Listen(this, (_) => SetInEditModeOrCompareVideosButtons(true, false, false))
                .DisposeWith(this);

            // InSideBySideMode is computed from the provider, so any video mode change re-raises
            // it.
            _multiGameStateProvider.CurrentVideoMode
                .Listen(this, (mode) => this.RaisePropertyChanged(nameof(InSideBySideMode)))
                .DisposeWith(this);

            // The hop to the thread pool and back to the UI defers the navigation instead of
            // running it inside the Send call that raised it. Only switches sent from now on count:
            // the bus's latest value (empty before any switch) would leave the login screen at start.
            navigationStateProvider.SwitchToMultiGame.AsObservable(this, includeLatest: false)
                .ObserveOnThreadPool()
                .ObserveOnUI()
                .Subscribe((_) => GoToMultiGameView())
                .DisposeWith(this);

            navigationStateProvider.SwitchToDataPanel.AsObservable(this, includeLatest: false)
                .ObserveOnThreadPool()
                .ObserveOnUI()
                .Subscribe((_) => GoToDataPanelView())
                .DisposeWith(this);
        }

        /// <summary>
        /// Returns to the login page and clears the user flags, then empties all per-session state
        /// in the providers, the data cache and the playlist names. Finally it restores the default
        /// compare mode and playback mode and clears the video cache if configured.
        /// </summary>
        private async Task ResetOnDemoChangedAsync(INavigationStateProvider navigationStateProvider)
        {
            Navigate<ILoginViewModel>();
            IsLoggedIn = false;
            IsAdmin = false;

            // The report dictionaries are cleared in place, then selections and saved orderings
            // are reset. The same sequence is applied to the multi-game provider and to the
            // multi-practice provider.
            _multiGameStateProvider.ReportsWithSelectedChart.GetCurrentOrDefault().Clear();
            _multiGameStateProvider.SelectedReport.Send(null);
            _multiGameStateProvider.CurrentVideoMode.Send(VideoMode.None);
            _multiGameStateProvider.MultiplePlayersSavedOrdering.Send(default(SavedMultiplePlayersColumnsOrdering));
            _multiGameStateProvider.PrevSelectedReport.Send(null);

            _multiPracticeStateProvider.ReportsWithSelectedChart.GetCurrentOrDefault().Clear();
            _multiPracticeStateProvider.SelectedReport.Send(null);
            _multiPracticeStateProvider.CurrentVideoMode.Send(VideoMode.None);
            _multiPracticeStateProvider.MultiplePlayersSavedOrdering.Send(default(SavedMultiplePlayersColumnsOrdering));
            _multiPracticeStateProvider.PrevSelectedReport.Send(null);

            // Resets the saved-reports ordering to its default value.
            _savedReportState.SavedReportsOrdering = default(SavedReportsOrderingAndTab);

            // Clears the single-game selection state and returns the at-bat details tab index to 0
            // and the pickoff display to off.
            _gameStateProvider.Game.Send(null);
            _gameStateProvider.SelectedGame.Send(null);
            _gameStateProvider.SelectedAtBat.Send(null);
            _gameStateProvider.SelectedAtBats.Send(null);
            _gameStateProvider.SelectedInningHalves.Send(null);
            _gameStateProvider.SelectedInningHalf.Send(null);
            _gameStateProvider.SelectedPitchViewModelWrapper.Send(null);
            _gameStateProvider.AtBatDetailsTabStripType.Send(0);
            _gameStateProvider.DisplayPickoffAttempts.Send(false);
            _gameStateProvider.ExcludedGame.Send(null);

            // Clears the practice state. The practice provider has no SelectedGame or ExcludedGame
            // entries to clear.
            _practiceGameStateProvider.Game.Send(null);
            _practiceGameStateProvider.SelectedAtBat.Send(null);
            _practiceGameStateProvider.SelectedAtBats.Send(null);
            _practiceGameStateProvider.SelectedInningHalves.Send(null);
            _practiceGameStateProvider.SelectedInningHalf.Send(null);
            _practiceGameStateProvider.SelectedPitchViewModelWrapper.Send(null);
            _practiceGameStateProvider.AtBatDetailsTabStripType.Send(0);
            _practiceGameStateProvider.DisplayPickoffAttempts.Send(false);

            navigationStateProvider.SaveHorizontalPositionScrollTabs.Send(null);
            _dataProvider.ClearCache();
            PlayListNameDictionary.Clear();

            // Resets the game chooser's remembered state to the schedule source with Month set to
            // -1.
            Games.ChooseGameViewModel.LastState = new Games.ChooseGameViewModel.ChooseGameChangeLastState
            {
                DataSourceType = DataSourceType.Schedule,
                Month = -1,
            };

            // Restores the compare-mode selection to the entry whose Model is the side-by-side
            // view's default compare mode.
            VideoCompareModes.Selected = VideoCompareModes.FirstOrFirstOrDefault(f => f.Model == Games.SideBySideVideoViewModel.DefaultCompareMode);

            SetInEditModeOrCompareVideosButtons(true, false, false);

            // IsClosing is still false here, so any deletion shows the general clearing label
            // rather than the app-close one.
            await ClearVideoCacheOnCloseIfConfiguredAsync();
        }

        #endregion ctor

        #region Properties
        /// <summary>
        /// Playlist names for each compare side. Both keys are seeded with empty strings until the
        /// demo reset clears the dictionary.
        /// </summary>
        public Dictionary<VideoCompareMode, string> PlayListNameDictionary { get; }

        /// <summary>
        /// Options for the video dropdowns. PreprocessBeforeEditor and the compare calls read their
        /// Selected entries.
        /// </summary>
        public ILoadableCollectionEx<NamedModel<VideoAssetType>> VideoAssetTypes { get; }
        public ILoadableCollectionEx<NamedModel<TimeSpan>> VideoPrerolls { get; }
        public ILoadableCollectionEx<NamedModel<VideoCompareMode>> VideoCompareModes { get; }
        #endregion Properties

        #region Navigation

        public RoutingState Router => _router;
        /// <summary>
        /// Public ICommand views of the private command fields, for binding.
        /// </summary>
        public ICommand ShowGameCommand => _showGameCommand;
        public ICommand ShowPracticeCommand => _showPracticeCommand;
        public ICommand ShowMultiPracticeCommand => _showMultiPracticeCommand;
        public ICommand ShowPitchSprayCommand => _showZoneSprayCommand;
        public ICommand ShowDataPanelCommand => _showDataPanelCommand;
        public ICommand ShowSavedReportsCommand => _showSavedReportsCommand;
        public ICommand LogOutCommand => _logoutCommand;
        public ICommand PlaybackCommand => _playbackCommand;
        public ICommand EditCommand => _editCommand;
        public ICommand CompareVideosCommand => _compareVideosCommand;
        public ICommand OpenSettingsCommand => _openSettingsCommand;
        public ICommand GoToHelpCommand => _goToHelpCommand;
        public ICommand ShowAboutCommand => _showAboutCommand;
        public ICommand OpenVideoGuidesCommand => _openVideoGuidesCommand;
        public ICommand OpenUploadScheduleCommand => _openUploadScheduleCommand;
        public ICommand OpenAccountManagementCommand => _openAccountManagementCommand;
        public ICommand CheckForUpdatesCommand => _checkForUpdatesCommand;
        public ICommand CloseAboutCommand { get; }
        public ICommand CloseEditorDownloadMessageBoxControlCommand { get; }
        public ICommand OpenDownloadEditorLinkCommand { get; }
        public IReactiveCommand ShowReleaseNotesCommand { get; }
        public ReleaseNotesViewModel ReleaseNotesViewModel { get; }

        /// <summary>
        /// Top of the router stack. RoutingState returns null when the stack is empty, and the cast
        /// fails if the top entry is not an IRootViewModel.
        /// </summary>
        public IRootViewModel CurrentViewModel => (IRootViewModel)_router.GetCurrentViewModel();

        /// <summary>
        /// True only while the multi-game provider's current video mode is SideBySide. The
        /// multi-practice provider's mode is not consulted.
        /// </summary>
        public bool InSideBySideMode => _multiGameStateProvider.CurrentVideoMode.GetCurrentOrDefault() == VideoMode.SideBySide;

        /// <summary>
        /// Hides release notes and the about panel. OnAccessTokenExpired calls it before showing
        /// its message.
        /// </summary>
        private void CloseDialogs()
        {
            this.ReleaseNotesViewModel.IsVisible = false;
            this.IsOpenAbout = false;
        }

        /// <summary>
        /// Asks for confirmation only when some multi-game or multi-practice report is dirty. Only
        /// an explicit yes returns true; a no or a dismissed dialog (null) keeps the window open.
        /// </summary>
        public async Task<bool> CanCloseWindowAsync()
        {
            if (AnyDirtyReport())
            {
                bool? confirm = await _notificationService.ShowCustomMessage(Master.NotSavedWarning, Master.Warning, MessageButtons.YesNo, MessageIcon.Warning, [Master.Exit, null]);

                return confirm.HasValue && confirm.Value;
            }

            return true;
        }

        /// <summary>
        /// Sets IsClosing before saving the window state and clearing the cache, so the busy label
        /// shown during deletion is the app-close one.
        /// </summary>
        public async Task OnClosingAsync(IWindowWrapper windowWrapper)
        {
            IsClosing = true;

            _windowService.SaveWindowState(windowWrapper);

            await ClearVideoCacheOnCloseIfConfiguredAsync();
        }

        /// <summary>
        /// Decides what to do from the cleanup currently running and the ClearVideoCacheOnClose
        /// setting. A running All cleanup is awaited and nothing more is done. A running Files
        /// cleanup with the setting off is also awaited and nothing more is done. Otherwise, with
        /// the setting off, the method returns at once. With the setting on, a full deletion runs.
        /// </summary>
        private async Task ClearVideoCacheOnCloseIfConfiguredAsync()
        {
            DeleteVideoCacheMode currentMode = _videoCacheManagement.CurrentlyRunningCleanupMode;

            // Await any currently running cleanup before deciding whether to run it again at close.
            if (currentMode == DeleteVideoCacheMode.All || (currentMode == DeleteVideoCacheMode.Files && !_configurationProvider.ClearVideoCacheOnClose))
            {
                using (MakeBusy(BusyIndicator.ClearingVideoCacheAppClose))
                {
                    await _videoCacheManagement.AwaitRemovalAsync();
                }

                return;
            }

            // Reached when no cleanup needs awaiting. Example: with no cleanup running and the
            // setting off, nothing is deleted.
            if (!_configurationProvider.ClearVideoCacheOnClose)
            {
                return;
            }

            // Login stays disabled until the method exits, including when the deletion throws,
            // because the using declaration disposes at the end of the method.
            using var disableLogin = _appController.DisableLogin();

            try
            {
                using (MakeBusy(IsClosing
                    ? BusyIndicator.ClearingVideoCacheAppClose
                    : BusyIndicator.ClearingVideoCache))
                {
                    await _videoCacheManagement.DeleteVideoFilesAsync(DeleteVideoCacheMode.All);
                }
            }
            catch (Exception e)
            {
                // A failed deletion is logged and swallowed, so closing the window or the demo
                // reset still finishes.
                this.LogError("Program", e, "ClearVideoCacheOnClose failed.");
            }
        }

        #endregion Navigation

        #region Editor

        /// <summary>
        /// Only raises the flag; the view shows the download prompt from it.
        /// </summary>
        private void DownloadEditorAppRequestMessage() => IsEditorDownloadOpened = true;

        /// <summary>
        /// Opens the editor download link taken from configuration.
        /// </summary>
        private void DownloadTheEditorApp() => OpenInBrowser(_configurationProvider.DownloadEditorUrl);

        #endregion Editor

        #region Video

        /// <summary>
        /// The single writer of the three video mode flags. Callers pass exactly one true value.
        /// </summary>
        private void SetInEditModeOrCompareVideosButtons(bool isPlayerBackMode, bool isInEditMode, bool isCompareVideos)
        {
            IsPlayerBackMode = isPlayerBackMode;
            IsInEditMode = isInEditMode;
            IsCompareVideos = isCompareVideos;
        }

        /// <summary>
        /// The view area is resolved from the page showing when the mode changes, so the same mode
        /// switch is reported against different areas.
        /// </summary>
        private void TrackVideoModeChanged(string mode)
        {
            _singleGameTelemetry.TrackUserAction(new UserActionTelemetryContext
            {
                ActivityName = "app.videoModeChanged",
                Description = "User changed video mode in top bar",
                ActionContext = mode,
                ViewArea = ResolveCurrentViewArea(),
            });
        }

        /// <summary>
        /// ActionContext is optional and stays null for every menu action except settings.
        /// </summary>
        private void TrackHamburgerMenuAction(string activityName, string description, string? actionContext = null)
        {
            _singleGameTelemetry.TrackUserAction(new UserActionTelemetryContext
            {
                ActivityName = activityName,
                Description = description,
                ActionContext = actionContext,
                ViewArea = ResolveCurrentViewArea(),
            });
        }

        /// <summary>
        /// The video view is matched first, so its area comes from its view context mode rather
        /// than from its type. Any unmatched page, including login, yields null.
        /// </summary>
        private string? ResolveCurrentViewArea()
        {
            return CurrentViewModel switch
            {
                Games.VideoViewModel videoViewModel => MapVideoViewContextMode(videoViewModel.ViewContext.Mode),
                Games.IGameViewModel => "SingleGame",
                MultiGame.IMultiGameViewModel => "MultiGame",
                MultiGame.IMultiPracticeViewModel => "MultiPractice",
                Persistence.ISavedReportsViewModel => "SavedReports",
                DataPanel.MultiGameDataPanelViewModel => "Reports",
                Practice.IPracticeViewModel => "SinglePractice",
                _ => null
            };
        }

        /// <summary>
        /// The same table without the video view case. A null view model falls through to the
        /// discard arm and also yields null.
        /// </summary>
        private static string? ResolveMainTabArea(IRootViewModel viewModel)
        {
            return viewModel switch
            {
                Games.IGameViewModel => "SingleGame",
                MultiGame.IMultiGameViewModel => "MultiGame",
                MultiGame.IMultiPracticeViewModel => "MultiPractice",
                Persistence.ISavedReportsViewModel => "SavedReports",
                DataPanel.MultiGameDataPanelViewModel => "Reports",
                Practice.IPracticeViewModel => "SinglePractice",
                _ => null
            };
        }

        /// <summary>
        /// Emits a main-tab event only when a real tab switch happens. Leaving the video player is
        /// routed to TrackExitVideoPlayer instead. A destination without an area, an arrival from
        /// login, and a move within the same area all record nothing.
        /// </summary>
        private void TrackMainTabChangedIfApplicable(IRootViewModel nextViewModel, IRootViewModel? previousViewModel)
        {
            // Leaving the video player is reported as an exit from the player rather than a main tab change.
            if (previousViewModel is Games.VideoViewModel)
            {
                TrackExitVideoPlayer(nextViewModel);
                return;
            }

            var nextArea = ResolveMainTabArea(nextViewModel);
            if (nextArea is null)
            {
                return;
            }

            if (previousViewModel is ILoginViewModel)
            {
                // Navigating on login is initial setup, not an explicit tab selection.
                return;
            }

            // previousArea can be null, for example when the previous page has no mapped area. It
            // then differs from nextArea and the event is recorded.
            var previousArea = ResolveMainTabArea(previousViewModel);
            if (previousArea == nextArea)
            {
                return;
            }

            // Region and view details are resolved from the data panel state, so the Reports tab
            // can carry its current report tab.
            var region = TelemetryViewContextHelper.ResolveMainTabActionContext(nextArea, _dataPanelStateProvider);
            var viewDetails = TelemetryViewContextHelper.ResolveMainTabViewDetails(nextArea, _dataPanelStateProvider);

            // Update the static context before firing the tab event.
            TelemetryViewContextHelper.ApplyMainTabContext(nextArea, viewDetails);

            // The event goes through the single-game telemetry service whatever the destination
            // tab is.
            _singleGameTelemetry.TrackUserAction(new UserActionTelemetryContext
            {
                ActivityName = "app.mainTabChanged",
                Description = "User changed main tab",
                ActionContext = region,
                ViewArea = nextArea,
            });
        }

        /// <summary>
        /// Carries navigation context from the video viewer back to a regular view.
        /// region = destination tab; viewDetails = active tab on tabbed destinations.
        /// Context is updated before the event so it doesn't carry stale viewer state.
        /// </summary>
        private void TrackExitVideoPlayer(IRootViewModel destinationViewModel)
        {
            // A destination with no tab area, such as the login page, records no exit event and
            // leaves the video context as it is.
            var nextArea = ResolveMainTabArea(destinationViewModel);
            if (nextArea is null)
            {
                return;
            }

            var region = TelemetryViewContextHelper.ResolveMainTabActionContext(nextArea, _dataPanelStateProvider);
            var viewDetails = TelemetryViewContextHelper.ResolveMainTabViewDetails(nextArea, _dataPanelStateProvider);

            TelemetryViewContextHelper.ApplyMainTabContext(nextArea, viewDetails);

            _singleGameTelemetry.TrackUserAction(new UserActionTelemetryContext
            {
                ActivityName = "app.exitVideoPlayer",
                Description = "User exited video player",
                ActionContext = region,
                ViewArea = nextArea,
            });

            // Cleared after the exit event so later video events do not carry the viewer's stale
            // context.
            _videoTelemetry.ClearVideoContext();
        }

        /// <summary>
        /// Unknown and any other mode map to null, which leaves ViewArea unset on the event.
        /// </summary>
        private static string? MapVideoViewContextMode(Games.VideoViewContextMode mode)
        {
            return mode switch
            {
                Games.VideoViewContextMode.SingleGame => "SingleGame",
                Games.VideoViewContextMode.Practice => "SinglePractice",
                Games.VideoViewContextMode.MultiGame => "MultiGame",
                Games.VideoViewContextMode.Reports => "Reports",
                Games.VideoViewContextMode.MultiPractice => "MultiPractice",
                _ => null
            };
        }

        /// <summary>
        /// Resolves the video viewer context mode for Send to Editor tracking.
        /// Prefers the VideoViewModel's ViewContext (set by the entry view before
        /// navigation), falling back to the current source view model.
        /// </summary>
        private Games.VideoViewContextMode ResolveVideoViewContextMode()
        {
            // Used only when the video view's context was stamped with a known mode; an Unknown
            // context falls through to the type-based table.
            if (CurrentViewModel is Games.VideoViewModel videoVm
                && videoVm.ViewContext.Mode != Games.VideoViewContextMode.Unknown)
            {
                return videoVm.ViewContext.Mode;
            }

            return CurrentViewModel switch
            {
                Games.IGameViewModel => Games.VideoViewContextMode.SingleGame,
                Practice.IPracticeViewModel => Games.VideoViewContextMode.Practice,
                MultiGame.IMultiGameViewModel => Games.VideoViewContextMode.MultiGame,
                DataPanel.MultiGameDataPanelViewModel => Games.VideoViewContextMode.Reports,
                MultiGame.IMultiPracticeViewModel => Games.VideoViewContextMode.MultiPractice,
                _ => Games.VideoViewContextMode.Unknown
            };
        }

        /// <summary>
        /// Tracks sending video to the editor from the main window.
        /// </summary>
        private void TrackSendToEditorFromMain(string? angle = null)
        {
            // No event is sent when neither the video view nor the current page gives a known
            // mode.
            var mode = ResolveVideoViewContextMode();
            if (mode == Games.VideoViewContextMode.Unknown)
            {
                return;
            }

            // The view area also depends on whether compare mode is active.
            var viewArea = VideoTelemetryValues.ResolveVideoPlayerViewArea(mode, this.IsCompareVideos);

            _videoTelemetry.TrackUserAction(
                activityName: "app.videoSendToEditor",
                description: "User sent video to editor from main view",
                actionContext: angle,
                viewArea: viewArea);
        }

        /// <summary>
        /// True only when the single-game view is on top of the router stack.
        /// </summary>
        private bool IsSingleGameActive => _router.NavigationStack.LastOrDefault() is Games.IGameViewModel;

        /// <summary>
        /// Also true whenever a practice game is loaded, even if the practice view is not on top.
        /// GoToAtBatVideo checks single game first, so single game wins when both are true.
        /// </summary>
        private bool IsSinglePracticeActive => _router.NavigationStack.LastOrDefault() is Practice.IPracticeViewModel || _practiceGameStateProvider.Game.GetCurrentOrDefault() is not null;

        /// <summary>
        /// No ViewArea is set, unlike the practice variant below.
        /// </summary>
        private void TrackSingleGamePlayClicked(string? playContext)
        {
            _singleGameTelemetry.TrackUserAction(new UserActionTelemetryContext
            {
                ActivityName = "playClicked",
                Description = "User clicked play in single game view",
                ActionContext = playContext,
            });
        }

        /// <summary>
        /// Same shape as <see cref="TrackSingleGamePlayClicked"/> for practice, with an
        /// explicit ViewArea.
        /// </summary>
        private void TrackSinglePracticePlayClicked(string? playContext)
        {
            _singleGameTelemetry.TrackUserAction(new UserActionTelemetryContext
            {
                ActivityName = "playClicked",
                Description = "User clicked play in single practice view",
                ActionContext = playContext,
                ViewArea = "SinglePractice",
            });
        }

        /// <summary>
        /// Tracks a play click that originates from the Reports dashboard, including
        /// the selected report type and the active dashboard tab.
        /// </summary>
        private void TrackReportsPlayClicked()
        {
            // Both values are read when the play click happens, so the event reflects the
            // dashboard as it is at that moment.
            var reportType = _dataPanelStateProvider.SelectedReportType.GetCurrentOrDefault();
            var activeTab = _dataPanelStateProvider.CurrentReportTabTelemetryName;

            var viewDetails = ReportsTelemetryHelper.FormatVideoViewDetails(reportType, activeTab);
            TelemetryViewContextHelper.ApplyMainTabContext("Reports", viewDetails);

            var actionContext = ReportsTelemetryHelper.BuildPlayActionContext(_dataPanelStateProvider);

            // Sent through MultiEntityTelemetryBridge rather than the single-game telemetry
            // service used elsewhere in this class.
            MultiEntityTelemetryBridge.TrackUserAction(
                activityName: "playClicked",
                description: "User clicked play on report",
                actionContext: actionContext,
                viewArea: "Reports");
        }

        #endregion Video

        #region Navigation

        /// <summary>
        /// Each of the three GetGoTo methods follows the same order: set its button flag, cancel
        /// untouched new filters, then navigate. Cancelling before navigation means the destination
        /// does not receive a never-edited new filter.
        /// </summary>
        private void GetGoToDataPanelViewModel()
        {
            IsReportsButton = true;

            CancelFilterIfNewDataFilter();

            this.Navigate<DataPanel.MultiGameDataPanelViewModel>();
        }

        private void GetGoToMultiGameViewModel()
        {
            IsPitchSprayButton = true;

            CancelFilterIfNewDataFilter();

            this.Navigate<MultiGame.IMultiGameViewModel>();
        }

        private void GetGoToMultiPracticeViewModel()
        {
            IsMultiPracticeButton = true;

            CancelFilterIfNewDataFilter();

            this.Navigate<MultiGame.IMultiPracticeViewModel>();
        }

        private void CancelFilterIfNewDataFilter()
        {
            CancelFilters(
                (_multiGameStateProvider, _multiGameDataFilterStateProvider),
                (_multiPracticeStateProvider, _multiPracticeDataFilterStateProvider));
        }

        /// <summary>
        /// For each provider pair, a cancel is sent only when a report is selected and every
        /// chart's filter is still new. All returns true for an empty chart list, so a selected
        /// report with no charts is also cancelled.
        /// </summary>
        private static void CancelFilters(params (IMultiEntityStateProvider MultiState, IDataFilterStateProvider DataFilterState)[] stateProviders)
        {
            foreach (var (multiState, dataFilterState) in stateProviders)
            {
                var report = multiState.SelectedReport.GetCurrentOrDefault();
                if (report is not null && report.Charts.All(c => c.DataFilter.IsNew))
                {
                    dataFilterState.CancelFilter.Send(true);
                }
            }
        }

        /// <summary>
        /// Backs the logout command. Confirmation is asked only when a report is dirty.
        /// GetValueOrDefault turns a dismissed dialog into false, which aborts the logout.
        /// </summary>
        private async Task LogoutWithConfirmation()
        {
            if (AnyDirtyReport())
            {
                bool? confirm = await _notificationService.ShowCustomMessage(Master.NotSavedWarning, Master.Warning, MessageButtons.YesNo, MessageIcon.Warning, [Master.Logout, Master.Cancel]);

                if (!confirm.GetValueOrDefault())
                {
                    return;
                }
            }

            // The busy indicator covers only the logout call. The login page is shown after it
            // completes.
            using (MakeBusy(BusyIndicator.LoggingOut))
            {
                await _appController.Logout();
            }

            Navigate<ILoginViewModel>();
        }

        /// <summary>
        /// Checks the keys of both report dictionaries, multi-game first and then multi-practice.
        /// Any single dirty report makes the result true.
        /// </summary>
        private bool AnyDirtyReport()
        {
            var m = _multiGameStateProvider.ReportsWithSelectedChart.GetCurrentOrDefault();
            var p = _multiPracticeStateProvider.ReportsWithSelectedChart.GetCurrentOrDefault();

            return m.Concat(p).Select(pair => pair.Key).Any(report => report.IsDirty);
        }

        /// <summary>
        /// Instances come from the cache configuration, which works with the router, so revisiting
        /// a page can reuse an existing instance.
        /// </summary>
        private TViewModel? GetViewModel<TViewModel>() where TViewModel : IRootViewModel
            => _cacheConfiguration.GetViewModel<TViewModel>(_router);

        /// <summary>
        /// If the current page is already of the requested type, it is returned without navigating.
        /// With an empty stack, CurrentViewModel is null and GetType yields null;
        /// IsAssignableFrom(null) then returns false, so navigation proceeds.
        /// </summary>
        private TViewModel Navigate<TViewModel>() where TViewModel : IRootViewModel
        {
            if (typeof(TViewModel).IsAssignableFrom(CurrentViewModel?.GetType()))
            {
                return (TViewModel)CurrentViewModel!;
            }

            var viewModel = GetViewModel<TViewModel>();

            Navigate(viewModel);

            return viewModel;
        }

        /// <summary>
        /// Runs InitializeAsync at most once per instance, and only for view models that implement
        /// IInitializeAsync.
        /// </summary>
        private async Task<TViewModel> NavigateAsync<TViewModel>() where TViewModel : IRootViewModel
        {
            var viewModel = Navigate<TViewModel>();

            if (viewModel is IInitializeAsync initializeAsync && !initializeAsync.IsInitialized)
            {
                await initializeAsync.InitializeAsync();
            }

            return viewModel;
        }

        /// <summary>
        /// Performs every page change in a fixed order. The old page's OnNavigateTo runs first,
        /// then the stack is reordered or pushed and the minimum window size applied. The new
        /// page's OnNavigateFrom follows, then cache invalidation and telemetry. The
        /// PropertyChanged notifications come last, so bindings see the final state.
        /// </summary>
        private void Navigate(IRootViewModel nextViewModel)
        {
            // Going to login leaves IsPitchSprayButton false. Setting it true first guarantees
            // that a change notification fires at least once.
            if (nextViewModel is ILoginViewModel)
            {
                IsPitchSprayButton = true;
                IsPitchSprayButton = false;
            }

            var currentViewModel = CurrentViewModel;
            currentViewModel?.OnNavigateTo(nextViewModel);

            // An instance already on the stack is moved to the top instead of being pushed again.
            // Example: stack [Login, MultiGame, Video] with MultiGame as the target gives index 1
            // and newIndex 2, and the stack becomes [Login, Video, MultiGame].
            if (_router.NavigationStack.Contains(nextViewModel))
            {
                int index = _router.NavigationStack.IndexOf(nextViewModel);
                int newIndex = _router.NavigationStack.Count - 1;

                _router.NavigationStack.Move(index, newIndex);
            }
            else
            {
                _ = _router.Navigate.Execute(nextViewModel);
            }

            // The window's minimum size follows the page that is now current.
            _windowService.ChangeMinWindowSize(nextViewModel.MinWindowSize.Width, nextViewModel.MinWindowSize.Height);

            nextViewModel.OnNavigateFrom(currentViewModel);

            // Gets both the previous and the next page so the cache configuration can decide what
            // to drop.
            _cacheConfiguration.InvalidateViewModelCaches(_router, currentViewModel, nextViewModel);

            TrackMainTabChangedIfApplicable(nextViewModel, currentViewModel);

            // CurrentViewModel and IsEditorToggleVisible are computed, so both are raised by hand
            // after the stack changes.
            this.RaisePropertyChanged(nameof(CurrentViewModel));
            this.RaisePropertyChanged(nameof(IsEditorToggleVisible));
        }

        #endregion Navigation

        #region Login

        /// <summary>
        /// Runs for each LoggedIn emission. Release notes are decided before any navigation, and
        /// the multi-game view is the landing page.
        /// </summary>
        private async Task OnLoggedIn()
        {
            IsLoggedIn = true;

            ShowReleaseNotesIfNeeded();

            // Pre-load dropdown data before navigating so the views have data ready.
            await VideoAssetTypes.Load();
            await VideoPrerolls.Load();
            await VideoCompareModes.Load();
            IsPitchSprayButton = true;
            this.Navigate<MultiGame.IMultiGameViewModel>();

            // The in-memory cache is cleared after the landing navigation.
            _inMemoryCacheHandler.ClearCache();

            // A fingerprint failure is only logged as a warning, so login still completes.
            try
            {
                await _dataProvider.Logger.SendFingerprint();
            }
            catch (Exception ex)
            {
                this.LogWarning("Authentication", ex, "Failed to send fingerprint.");
            }
        }

        #endregion Login

        #region Video

        /// <summary>
        /// Keeps the entry whose Model equals the previous selection. With no previous selection,
        /// selected?.Model is null and matches nothing, so the entry for the configured default
        /// asset type is used.
        /// </summary>
        private NamedModel<VideoAssetType> GetVideoAssetTypeOrDefault(NamedModel<VideoAssetType>? selected = null)
        {
            return VideoAssetTypes.FirstOrDefault(s => s.Model == selected?.Model) ??
                VideoAssetTypes.FirstOrFirstOrDefault(x => x.Model == _configurationProvider.DefaultVideoAssetType);
        }

        /// <summary>
        /// Same fallback pattern as above, using the preroll service's default preroll.
        /// </summary>
        private NamedModel<TimeSpan> GetVideoPrerollOrDefault(NamedModel<TimeSpan>? selected = null)
        {
            return VideoPrerolls.FirstOrDefault(s => s.Model == selected?.Model) ??
                VideoPrerolls.FirstOrFirstOrDefault(x => x.Model == _prerollService.DefaultPreroll);
        }

        /// <summary>
        /// Same fallback pattern, using the side-by-side view's default compare mode.
        /// </summary>
        private NamedModel<VideoCompareMode> GetVideoCompareModesOrDefault(NamedModel<VideoCompareMode>? selected = null)
        {
            return VideoCompareModes.FirstOrDefault(f => f.Model == selected?.Model) ??
                VideoCompareModes.FirstOrFirstOrDefault(f => f.Model == Games.SideBySideVideoViewModel.DefaultCompareMode);
        }

        /// <summary>
        /// Keeps only assets of the selected asset type, optionally sorts them by game and order in
        /// game, and stamps each with the selected preroll. The service default is used when no
        /// preroll is selected. VideoAssetTypes.Selected is dereferenced without a null check, so
        /// an asset type must be selected first.
        /// </summary>
        private IEnumerable<VideoAsset> PreprocessBeforeEditor(IEnumerable<VideoAsset> assets, bool sort = false)
        {
            //Filter by selected Asset type and sort.
            var assetType = VideoAssetTypes.Selected.Model;
            var pre = VideoPrerolls.Selected?.Model ?? _prerollService.DefaultPreroll;

            var cameraAssets = assets.Where(p => p.AssetType == assetType);

            if (sort)
            {
                cameraAssets = cameraAssets.SortByGameAndOrderInGame();
            }

            // The collection expression materializes the result into a new collection, so the
            // returned sequence is not re-evaluated later.
            return [.. cameraAssets.Do(r => r.SetPreRollTime(pre))];
        }

        /// <summary>
        /// Handles at-bat video requests from the navigation bus; it is async void because it is a
        /// bus listener. Play-click telemetry comes first, then assets without valid video stop the
        /// request with a message. After that the current mode decides between sending to the
        /// editor, opening the player, or opening the compare view.
        /// </summary>
        private async void GoToAtBatVideo(IReadOnlyAtBatVideoEvent videoEvent, AtBatVideoOptions opt)
        {
            // Tracked before any state changes, even if LaunchEditorAndSendPlaylist
            // throws into the error path below.
            if (IsSingleGameActive)
            {
                TrackSingleGamePlayClicked("playAtBat");
            }
            else if (IsSinglePracticeActive)
            {
                TrackSinglePracticePlayClicked("playAtBat");
            }

            // Both an empty asset list and one that fails IsValidVideo show the no-video message
            // and stop.
            if (!videoEvent.Assets.Any() || !videoEvent.Assets.IsValidVideo())
            {
                await _notificationService.ShowCustomMessage(Pelberia.Baseball.Resources.Core.DataPanel.NoVideoAssets, "");
                return;
            }

            if (IsInEditMode)
            {
                try
                {
                    // Not sorted here, unlike the data panel path, so assets keep the event's
                    // order.
                    var videoAssets = PreprocessBeforeEditor(videoEvent.Assets).ToArray();
                    //From Pitch Spray go to editor requirement use as logged angle for event video
                    //Else use our default pitch event angle ("As Logged");
                    string currentAngle = videoEvent is IPitchEvent pitch
                        ? GetCurrentAngle(pitch) : DefaultPitchCurrentAngleString;

                    // May clear currentAngle to null when the helper reports that the "As Logged"
                    // angle no longer applies after empty assets are removed.
                    videoAssets = RemoveNoVideoAssets(videoAssets, ref currentAngle);

                    TrackSendToEditorFromMain(currentAngle);

                    // The busy state, the progress reporter and a one-second timer that re-reports
                    // progress all live until the playlist send completes or throws. They are then
                    // disposed in reverse order.
                    using (MakeBusy(BusyIndicator.SendingToEditor))
                    using (var progressReporter = new ProgressReporter(this))
                    using (Observable.Timer(DateTimeOffset.Now, TimeSpan.FromSeconds(1)).Subscribe(_ => progressReporter.Report()))
                    {
                        progressReporter.Report(BusyIndicator.SendingToEditor);

                        // Editor status messages can arrive off the UI thread, so each one is
                        // marshalled back before it reaches the progress reporter.
                        await _editorLauncher.LaunchEditorAndSendPlaylist(videoAssets,
                            (status) => EnsureInvokeOnUI(() => progressReporter.Report(status.Message)),
                            _configurationProvider.IsBaseball,
                            currentAngle);
                    }

                    // The structured log is written only when the multi-game filter provider has
                    // an applied filter.
                    var filter = _multiGameDataFilterStateProvider.FilterApplied.GetCurrentOrDefault();
                    if (filter is not null)
                    {
                        // Doubled braces in the interpolated strings produce literal placeholders
                        // such as {@teamId}, which the logger fills from the arguments that
                        // follow.
                        var logDetails =
                            $"Send Playlist to Editor: " +
                            $"Send Source: {{@SendSource}}, " +
                            $"TeamId: {{@teamId}}, " +
                            $"PlayerId: {{@playerId}}, " +
                            $"Current Angle: {{@Angle}}, " +
                            $"Video Asset Type Selected: {{@VideoAssetTypeSelected}}, " +
                            $"VideoPreroll selected: {{@VideoPrerollSelected}}";

                        this.LogInformation(LogAreaBaseballClient.SendPlaylistToEditor, logDetails,
                            ClientAppViewString,
                            filter.MainPlayerFilter?.TeamId.Id,
                            filter.MainPlayerFilter?.PlayerId.Id,
                            currentAngle,
                            VideoAssetTypes.Selected?.Model.ToString(),
                            $"{VideoPrerolls.Selected?.Model.ToString("ss")} sec");
                    }
                }
                catch (Exception ex)
                {
                    this.LogError("PelberiaData", ex);

                    // Exact message equality selects the download prompt; any other failure shows
                    // the connection-failed dialog. Unlike the constructor's edit-mode handler,
                    // this path does not switch back to playback.
                    if (ex.Message == IntallEditorError)
                    {
                        DownloadEditorAppRequestMessage();
                    }
                    else
                    {
                        _ = await _notificationService.ShowCustomMessage(ConnectionFailed, ErrorHeader, MessageButtons.OK, MessageIcon.Error);
                    }
                }
            }
            else if (IsPlayerBackMode)
            {
                // Navigates before loading, so the video view is already on top while the at-bat
                // loads under the busy indicator.
                using (MakeBusy(PleaseWait))
                {
                    var viewModel = GetViewModel<Games.VideoViewModel>();
                    Navigate(viewModel);

                    await viewModel.ShowVideoAtBatSingleGameAsync(
                        GetViewModel<Games.IMultiAngleVideoViewModel>(),
                        videoEvent,
                        opt.IsDataFilterActive,
                        opt.DisplayPickOffAttempts);
                }
            }

            // Checked separately from the branches above. The mode flags are exclusive, so at most
            // one path in this method runs. The compare view receives the selected compare mode
            // and the playlist name, or an empty string when none is given.
            if (IsCompareVideos)
            {
                var viewModel = GetViewModel<Games.VideoViewModel>();
                Navigate(viewModel);

                viewModel.VideoCompareAtBatSingleGame(
                    GetViewModel<Games.SideBySideVideoViewModel>(),
                    videoEvent,
                    VideoCompareModes.Selected.Model,
                    opt.IsDataFilterActive,
                    opt.DisplayPickOffAttempts,
                    opt.PlaylistName ?? string.Empty);
            }
        }

        /// <summary>
        /// Determines the "As Logged" / "Broadcast" angle to pre-select in the editor
        /// based on the pitch event type being played.
        /// </summary>
        private string? GetCurrentAngle(IPitchEvent pitch)
        {
            // Regular pitches and intentional walks use "As Logged". The three pickoff variants
            // use "Broadcast". Any other type falls back to "As Logged".
            return pitch.PitchEventType switch
            {
                PitchEventType.Pitch or
                PitchEventType.IntentionalWalk => DefaultPitchCurrentAngleString,

                PitchEventType.PickOff or
                PitchEventType.PickOffAttempt or
                PitchEventType.PickOffError => DefaultPickoffCurrentAngleString,

                _ => DefaultPitchCurrentAngleString,
            };
        }

        /// <summary>
        /// Determines the camera angle to pre-select in the editor from the asset list.
        /// Pairs with the single-pitch GetCurrentAngle above: that one picks a name based
        /// on the pitch type (e.g. "As Logged" for a regular pitch); this one picks a name
        /// based on what's actually in the assets list (favoring those two defaults if
        /// present, otherwise falling back to the first angle).
        /// </summary>
        internal static string? GetCurrentAngle(IEnumerable<VideoAsset> assets)
        {
            // Collects every angle name across all assets. Example: names {"Side", "Broadcast"}
            // return "Broadcast". Names {"Side"} return the first asset's first angle, "Side". An
            // empty asset list returns null.
            var names = new HashSet<string>(assets.SelectMany(x => x.AngleVideos.Select(s => s.Angle.Name)));

            if (names.Contains(DefaultPitchCurrentAngleString))
            {
                return DefaultPitchCurrentAngleString;
            }

            if (names.Contains(DefaultPickoffCurrentAngleString))
            {
                return DefaultPickoffCurrentAngleString;
            }

            return assets.FirstOrDefault()?.AngleVideos.FirstOrDefault()?.Angle.Name;
        }

        /// <summary>
        /// Handles data panel video requests. Reports-origin clicks are tracked first. Edit mode
        /// sends a sorted, filtered playlist to the editor; otherwise the practice context is
        /// stamped and the player or compare view is opened.
        /// </summary>
        private async void GoToDataPanelVideo(IEnumerable<VideoAsset> assets, IPitchEvent? selectedPitchEvent, ShowVideoOptions showVideoOptions)
        {
            if (showVideoOptions.OpenedFromReports)
            {
                TrackReportsPlayClicked();
            }

            if (IsInEditMode)
            {
                try
                {
                    // Lines practice sessions send all assets unfiltered and unsorted; every other
                    // case is filtered by asset type and sorted.
                    var videoAssets = showVideoOptions.PracticeType is (PracticeSessionType.Lines)
                        ? assets.ToArray()
                        : PreprocessBeforeEditor(assets, true).ToArray();

                    string? currentAngle = GetCurrentAngle(videoAssets);

                    videoAssets = RemoveNoVideoAssets(videoAssets, ref currentAngle);

                    TrackSendToEditorFromMain(currentAngle);

                    using (MakeBusy(BusyIndicator.SendingToEditor))
                    using (var progressReporter = new ProgressReporter(this))
                    using (Observable.Timer(DateTimeOffset.Now, TimeSpan.FromSeconds(1)).Subscribe(_ => progressReporter.Report()))
                    {
                        progressReporter.Report(BusyIndicator.SendingToEditor);

                        await _editorLauncher.LaunchEditorAndSendPlaylist(videoAssets,
                            (status) => EnsureInvokeOnUI(() => progressReporter.Report(status.Message)),
                            _configurationProvider.IsBaseball,
                            currentAngle);
                    }

                    var filter = _multiGameDataFilterStateProvider.FilterApplied.GetCurrentOrDefault();
                    if (filter is not null)
                    {
                        var logDetails =
                            $"Send Playlist to Editor: " +
                            $"Send Source: {{@SendSource}}, " +
                            $"TeamId: {{@teamId}}, " +
                            $"PlayerId: {{@playerId}}, " +
                            $"Current Angle: {{@Angle}}, " +
                            $"Video Asset Type Selected: {{@VideoAssetTypeSelected}}, " +
                            $"VideoPreroll selected: {{@VideoPrerollSelected}}";

                        this.LogInformation(LogAreaBaseballClient.SendPlaylistToEditor, logDetails,
                            ClientAppViewString,
                            filter.MainPlayerFilter?.TeamId.Id,
                            filter.MainPlayerFilter?.PlayerId.Id,
                            currentAngle,
                            VideoAssetTypes.Selected?.Model.ToString(),
                            $"{VideoPrerolls.Selected?.Model.ToString("ss")} sec");
                    }
                }
                catch (Exception ex)
                {
                    this.LogError("PelberiaData", ex);

                    if (ex.Message == IntallEditorError)
                    {
                        DownloadEditorAppRequestMessage();
                    }
                    else
                    {
                        _ = await _notificationService.ShowCustomMessage(ConnectionFailed, ErrorHeader, MessageButtons.OK, MessageIcon.Error);
                    }
                }
            }
            else
            {
                // The instance is fetched once and shared by the player and compare branches
                // below.
                var viewModel = GetViewModel<Games.VideoViewModel>()!;

                // Stamp the entry context before navigation so the video view sees
                // the view the user actually came from.
                if (showVideoOptions.GameType == Services.GameType.PracticeGame)
                {
                    viewModel.ViewContext.SetContext(
                        Games.VideoViewContextMode.Practice,
                        showVideoOptions.PracticeType);
                }

                // In player mode it navigates first and then awaits the playlist load.
                if (IsPlayerBackMode)
                {
                    Navigate(viewModel);
                    await viewModel.ShowVideoPlaylist(GetViewModel<Games.IMultiAngleVideoViewModel>()!, assets, selectedPitchEvent, showVideoOptions);
                }

                // Compare mode hands over the selected compare mode, the playlist name and the
                // pickoff or baserunner report flag. Unlike the player branch, this call is not
                // awaited.
                if (IsCompareVideos)
                {
                    Navigate(viewModel);

                    viewModel.VideoCompareSideBySide(GetViewModel<Games.SideBySideVideoViewModel>()!, assets, selectedPitchEvent,
                        VideoCompareModes.Selected.Model, showVideoOptions, showVideoOptions.PlaylistName, showVideoOptions.IsPickoffOrBaserunnersReport);
                }
            }
        }

        /// <summary>
        /// Returns to the most recent page that is not the video view. Example: stack [Login,
        /// MultiGame, Video] goes to MultiGame. If only video views are on the stack, nothing
        /// happens.
        /// </summary>
        private void ReturnToPreviousView()
        {
            var nextViewModel = (IRootViewModel)_router.NavigationStack
                .Where(sw => sw is not Games.VideoViewModel)
                .Reverse()
                .FirstOrDefault();

            if (nextViewModel is null)
                return;

            Navigate(nextViewModel);
        }

        /// <summary>
        /// Replaces the array with the helper's filtered result. currentAngle is set to null only
        /// when it was "As Logged" and the helper asked for it to be cleared; "Broadcast" and other
        /// angles are kept.
        /// </summary>
        private VideoAsset[] RemoveNoVideoAssets(VideoAsset[] videoAssets, ref string? currentAngle)
        {
            var (assets, needClearCurrentAngle) = videoAssets.RemoveNoVideoAssets();
            videoAssets = assets;

            if (currentAngle == DefaultPitchCurrentAngleString && needClearCurrentAngle)
            {
                currentAngle = null;
            }

            return videoAssets;
        }

        #endregion Video

        #region DataPanel

        /// <summary>
        /// Reached from the SwitchToMultiGame bus through the command, so the command's own
        /// behavior (button flag, filter cancel) applies.
        /// </summary>
        private void GoToMultiGameView() => _showZoneSprayCommand.Execute(null);

        /// <summary>
        /// Reached the same way from SwitchToDataPanel through the data panel command.
        /// </summary>
        private void GoToDataPanelView() => _showDataPanelCommand.Execute(null);

        #endregion DataPanel

        #region Authentication

        /// <summary>
        /// Dialogs are closed first so the authentication error is not shown over an open panel.
        /// </summary>
        private async Task OnAccessTokenExpired()
        {
            // Close any active dialog before restarting login process.
            CloseDialogs();

            _ = await _notificationService.ShowMessage(AccessTokenExpired, AuthenticationError);
        }

        #endregion Authentication

        #region Release notes

        /// <summary>
        /// On the first recorded run, the current version is stored and no notes are shown. Later,
        /// a different stored version is replaced and the notes open with the update title. An
        /// unchanged version does nothing.
        /// </summary>
        private void ShowReleaseNotesIfNeeded()
        {
            string lastAppRunVersion = _configurationProvider.LastAppRunVersion;
            string currentAppVersion = _configurationProvider.CurrentAppVersion;

            // We must update underlying version no matter what.
            if (string.IsNullOrEmpty(lastAppRunVersion))
            {
                _configurationProvider.LastAppRunVersion = currentAppVersion;

                return;
            }

            bool releaseBuildUpdated = lastAppRunVersion != currentAppVersion;

            if (releaseBuildUpdated)
            {
                _configurationProvider.LastAppRunVersion = currentAppVersion;

                ReleaseNotesViewModel.Title = Master.ApplicationUpdate;
                ReleaseNotesViewModel.IsVisible = true;
            }
        }

        #endregion Release notes

        #region Settings

        /// <summary>
        /// Passes true while the stored last-run version differs from the current one. That holds
        /// only until ShowReleaseNotesIfNeeded stores the current version at login.
        /// </summary>
        public void RestoreWindowState(IWindowWrapper windowWrapper)
            => _windowService.RestoreWindowState(windowWrapper, _configurationProvider.LastAppRunVersion != _configurationProvider.CurrentAppVersion);
        #endregion Settings
    }
}
