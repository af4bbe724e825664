/*
 * Backs the application's main menu by exposing commands for creating edits and folders, changing
 * sport, signing out, switching view modes, opening options, working with tagging templates,
 * following help links and reopening recent items. The constructor takes its services from three
 * brokers and the container. It builds every command through SetupCommands into _commands, then
 * subscribes to configuration, user-context, login and logout, sport-dialog, media-placement and
 * hotkey events. Each of those handlers re-raises the affected properties and calls
 * InvalidateCommands, so bound menu items re-query their can-execute state. IsEnabled stays false
 * until the user configuration raises Loaded. Initialize must supply the main window view model
 * before the folder-creation commands run.
 */
using System.Diagnostics;
using Pelberia.Client.Telemetry;
using System.Collections.ObjectModel;
using System.Windows.Input;
using Pelberia.Client.Security.Authentication;
using Pelberia.Client.Skia.Services;
using DynamicData;
using Pelberia.Editor.ViewModel.Abstract;
using Pelberia.Editor.ViewModel.Brokers;
using Pelberia.Editor.ViewModel.ViewModel.Main;
using Pelberia.Editor.Infrastructure.Composition;
using Pelberia.Editor.Infrastructure.Events;
using Pelberia.Editor.Infrastructure.Interfaces;
using Pelberia.Editor.Infrastructure.SourceManager.Mvvm.Services.LiveCapture;
using Pelberia.Editor.Model.Configuration;
using Pelberia.Editor.Model.Events;
using Pelberia.Editor.Model.Services.Interfaces;
using Pelberia.Editor.Mvvm;
using Pelberia.Editor.Services;
using Pelberia.Editor.Services.Interfaces;
using Pelberia.Editor.Services.Security;
using Pelberia.Data;
using Pelberia.Editor.ViewModel.Panels;
using Pelberia.Editor.ViewModel.Dialogs;
using Pelberia.Editor.ViewModel.Extensions;
using Pelberia.Editor.ViewModel.Interfaces;
using Pelberia.Editor.ViewModel.Resources;
using Pelberia.Editor.ViewModel.Telemetry;
using LanvaLix.Editor;
using System.ComponentModel;
using Constants = Pelberia.Editor.ViewModel.Constants;
using Pelberia.Editor.Model.Interfaces;
using ReactiveUI;

namespace Pelberia.Editor.ViewModel
{
    /// <summary>
    /// Registered with the app action service in the constructor, so hotkey-driven actions reach
    /// Execute below as well as the menu bindings.
    /// </summary>
    public class AppMenuViewModel : ReactiveObject, IAppActionTarget
    {
        private readonly IUserConfigurationService _userConfiguration;
        private readonly IAuthenticationService _authService;
        private readonly IScopeAccessProvider _scopeAccess;
        private readonly IEventManager _eventManager;
        private readonly IDispatcher _dispatcher;
        private readonly IUserContext _userContext;
        private readonly IDialogService _dialogService;
        private readonly ISettings _settings;
        private readonly IApplication _application;
        private readonly IMvvmManager _mvvmManager;
        private readonly ILiveCaptureStateService _liveCaptureStateService;
        private readonly IDependencyInjectionContainer _dependencyInjectionContainer;
        private readonly IAppActionService _appActionService;
        private readonly IOpenTaggingPaneService _openTaggingPaneService;
        private readonly IRecentlyOpenItemsService _recentlyOpenItemsService;
        private readonly IMediaPlayerPlacementService _mediaPlayerPlacementService;
        private readonly IMediaControlStateProvider _mediaControlStateProvider;
        /// <summary>
        /// Holds every command built by SetupCommands so InvalidateCommands can raise
        /// CanExecuteChanged on all of them in one pass; a command left out of this list would keep
        /// a stale enabled state.
        /// </summary>
        private readonly IList<IDelegateCommand> _commands;
        /// <summary>
        /// Settings key read by GetLastConfiguration to find the stored ConfigurationView.
        /// </summary>
        private static readonly string PersistenceKey = Pelberia.Editor.Model.Constants.Storage.ConfigurationView;

        /// <summary>
        /// Set only by Initialize and null before that; while null the zoom commands resolve to
        /// null and the folder-creation methods throw.
        /// </summary>
        private IMainWindowViewModel? _mainWindowViewModel;

        /// <summary>
        /// False until the user configuration raises Loaded. DoChangeSport and DoFileLogOut also
        /// clear it while their flows run, which disables almost every command at once.
        /// </summary>
        private bool _isEnabled;
        /// <summary>
        /// Mirrors SelectSportDialogEvent; while true, CanChangeSport and
        /// IsAuthenticatedWithDefaultSportSelected both return false.
        /// </summary>
        private bool _isSelectSportDialogOpen;
        /// <summary>
        /// These two flags mirror GeneralOptions. UpdateFromGeneralOptions overwrites them, and the
        /// toggle commands flip them before writing them back to the options.
        /// </summary>
        private bool _autoHidePlayerControlsForNonFullScreen;
        private bool _autoHidePlayerControlsForFullScreen;

        public IInfoDialogProvider InfoDialogProvider { get; }

        public IInfoBubbleProvider InfoBubbleProvider { get; }

        public SacsLoginViewModel SacsLoginViewModel { get; }

        public bool IsEnabled
        {
            get => _isEnabled;
            private set => this.RaiseAndSetIfChanged(ref _isEnabled, value);
        }

        public bool AutoHidePlayerControlsForNonFullScreen
        {
            get => _autoHidePlayerControlsForNonFullScreen;
            set => this.RaiseAndSetIfChanged(ref _autoHidePlayerControlsForNonFullScreen, value);
        }

        public bool AutoHidePlayerControlsForFullScreen
        {
            get => _autoHidePlayerControlsForFullScreen;
            set => this.RaiseAndSetIfChanged(ref _autoHidePlayerControlsForFullScreen, value);
        }

        /// <summary>
        /// Computed on every read, so it raises no change by itself; every handler that can change
        /// its inputs raises it explicitly.
        /// </summary>
        public bool IsFileChangeSportVisible => CanChangeSport();

        /// <summary>
        /// Also gates the TeamSite entry of HelpNavigateLink, so the link cannot run where it is
        /// hidden.
        /// </summary>
        public bool IsTeamSiteLinkVisible => _scopeAccess.Basketball;

        /// <summary>
        /// Always true, yet still raised on user-context load and option changes alongside the real
        /// permission checks.
        /// </summary>
        public bool HasShowFullGameSettingsPermission => true;

        /// <summary>
        /// Permission properties read scope access live on each get and notify nothing themselves;
        /// RaisePropertyChangedAndInvalidateCommands raises them together when options change.
        /// </summary>
        public bool HasManageSourceEditPermission => _scopeAccess.ManageSourceEdits;

        public bool HasSingleClipLoopPermission => _scopeAccess.SingleClipLoop;

        public bool HasCustomEditSequencerPermission => _scopeAccess.CustomEditSequencer;

        public bool HasSourceEditTimelinePermission => _scopeAccess.TeamSourceEditTimeline;

        public bool HasImportVideoPermission => _scopeAccess.ImportVideo;

        public bool HasLocalCapturePermission => _scopeAccess.LocalCapture;

        public bool HasCondensePlaybackPermission => _scopeAccess.CondensePlayback;

        public bool HasTaggingPermission => _scopeAccess.Tagging;

        #region commands

        public IDelegateCommand MenuEnabledCommand { get; private set; }
        public IDelegateCommand MenuEditEnabledCommand { get; private set; }

        public IDelegateCommand FileCreateCustomEditsFolderCommand { get; private set; }

        public IDelegateCommand FileCreateSourceEditsFolderCommand { get; private set; }

        public IDelegateCommand<PanelPlacement?> FileCreateCustomEditCommand { get; private set; }

        public IDelegateCommand<PanelPlacement?> FileCreateSourceEditCommand { get; private set; }

        public IDelegateCommand<PanelPlacement?> FileCreateLiveCaptureEditCommand { get; private set; }

        public IDelegateCommand<PanelPlacement?> FileCreateImportVideoCommand { get; private set; }

        public IDelegateCommand FileImportEditCommand { get; private set; }

        public IDelegateCommand FileImportTaggingTemplateCommand { get; private set; }

        public IDelegateCommand FileChangeSportCommand { get; private set; }

        public IDelegateCommand FileLogOutCommand { get; private set; }

        /// <summary>
        /// Taken as is from SacsLoginViewModel and not added to _commands, so InvalidateCommands
        /// never refreshes its state.
        /// </summary>
        public ICommand FileReconnectSacsCommand { get; private set; }

        public IDelegateCommand FileExitCommand { get; private set; }

        public IDelegateCommand ViewRefreshCommand { get; private set; }
        public IDelegateCommand ViewFullScreenCommand { get; private set; }
        public IDelegateCommand ViewTheaterModeCommand { get; private set; }

        /// <summary>
        /// Forwarded from the main window's content scale and null before Initialize. Initialize
        /// raises no change for them, so bindings only pick them up the next time
        /// InvalidateCommands runs.
        /// </summary>
        public ICommand? ViewZoomInCommand => _mainWindowViewModel?.ContentScale?.ZoomInContentScaleCommand;

        public ICommand? ViewZoomOutCommand => _mainWindowViewModel?.ContentScale?.ZoomOutContentScaleCommand;

        /// <summary>
        /// Hotkeys are looked up on each read; HotKeysUpdatedEvent triggers RaiseHotkeysChanges so
        /// bound menu gestures follow remapped keys.
        /// </summary>
        public HotKey? ViewFullScreenHotKey =>
            _appActionService.TryGetHotkeyForAppAction(ActionKeys.ToggleFullScreen);

        public HotKey? ViewTheaterModeHotKey =>
            _appActionService.TryGetHotkeyForAppAction(ActionKeys.ToggleTheaterSize);

        public HotKey? ImportVideoHotKey =>
            _appActionService.TryGetHotkeyForAppAction(ActionKeys.ImportVideo);

        public HotKey? NewLiveCaptureKey =>
            _appActionService.TryGetHotkeyForAppAction(ActionKeys.NewLiveCapture);

        /// <summary>
        /// FullScreenWithSourceEditControls counts as both full screen and theater, so in that mode
        /// IsFullScreenMode and IsTheaterMode are both true.
        /// </summary>
        public bool IsFullScreenMode => _mediaPlayerPlacementService.ViewMode
            is AppViewMode.FullScreen
            or AppViewMode.FullScreenWithSourceEditControls;

        public bool IsTheaterMode => _mediaPlayerPlacementService.ViewMode
            is AppViewMode.Theater
            or AppViewMode.FullScreenWithSourceEditControls;

        /// <summary>
        /// Leaving full screen only needs IsEnabled, so an active full screen can be exited even
        /// when basic media controls are unavailable; entering it needs those controls.
        /// </summary>
        public bool CanToggleFullScreen => IsEnabled &&
            (_mediaControlStateProvider.CanUseBasicControls || IsFullScreenMode);

        /// <summary>
        /// Entering theater needs usable basic controls and a docked player, while leaving it needs
        /// only theater mode. For example, an undocked player outside theater mode gives false even
        /// with controls available.
        /// </summary>
        public bool CanToggleTheater => IsEnabled &&
            ((_mediaControlStateProvider.CanUseBasicControls && _mediaPlayerPlacementService.Position.IsDocked) ||
             IsTheaterMode);

        public IDelegateCommand ToolsOptionsCommand { get; private set; }

        public IDelegateCommand<PanelPlacement?> TaggingCreateNewTemplateCommand { get; private set; }
        public IDelegateCommand TaggingImportFromServerCommand { get; private set; }

        public IDelegateCommand HelpAboutCommand { get; private set; }

        public IDelegateCommand<HelpLink> HelpNavigateLink { get; private set; }
        public IDelegateCommand OpenLearningPanelCommand { get; private set; }

        public IDelegateCommand CheckForUpdatesCommand { get; private set; }

        public IDelegateCommand RestoreInfoButtonsCommand { get; private set; }

        public IDelegateCommand HideInfoButtonsCommand { get; private set; }

        public IDelegateCommand ToggleAutoHidePlayerControlsForNonFullScreenCommand { get; private set; }

        public IDelegateCommand ToggleAutoHidePlayerControlsForFullScreenCommand { get; private set; }

        #endregion

        public IDelegateCommand<RecentlyOpenItem> ReopenRecentlyOpenItemCommand { get; private set; }

        public IDelegateCommand ViewMessagesPaneCommand { get; private set; }

        public IDelegateCommand ViewDeletedEditsPaneCommand { get; private set; }

        /// <summary>
        /// Range(0, 9) yields 0 through 8, so the list is 0, 1000, … 8000, nine values in all.
        /// </summary>
        public IEnumerable<int> CondenseTimes => Enumerable.Range(0, 9).Select(i => i * 1000);

        /// <summary>
        /// Builds new item view models on every enumeration, but they all share the same three
        /// command instances.
        /// </summary>
        public IEnumerable<ContextMenuItemViewModel> CreateAddMenuItems
        {
            get
            {
                yield return new ContextMenuItemViewModel(Strings.NewCustomEditMenu, FileCreateCustomEditCommand);
                yield return new ContextMenuItemViewModel(Strings.NewTimelineMenu, FileCreateSourceEditCommand);
                yield return new ContextMenuItemViewModel(Strings.NewTaggingTemplateMenu,
                    TaggingCreateNewTemplateCommand);
            }
        }

        /// <summary>
        /// Filled by the DynamicData pipeline set up in the constructor and updated on the UI
        /// thread.
        /// </summary>
        public ReadOnlyObservableCollection<MenuItemViewModel> RecentlyOpenItems { get; }

        /// <summary>
        /// Rebuilt on each read from the subscription name, and raised when the user context loads
        /// because that name depends on the current scope.
        /// </summary>
        public string AboutMenuString { get => $"About {_scopeAccess.GetSubscriptionName()} / Contact Us"; }

        /// <summary>
        /// Validates the brokers and most direct services, then copies the services into fields.
        /// Building the commands comes before the recent-items pipeline and the event subscriptions
        /// because both read command properties.
        /// </summary>
        public AppMenuViewModel(AppBroker appBroker,
            InfrastructureBroker infrastructureBroker,
            ContextBroker contextBroker,
            IAuthenticationService authService,
            ISettings settings,
            ILiveCaptureStateService liveCaptureStateService,
            IDependencyInjectionContainer dependencyInjectionContainer,
            IOpenTaggingPaneService openTaggingPaneService,
            IRecentlyOpenItemsService recentlyOpenItemsService,
            SacsLoginViewModel sacsLoginViewModel)
        {
            ArgumentNullException.ThrowIfNull(appBroker, nameof(appBroker));
            ArgumentNullException.ThrowIfNull(infrastructureBroker, nameof(infrastructureBroker));
            ArgumentNullException.ThrowIfNull(contextBroker, nameof(contextBroker));

            _userConfiguration = contextBroker.UserConfigurationService;
            _authService = authService ?? throw new ArgumentNullException(nameof(authService));
            _settings = settings ?? throw new ArgumentNullException(nameof(settings));
            _scopeAccess = contextBroker.ScopeAccess;
            _eventManager = infrastructureBroker.EventManager;
            _dispatcher = appBroker.Dispatcher;
            _userContext = contextBroker.UserContext;
            _dialogService = infrastructureBroker.DialogService;
            _application = appBroker.Application;
            _mvvmManager = infrastructureBroker.MvvmManager;
            _liveCaptureStateService = liveCaptureStateService;
            _dependencyInjectionContainer = dependencyInjectionContainer ??
                                            throw new ArgumentNullException(nameof(dependencyInjectionContainer));
            _appActionService = appBroker.AppActionService;
            _openTaggingPaneService = openTaggingPaneService ??
                                      throw new ArgumentNullException(nameof(openTaggingPaneService));
            _recentlyOpenItemsService = recentlyOpenItemsService;
            // The media placement and control-state services come from the container rather than
            // from a constructor parameter, and the derived view-state properties depend on them.
            _mediaPlayerPlacementService = dependencyInjectionContainer.GetService<IMediaPlayerPlacementService>();
            _mediaControlStateProvider = dependencyInjectionContainer.GetService<IMediaControlStateProvider>();

            InfoDialogProvider = appBroker.InfoDialogProvider;
            InfoBubbleProvider = appBroker.InfoBubbleProvider;

            SacsLoginViewModel = sacsLoginViewModel ?? throw new ArgumentNullException(nameof(sacsLoginViewModel));
            FileReconnectSacsCommand = SacsLoginViewModel.ReconnectToSacsCommand;
            // Must run before the pipeline below, because its Transform reads
            // ReopenRecentlyOpenItemCommand and would pass null if the commands were not built
            // yet.
            _commands = SetupCommands();

            // Each recent item becomes a menu item bound to the reopen command, carrying the item
            // and copying its icon name. ObserveOnUI moves changes to the UI thread before Bind
            // fills the read-only collection, and DisposeMany disposes menu items as they are
            // removed. The subscription is not kept, so it lasts as long as the source.
            _recentlyOpenItemsService.Connect()
                .Transform(x =>
                    new MenuItemViewModel(x.Name, ReopenRecentlyOpenItemCommand, x)
                    {
                        IconResourceName = x.IconResourceName
                    })
                .ObserveOnUI()
                .Bind(out var recentlyOpenItems)
                .DisposeMany()
                .Subscribe();
            RecentlyOpenItems = recentlyOpenItems;

            // Commands already exist at this point, so an action routed to Execute right after
            // registration finds them built.
            _appActionService.Register(this);

            // Enables the menu at once, then refreshes from the current playback and general
            // options on the dispatcher; the returned task is discarded and not awaited.
            _userConfiguration.Loaded += (_, _) =>
                {
                    IsEnabled = true;

                    _ = _dispatcher.InvokeAsync(() =>
                    {
                        UpdateFromPlaybackOptions(_userConfiguration.Options.Current.PlaybackOptions);
                        UpdateFromGeneralOptions(_userConfiguration.Options.Current.GeneralOptions);
                    });
                }
                ;

            // WhenAnyValue emits the current PlaybackOptions on subscription and again whenever
            // that property is replaced on the options object read here at construction time.
            _userConfiguration.Options.Current.WhenAnyValue(x => x.PlaybackOptions)
                .ObserveOnUI()
                .Subscribe(UpdateFromPlaybackOptions);

            _userConfiguration.Options.Current.WhenAnyValue(x => x.GeneralOptions)
                .ObserveOnUI()
                .Subscribe(UpdateFromGeneralOptions);

            // Records whether the sport dialog is open, then refreshes commands and sport
            // visibility, since an open dialog blocks both changing sport and creating edits.
            _eventManager.GetEvent<SelectSportDialogEvent>().Subscribe(args =>
                {
                    _isSelectSportDialogOpen = args.IsOpen;
                    InvalidateCommands();
                    this.RaisePropertyChanged(nameof(IsFileChangeSportVisible));
                });

            // The user context can load off the UI thread, so the permission-related notifications
            // and command refresh are queued on the dispatcher.
            contextBroker.UserContext.Loaded += () => _dispatcher.BeginInvoke(() =>
            {
                this.RaisePropertyChanged(nameof(HasShowFullGameSettingsPermission));
                this.RaisePropertyChanged(nameof(IsFileChangeSportVisible));
                this.RaisePropertyChanged(nameof(HasCondensePlaybackPermission));
                this.RaisePropertyChanged(nameof(AboutMenuString));

                InvalidateCommands();
            });

            // Login changes authentication, which gates most commands and the sport menu entry.
            _eventManager.GetEvent<ApplicationLoginEvent>().Subscribe(_ =>
            {
                InvalidateCommands();
                this.RaisePropertyChanged(nameof(IsFileChangeSportVisible));
            });

            // A signed-out user is asked to sign in again.
            _eventManager.GetEvent<ApplicationLogoutEvent>().Subscribe(_ =>
            {
                // Refreshes command state before the login dialog opens, so the menu already
                // reflects the signed-out user behind it.
                InvalidateCommands();
                this.RaisePropertyChanged(nameof(IsFileChangeSportVisible));
                _dialogService.NavigateTo<IdentityServerLoginDialogViewModel>();
            });

            // Fires when IsEnabled, authentication or the default sport changes; this is how
            // DoChangeSport and DoFileLogOut re-enable or disable commands just by setting
            // IsEnabled.
            this.WhenAnyValue(vm => vm.IsEnabled, vm => vm._userContext.IsAuthenticated,
                    vm => vm._userContext.Current.DefaultSport)
                .ObserveOnUI()
                .Subscribe(_ =>
                {
                    InvalidateCommands();
                    this.RaisePropertyChanged(nameof(IsFileChangeSportVisible));
                });

            // View mode and placement events are marshalled to the dispatcher before the
            // view-state properties and commands are refreshed.
            _mediaPlayerPlacementService.ViewModeChanged += (_, _) =>
                _dispatcher.BeginInvoke(RaiseMediaViewStateAndInvalidateCommands);

            _mediaPlayerPlacementService.PlacementChanged += () =>
                _dispatcher.BeginInvoke(RaiseMediaViewStateAndInvalidateCommands);

            // Reacts only to CanUseBasicControls or to a null or empty property name, which
            // signals that all properties changed; other property changes are ignored.
            _mediaControlStateProvider.PropertyChanged += (_, args) =>
            {
                if (string.IsNullOrEmpty(args.PropertyName)
                    || args.PropertyName == nameof(_mediaControlStateProvider.CanUseBasicControls))
                {
                    _dispatcher.BeginInvoke(RaiseMediaViewStateAndInvalidateCommands);
                }
            };
            #region events
            // Options dialogs publish this after the user accepts new settings, including the one
            // opened from this class.
            _eventManager.GetEvent<HotKeysUpdatedEvent>().Subscribe(_ =>
            {
                RaiseHotkeysChanges();
            });

            // Lets other parts of the app open the options dialog on a given tab through the event
            // manager.
            _eventManager.GetEvent<OpenOptionsEvent>().Subscribe(args =>
            {
                OpenToolsOnTab(args.SelectedTabIndex);
            });

            #endregion
        }

        /// <summary>
        /// Raises the four hotkey properties in a single call so each bound gesture re-reads its
        /// key from the app action service.
        /// </summary>
        void RaiseHotkeysChanges()
        {
            this.RaisePropertyChanged(nameof(ViewFullScreenHotKey), nameof(ViewTheaterModeHotKey),
                nameof(ImportVideoHotKey), nameof(NewLiveCaptureKey));
        }
        /// <summary>
        /// Has to be called before the folder-creation commands run; it only stores the reference
        /// and raises no property changes.
        /// </summary>
        public void Initialize(IMainWindowViewModel mainWindowViewModel)
        {
            _mainWindowViewModel = mainWindowViewModel;
        }

        /// <summary>
        /// Refreshes every command in _commands, then re-raises the zoom commands because they are
        /// not in the list and depend on _mainWindowViewModel.
        /// </summary>
        private void InvalidateCommands()
        {
            foreach (var c in _commands)
            {
                c.RaiseCanExecuteChanged();
            }

            this.RaisePropertyChanged(nameof(ViewZoomInCommand), nameof(ViewZoomOutCommand));
        }

        /// <summary>
        /// The argument is ignored; a playback options change is only used as a trigger to re-raise
        /// permissions and commands.
        /// </summary>
        private void UpdateFromPlaybackOptions(PlaybackOptions playbackOptions)
        {
            RaisePropertyChangedAndInvalidateCommands();
        }

        /// <summary>
        /// Copies both auto-hide flags from the options; their setters raise changes only when the
        /// value differs, then permissions and commands are refreshed.
        /// </summary>
        private void UpdateFromGeneralOptions(GeneralOptions generalOptions)
        {
            AutoHidePlayerControlsForNonFullScreen = generalOptions.AutoHidePlayerControls;
            AutoHidePlayerControlsForFullScreen = generalOptions.AutoHidePlayerControlsForFullScreen;
            RaisePropertyChangedAndInvalidateCommands();
        }

        /// <summary>
        /// Raises every permission property plus both toggle capabilities, because none of them
        /// notify on their own when scope or options change.
        /// </summary>
        private void RaisePropertyChangedAndInvalidateCommands()
        {
            this.RaisePropertyChanged(nameof(HasShowFullGameSettingsPermission), nameof(HasManageSourceEditPermission),
                nameof(HasSingleClipLoopPermission), nameof(HasCustomEditSequencerPermission),
                nameof(HasSourceEditTimelinePermission), nameof(HasImportVideoPermission),
                nameof(HasLocalCapturePermission), nameof(HasTaggingPermission), nameof(IsTeamSiteLinkVisible),
                nameof(CanToggleFullScreen), nameof(CanToggleTheater));
            InvalidateCommands();
        }

        /// <summary>
        /// Used by the view mode, placement and control-state handlers; the two mode flags and the
        /// two toggle capabilities are raised together because each capability reads the mode.
        /// </summary>
        private void RaiseMediaViewStateAndInvalidateCommands()
        {
            this.RaisePropertyChanged(
                nameof(IsFullScreenMode),
                nameof(IsTheaterMode),
                nameof(CanToggleFullScreen),
                nameof(CanToggleTheater));
            InvalidateCommands();
        }

        /// <summary>
        /// Assigns each command property and collects them in build order. Most are created through
        /// the MVVM manager; the sport, logout, refresh and auto-hide commands are AsyncCommand
        /// instances.
        /// </summary>
        private List<IDelegateCommand> SetupCommands()
        {
            var commands = new List<IDelegateCommand>();

            // Does nothing when executed; it exists only so menu parts can bind their enabled
            // state to its can-execute value.
            MenuEnabledCommand =
                _mvvmManager.CreateCommand(
                    () => { }, () => IsEnabled && IsAuthenticatedWithDefaultSportSelected);
            commands.Add(MenuEnabledCommand);

            // Can execute only while no user is signed in, the reverse of MenuEnabledCommand.
            MenuEditEnabledCommand = _mvvmManager.CreateCommand(() => { }, () => !_userContext.IsAuthenticated);
            commands.Add(MenuEditEnabledCommand);

            FileCreateCustomEditsFolderCommand =
                _mvvmManager.CreateCommand(
                    DoFileCreateCustomEditsFolder, () => IsEnabled && IsAuthenticatedWithDefaultSportSelected);
            commands.Add(FileCreateCustomEditsFolderCommand);

            FileCreateSourceEditsFolderCommand =
                _mvvmManager.CreateCommand(
                    DoFileCreateSourceEditsFolder, () => IsEnabled && IsAuthenticatedWithDefaultSportSelected);
            commands.Add(FileCreateSourceEditsFolderCommand);

            FileCreateCustomEditCommand =
                _mvvmManager.CreateCommand<PanelPlacement?>(DoFileCreateNewCustomEdit, CanCreateCustomEdit);
            commands.Add(FileCreateCustomEditCommand);

            FileCreateSourceEditCommand =
                _mvvmManager.CreateCommand<PanelPlacement?>(DoFileCreateNewSourceEdit, CanCreateSourceEdit);
            commands.Add(FileCreateSourceEditCommand);

            FileCreateLiveCaptureEditCommand =
                _mvvmManager.CreateCommand<PanelPlacement?>(
                    DoFileCreateLiveCaptureEdit, CanCreateLiveCaptureEdit);
            commands.Add(FileCreateLiveCaptureEditCommand);

            // A running capture blocks starting another, so each capture state change re-queries
            // this command on the UI thread. The subscription is not kept.
            _liveCaptureStateService.StateChanged.ObserveOnUI().Subscribe(_ =>
            {
                this.RaisePropertyChanged(nameof(CanCreateLiveCaptureEdit));
                FileCreateLiveCaptureEditCommand.RaiseCanExecuteChanged();
            });

            FileCreateImportVideoCommand =
                _mvvmManager.CreateCommand<PanelPlacement?>(DoFileCreateImportVideo, CanFileCreateImportVideo);
            commands.Add(FileCreateImportVideoCommand);

            // Importing an edit needs only IsEnabled, not authentication or a default sport.
            FileImportEditCommand = _mvvmManager.CreateCommand(DoImportEdit, () => IsEnabled);
            commands.Add(FileImportEditCommand);

            FileImportTaggingTemplateCommand =
                _mvvmManager.CreateCommand(DoTaggingImportFromFile,
                    () => IsEnabled && HasTaggingPermission);
            commands.Add(FileImportTaggingTemplateCommand);

            FileChangeSportCommand = new AsyncCommand(DoChangeSport, CanChangeSport);
            commands.Add(FileChangeSportCommand);

            FileLogOutCommand = new AsyncCommand(DoFileLogOut, CanLogOut);
            commands.Add(FileLogOutCommand);

            // Built without a predicate, so it stays executable even before the menu is enabled.
            FileExitCommand = _mvvmManager.CreateCommand(DoFileExit);
            commands.Add(FileExitCommand);

            ViewRefreshCommand = new AsyncCommand(DoViewRefresh, () => IsEnabled);
            commands.Add(ViewRefreshCommand);

            ViewFullScreenCommand = _mvvmManager.CreateCommand(DoViewFullScreen, () => CanToggleFullScreen);
            commands.Add(ViewFullScreenCommand);

            ViewTheaterModeCommand = _mvvmManager.CreateCommand(DoViewTheaterMode, () => CanToggleTheater);
            commands.Add(ViewTheaterModeCommand);

            ViewMessagesPaneCommand = _mvvmManager.CreateCommand(DoViewMessagesPane, () => IsEnabled);
            commands.Add(ViewMessagesPaneCommand);

            ViewDeletedEditsPaneCommand = _mvvmManager.CreateCommand(DoViewDeletedEditsPane, () => IsEnabled);
            commands.Add(ViewDeletedEditsPaneCommand);

            ToolsOptionsCommand = _mvvmManager.CreateCommand(DoToolsOptions, () => IsEnabled);
            commands.Add(ToolsOptionsCommand);

            TaggingCreateNewTemplateCommand = _mvvmManager.CreateCommand<PanelPlacement?>(
                DoTaggingCreateNewTemplate, _ => IsEnabled && HasTaggingPermission);
            commands.Add(TaggingCreateNewTemplateCommand);

            TaggingImportFromServerCommand = _mvvmManager.CreateCommand(
                DoTaggingImportFromServer, () => IsEnabled && HasTaggingPermission);
            commands.Add(TaggingImportFromServerCommand);

            // Help About and the learning panel are always executable, even while IsEnabled is
            // false.
            HelpAboutCommand = _mvvmManager.CreateCommand(DoHelpAbout, () => true);
            commands.Add(HelpAboutCommand);

            OpenLearningPanelCommand = _mvvmManager.CreateCommand(DoOpenLearningPanel, () => true);
            commands.Add(OpenLearningPanelCommand);

            // TeamSite also requires the team site link to be visible, while other links need only
            // IsEnabled. For example, TeamSite without the Basketball scope gives false, while
            // Videos in the same state gives true.
            HelpNavigateLink =
                _mvvmManager.CreateCommand<HelpLink>(DoNavigateHelpLink,
                    link => IsEnabled && (link != HelpLink.TeamSite || IsTeamSiteLinkVisible));
            commands.Add(HelpNavigateLink);

            CheckForUpdatesCommand = _mvvmManager.CreateCommand(DoCheckForUpdates, () => IsEnabled);
            commands.Add(CheckForUpdatesCommand);

            // Enabled when either provider has something to restore; DoRestoreAll then calls both
            // providers regardless.
            RestoreInfoButtonsCommand = _mvvmManager.CreateCommand(
                DoRestoreAll, () => IsEnabled && (InfoDialogProvider.CanRestoreAll || InfoBubbleProvider.CanRestoreAll));
            commands.Add(RestoreInfoButtonsCommand);

            HideInfoButtonsCommand = _mvvmManager.CreateCommand(
                DoHideAll, () => IsEnabled && (InfoDialogProvider.CanHideAll || InfoBubbleProvider.CanHideAll));
            commands.Add(HideInfoButtonsCommand);

            ToggleAutoHidePlayerControlsForNonFullScreenCommand = new AsyncCommand(
                DoToggleAutoHidePlayerControlsForNonFullScreenAsync,
                () => IsEnabled);
            commands.Add(ToggleAutoHidePlayerControlsForNonFullScreenCommand);

            ToggleAutoHidePlayerControlsForFullScreenCommand = new AsyncCommand(
                DoToggleAutoHidePlayerControlsForFullScreenAsync,
                () => IsEnabled);
            commands.Add(ToggleAutoHidePlayerControlsForFullScreenCommand);

            // Built without a predicate; the constructor's recent-items pipeline hands each menu
            // item this command with its item.
            ReopenRecentlyOpenItemCommand = _mvvmManager.CreateCommand<RecentlyOpenItem>(DoReopenRecentlyOpenItem);
            commands.Add(ReopenRecentlyOpenItemCommand);

            return commands;
        }

        /// <summary>
        /// Guards the members that need the main window; it throws InvalidOperationException
        /// instead of doing nothing silently when Initialize was skipped.
        /// </summary>
        private void ThrowIfMainWindowViewModelIsNull()
        {
            if (_mainWindowViewModel == null)
            {
                throw new InvalidOperationException(
                    $"Call {nameof(Initialize)} before, valid reference to {nameof(MainWindowViewModel)} is required");
            }
        }

        /// <summary>
        /// After the guard, a null panel makes the call do nothing; the panel's add-folder command
        /// receives this view model as its parameter.
        /// </summary>
        public void DoFileCreateCustomEditsFolder()
        {
            ThrowIfMainWindowViewModelIsNull();
            _mainWindowViewModel?.CustomEditsPanel?.AddNewFolderCommand.Execute(this);
        }

        public void DoFileCreateSourceEditsFolder()
        {
            ThrowIfMainWindowViewModelIsNull();
            _mainWindowViewModel?.SourceEditsPanel?.AddNewFolderCommand.Execute(this);
        }

        /// <summary>
        /// Edit creation is only requested here: a NewEditRequestEvent carrying the edit type and
        /// the optional pane placement goes out, and subscribers elsewhere open the edit.
        /// </summary>
        public void DoFileCreateNewCustomEdit(PanelPlacement? panePlacement)
        {
            _eventManager.GetEvent<NewEditRequestEvent>()
                .Publish(new EditDataEventArgs(EditType.CustomEdit, false, false, null, null, panePlacement));
        }

        public void DoFileCreateNewSourceEdit(PanelPlacement? panePlacement)
        {
            _eventManager.GetEvent<NewEditRequestEvent>()
                .Publish(new EditDataEventArgs(EditType.SourceEdit, false, false, null, null, panePlacement));
        }

        /// <summary>
        /// Live capture and import video use factory methods on EditDataEventArgs instead of the
        /// positional constructor.
        /// </summary>
        public void DoFileCreateLiveCaptureEdit(PanelPlacement? panePlacement)
        {
            _eventManager.GetEvent<NewEditRequestEvent>().Publish(EditDataEventArgs.ForLiveCapture(panePlacement));
        }

        public void DoFileCreateImportVideo(PanelPlacement? panePlacement)
        {
            _eventManager.GetEvent<NewEditRequestEvent>().Publish(EditDataEventArgs.ForImportVideo(null, panePlacement));
        }

        /// <summary>
        /// Requires authentication, a closed sport dialog and IsEnabled, then more than one sport.
        /// A null sport list makes the comparison false, so one sport or none gives false.
        /// </summary>
        private bool CanChangeSport()
        {
            if (_userContext.IsAuthenticated == false || _isSelectSportDialogOpen ||
                !IsEnabled)
            {
                return false;
            }

            var sports = _userContext?.Current?.Sports;
            return sports?.Count() > 1;
        }

        /// <summary>
        /// Disables the menu for the whole flow. If the reset is declined it re-enables and stops;
        /// otherwise it shows the sport dialog, and only an accepted choice raises
        /// ApplicationResetEvent. IsEnabled is restored on both paths.
        /// </summary>
        private async Task DoChangeSport()
        {
            IsEnabled = false;

            if (!await ResetAppBeforeLogout())
            {
                IsEnabled = true;
                return;
            }

            var result = await _dialogService.OpenSelectSportDialog(_eventManager, _dependencyInjectionContainer,
                _userContext.Current.Sports);

            if (result.Accepted)
            {
                _eventManager.Raise<ApplicationResetEvent>();
            }

            IsEnabled = true;
        }

        /// <summary>
        /// Adds two checks to the usual edit requirements: the local-capture permission, and no
        /// capture already running.
        /// </summary>
        private bool CanCreateLiveCaptureEdit(PanelPlacement? panePlacement)
        {
            return IsEnabled && IsAuthenticatedWithDefaultSportSelected && HasLocalCapturePermission &&
                   !_liveCaptureStateService.IsLiveCaptureRunning;
        }

        /// <summary>
        /// Adds the import-video permission to the usual enabled, authenticated and default-sport
        /// checks.
        /// </summary>
        private bool CanFileCreateImportVideo(PanelPlacement? panePlacement)
        {
            return IsEnabled && IsAuthenticatedWithDefaultSportSelected && HasImportVideoPermission;
        }

        /// <summary>
        /// The menu always opens options on the first tab; OpenOptionsEvent can pick another one.
        /// </summary>
        private void DoToolsOptions()
        {
            OpenToolsOnTab(0);
        }

        /// <summary>
        /// Creates a fresh dialog view model each time and loads options before setting the tab. On
        /// accept it applies the options and publishes HotKeysUpdatedEvent before saving. With
        /// ForceOfflineEnabled true, the offline notification waits for the save to finish;
        /// otherwise it is raised first and the save is not awaited.
        /// </summary>
        private void OpenToolsOnTab(int selectedTabIndex)
        {
            var viewModelToDisplay = _dependencyInjectionContainer.CreateInstance<OptionsDialogViewModel>();
            viewModelToDisplay.LoadOptions();
            viewModelToDisplay.SelectedTabIndex = selectedTabIndex;

            _dialogService.NavigateTo(viewModelToDisplay, true, viewModel =>
            {
                if (viewModel.Accepted)
                {
                    viewModel.UpdateOptions();

                    _eventManager.GetEvent<HotKeysUpdatedEvent>().Publish(EventArgs.Empty);
                    if (viewModel.ForceOfflineEnabled == true)
                    {
                        _userConfiguration.Save(true).ContinueWith(
                            t => { viewModel.RaiseForceOfflineChanged(); }
                        );
                    }
                    else
                    {
                        viewModel.RaiseForceOfflineChanged();
                        _userConfiguration.Save(true);
                    }
                }
            }, DependencyResolver.Get<MainWindowViewModel>());
        }

        /// <summary>
        /// Opening a pane is requested through an event with empty arguments; a subscriber
        /// elsewhere shows the pane.
        /// </summary>
        public void DoViewMessagesPane()
        {
            _eventManager.Raise<OpenMessagesPaneEvent, OpenMessagesPaneEventArgs>(
                new OpenMessagesPaneEventArgs());
        }

        public void DoViewDeletedEditsPane()
        {
            _eventManager.Raise<OpenDeletedEditsPaneEvent, OpenDeletedEditsPaneEventArgs>(
                new OpenDeletedEditsPaneEventArgs());
        }

        /// <summary>
        /// Runs through the app action service with no hotkey, so the menu and the keyboard share
        /// one toggle path.
        /// </summary>
        public void DoViewFullScreen()
        {
            _appActionService.Execute(ActionKeys.ToggleFullScreen, HotKey.None);
        }

        public void DoViewTheaterMode()
        {
            _appActionService.Execute(ActionKeys.ToggleTheaterSize, HotKey.None);
        }

        /// <summary>
        /// Opens the tagging pane with a create-new request and the requested placement; the server
        /// import below passes no placement.
        /// </summary>
        private void DoTaggingCreateNewTemplate(PanelPlacement? panePlacement)
        {
            ExecuteOnExistingTaggingViewModel(new OpenTaggingParameters(
                OpenTaggingPaneEventArgs.ExecuteWhenOpenedEnum.CreateNew, panePlacement));
        }

        private void DoTaggingImportFromServer()
        {
            ExecuteOnExistingTaggingViewModel(new OpenTaggingParameters(
                OpenTaggingPaneEventArgs.ExecuteWhenOpenedEnum.ImportFromServer, null));
        }

        /// <summary>
        /// Importing from a file is handed off as an event, unlike the server import, which opens
        /// the tagging pane directly.
        /// </summary>
        private void DoTaggingImportFromFile()
        {
            _eventManager.Raise<BrowseAndImportTaggingTemplateEvent>();
        }

        /// <summary>
        /// Thin wrapper that passes the parameters straight to the tagging pane service.
        /// </summary>
        private void ExecuteOnExistingTaggingViewModel(
            OpenTaggingParameters parameters)
        {
            _openTaggingPaneService.OpenTaggingPane(parameters);
        }

        /// <summary>
        /// Opens the About dialog with the main window view model, resolved through
        /// DependencyResolver, as the last argument.
        /// </summary>
        public void DoHelpAbout()
        {
            _dialogService.NavigateTo<AboutDialogViewModel>(true, null, DependencyResolver.Get<MainWindowViewModel>());
        }

        /// <summary>
        /// Like the messages pane, the learning pane is opened through an event with empty
        /// arguments.
        /// </summary>
        public void DoOpenLearningPanel()
        {
            _eventManager.Raise<OpenLearningPaneEvent, OpenLearningPaneEventArgs>(new OpenLearningPaneEventArgs());
        }

        /// <summary>
        /// Starts a telemetry activity tagged with the link name and disposes it on return.
        /// Navigation and the Ok status happen only for a non-empty URI; null-conditional calls
        /// cover an activity that was not created.
        /// </summary>
        public void DoNavigateHelpLink(HelpLink helpLink)
        {
            using var activity = OpenTelemetryClient.Instance.StartActivity(Keys.Activities.Help.UrlClicked);
            activity?.SetTag(Keys.Properties.Description, helpLink.ToString());

            var uri = GetLinkUri(helpLink);
            if (!string.IsNullOrEmpty(uri))
            {
                _application.NavigateToUri(uri);
                activity?.SetTag(Keys.Properties.Uri, uri);
                activity?.SetStatus(ActivityStatusCode.Ok);
            }
        }

        /// <summary>
        /// Most links map to fixed addresses. Webinars is built from the default sport name, with a
        /// null default sport passed as null, and any unlisted value falls back to the same address
        /// as FeatureArticles.
        /// </summary>
        private string GetLinkUri(HelpLink helpLink)
        {
            return helpLink switch
            {
                HelpLink.SelfPacedCourse => "https://support.example/hc/en-us/articles/editor-training-course",
                HelpLink.FeatureArticles => "https://support.example/support/solutions/folders/77000327696",
                HelpLink.Videos => "https://www.youtube.com/@ExampleChannel/featured",
                HelpLink.Webinars => Constants.HelpLinks.GetWebinarsForSport(_userContext.Current.DefaultSport?.Name),
                HelpLink.ReleaseNotes => "https://support.example/support/solutions/articles/77000564538-editor-release-notes",
                HelpLink.SystemRequirements => "https://support.example/support/solutions/articles/77000565508-recommended-system-requirements-for-editor-12",
                HelpLink.SubmitFeedback => "https://support.example/support/tickets/new",
                HelpLink.TeamSite => "https://apps.example/basketball",
                _ => "https://support.example/support/solutions/folders/77000327696"
            };
        }

        /// <summary>
        /// Checking for updates is left entirely to the application service.
        /// </summary>
        private void DoCheckForUpdates()
        {
            _application.CheckForUpdates();
        }

        /// <summary>
        /// Both providers are restored even if only one reported it could be, matching the
        /// either-or predicate in SetupCommands.
        /// </summary>
        private void DoRestoreAll()
        {
            InfoDialogProvider.RestoreAll();
            InfoBubbleProvider.RestoreAll();
        }

        private void DoHideAll()
        {
            InfoDialogProvider.HideAll();
            InfoBubbleProvider.HideAll();
        }

        /// <summary>
        /// Flips the local flag first, then writes it into the current options and saves the
        /// general options. ConfigureAwait(false) is harmless here because nothing runs after the
        /// await.
        /// </summary>
        private async Task DoToggleAutoHidePlayerControlsForNonFullScreenAsync()
        {
            AutoHidePlayerControlsForNonFullScreen = !AutoHidePlayerControlsForNonFullScreen;
            _userConfiguration.Options.Current.Update(o =>
                o.AutoHidePlayerControls = AutoHidePlayerControlsForNonFullScreen);
            await _userConfiguration.SaveGeneralOptions().ConfigureAwait(false);
        }

        /// <summary>
        /// Same flow as the non-full-screen toggle, for the full-screen flag.
        /// </summary>
        private async Task DoToggleAutoHidePlayerControlsForFullScreenAsync()
        {
            AutoHidePlayerControlsForFullScreen = !AutoHidePlayerControlsForFullScreen;
            _userConfiguration.Options.Current.Update(o =>
                o.AutoHidePlayerControlsForFullScreen = AutoHidePlayerControlsForFullScreen);
            await _userConfiguration.SaveGeneralOptions().ConfigureAwait(false);
        }

        /// <summary>
        /// The placement argument is unused; it exists only to fit the parameterized command's
        /// predicate.
        /// </summary>
        private bool CanCreateCustomEdit(PanelPlacement? panePlacement)
        {
            return IsEnabled && IsAuthenticatedWithDefaultSportSelected;
        }

        /// <summary>
        /// Source edits additionally need the manage-source-edit permission.
        /// </summary>
        private bool CanCreateSourceEdit(PanelPlacement? panePlacement)
        {
            return IsEnabled && IsAuthenticatedWithDefaultSportSelected && HasManageSourceEditPermission;
        }

        /// <summary>
        /// Short-circuiting means Current.DefaultSport is read only once the user is authenticated;
        /// an open sport dialog also makes this false.
        /// </summary>
        public bool IsAuthenticatedWithDefaultSportSelected
        {
            get
            {
                return _userContext.IsAuthenticated &&
                       _userContext.Current.DefaultSport != null &&
                       !_isSelectSportDialogOpen;
            }
        }

        /// <summary>
        /// Browsing for and importing an edit is handed off through an event.
        /// </summary>
        public void DoImportEdit()
        {
            _eventManager.Raise<BrowseAndImportEditEvent>();
        }

        /// <summary>
        /// Depends only on authentication, not on IsEnabled.
        /// </summary>
        public bool CanLogOut()
        {
            return _userContext.IsAuthenticated;
        }

        public async Task DoFileLogOut()
        {
            // The condition reads as "reset declined, or a main window exists and refuses to close
            // its edit panes"; without a main window the pane step is skipped. On success
            // IsEnabled stays false while the logout dialog opens.
            IsEnabled = false;

            // The edit panes close while the user is still signed in, so their views still store
            // their changes; a pane kept open keeps the user signed in.
            if (!await ResetAppBeforeLogout()
                || _mainWindowViewModel != null && !await _mainWindowViewModel.CloseEditPanes(Services.MediaUploadBatchClose.MediaUploadBatchCloseKind.ClosePanels))
            {
                IsEnabled = true;
                return;
            }

            _dialogService.NavigateTo<IdentityServerLogoutDialogViewModel>(false);
        }

        /// <summary>
        /// A running live capture first needs confirmation; declining returns false, accepting
        /// stops every capture. Then the dialog service must agree to shut down. The method returns
        /// true only when both steps pass, and callers treat false as cancel.
        /// </summary>
        private async Task<bool> ResetAppBeforeLogout()
        {
            var liveCaptureMonitor = _dependencyInjectionContainer.GetService<ILiveCaptureMonitoringService>();
            if (liveCaptureMonitor.IsLiveCaptureRunning)
            {
                if (!await _dialogService.ConfirmDialogAsync("Warning",
                        "The Editor is currently recording a live capture. If you log out now, you will stop this live capture."))
                {
                    return false;
                }

                await liveCaptureMonitor.StopAllRunningLiveCaptures();
            }

            if (!await _dialogService.Shutdown())
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Exit closes the main window through the application service instead of ending the
        /// process here.
        /// </summary>
        public void DoFileExit()
        {
            _application.CloseMainWindow();
        }

        /// <summary>
        /// Edits are refreshed only when the authentication refresh succeeds; otherwise nothing is
        /// raised.
        /// </summary>
        private async Task DoViewRefresh()
        {
            if (await _authService.Refresh())
            {
                _eventManager.Raise<RefreshEditsEvent, EditTypeEventArgs>(new EditTypeEventArgs());
            }
        }

        /// <summary>
        /// Queues the reopen on the dispatcher instead of running it inside the command's own
        /// execution.
        /// </summary>
        private void DoReopenRecentlyOpenItem(RecentlyOpenItem item)
        {
            _dispatcher.BeginInvoke(() =>
            {
                _recentlyOpenItemsService.Reopen(item);
            });
        }

        /// <summary>
        /// Returns the stored view configuration, or the shared Default instance when the key is
        /// missing, so callers get that same object each time.
        /// </summary>
        public ConfigurationView GetLastConfiguration()
        {
            var result = _settings.TryGetValue(PersistenceKey, out ConfigurationView viewConfiguration);
            return result ? viewConfiguration! : ConfigurationView.Default;
        }

        /// <summary>
        /// Ctrl/Cmd+N is checked before the action key, so it always goes to the new tagging
        /// template command. Other actions run their command only if it can execute, and the result
        /// reports whether it ran; any other action returns false.
        /// </summary>
        public bool Execute(ActionKeys action, HotKey hotKey)
        {
            if (hotKey.Key == Key.N && hotKey.CtrlOrCmdPlatformModifierPressed)
            {
                return TaggingCreateNewTemplateCommand.ExecuteIfCan();
            }

            if (action == ActionKeys.NewLiveCapture)
            {
                return FileCreateLiveCaptureEditCommand.ExecuteIfCan();
            }

            if (action == ActionKeys.ImportVideo)
            {
                return FileCreateImportVideoCommand.ExecuteIfCan();
            }

            return false;
        }

        /// <summary>
        /// Persisted view layout flags; Default turns on both the status bar and the destination
        /// panel.
        /// </summary>
        public class ConfigurationView
        {
            public bool ShowStatusBar { get; set; }
            public bool ShowDestinationPanel { get; set; }

            public static ConfigurationView Default = new ConfigurationView
            {
                ShowDestinationPanel = true, ShowStatusBar = true,
            };
        }
    }
}
