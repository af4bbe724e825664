/*
 * Runs the multi-angle video player screen. It builds a playlist of video assets, either from a
 * data-panel list or from the events of a selected at-bat, and keeps the player's selected asset,
 * the selected at-bat and the selected event in step with each other. The constructor wires
 * reactive subscriptions in both directions: player selection changes flow through
 * OnVideoPlayerSelectedAssetChanged back into the event list, while asset-type, preroll and
 * pickoff changes rebuild the playlist through ReloadPlaylistAndKeepSelectionAsync. Pickoff events
 * stay in the full lists and are hidden by the two IsPickoff predicates inside derived
 * collections, which must be Reset whenever the flags those predicates read change. It also sends
 * the playlist to an external editor, adds the current clip to user edits, and hands its state to
 * a side-by-side view and back. User actions go to telemetry; callers raise suppress flags around
 * programmatic changes so that only user-driven changes are tracked.
 */
using Avalonia.Threading;
using ReactiveUI;
using ReactiveUI.SourceGenerators;
using Pelberia.Baseball.App;
using Pelberia.Baseball.Core.Services;
using Pelberia.Baseball.Core.Services.StateProvider.Localization;
using Pelberia.Baseball.Core.Services.Telemetry;
using Pelberia.Baseball.Core.Services.VideoPrerolls;
using Pelberia.Baseball.Core.UIModel;
using Pelberia.Baseball.Model;
using Pelberia.Baseball.Model.DataFilters;
using Pelberia.Baseball.Model.Games;
using Pelberia.Baseball.Model.MultiGame;
using Pelberia.Baseball.Model.Practice;
using Pelberia.Baseball.Resources.Core;
using Pelberia.Baseball.Video;
using Pelberia.Baseball.Video.EditorApp;
using Pelberia.Common;
using Pelberia.Common.Collections;
using Pelberia.Common.Equality;
using static Pelberia.Common.Extensions;
using Pelberia.Common.Services;
using Pelberia.Controls.Wrappers;
using Pelberia.Infrastructure.Telemetry;
using LanvaLix;
using LanvaLix.Editor;
using PracticeSession = Pelberia.Baseball.Model.Practice.PracticeSession;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Threading.Tasks;
using System.Windows.Input;
using Pelberia.Common.ViewModels;
using Pelberia.Baseball.Model.Games.Video;

namespace Pelberia.Baseball.Core.ViewModels.Games;

public sealed partial class MultiAngleVideoViewModel : RoutableViewModelBase, IMultiAngleVideoViewModel
{
    #region Private members
    /// <summary>
    /// Provider that builds customer edits and clips and creates or saves them; used by UpdateEdits
    /// and AddClipToEditsAsync.
    /// </summary>
    private readonly IManageClipEdits _clipEditsProvider;
    /// <summary>
    /// Read for the main player filter, which decides IsPitcher and the pitcher flag passed when a
    /// clip is built.
    /// </summary>
    private readonly IDataFilterStateProvider _dataFilterStateProvider;
    private readonly IGameStateProvider _gameStateProvider;
    private readonly ILocalizationService _localizationService;
    private readonly IMultiGameStateProvider _multiGameStateProvider;
    private readonly IMultiPracticeStateProvider _multiPracticeStateProvider;
    private readonly INotificationService _notificationService;
    /// <summary>
    /// Owns the preroll list's default and automatic selection; SkipSetPrerollInit tells whether a
    /// preroll change came from this service rather than from the user.
    /// </summary>
    private readonly IVideoPrerollService _preRollService;
    private readonly IVideoTelemetry _videoTelemetry;
    private readonly INavigationStateProvider _stateProvider;
    /// <summary>
    /// Posts work back to the UI thread, for example the delayed telemetry handler in
    /// TrackVideoPlayerDisplayed and re-enabling AddEditEnabled after a clip is added.
    /// </summary>
    private readonly IDispatcherWrapper _dispatcher;
    private readonly ReactiveCommand<Unit> _addClipToEditCommand;
    private readonly ReactiveCommand<Unit> _applyEditChangesCommand;
    private readonly ReactiveCommand<Unit> _clearEditListCommand;
    private readonly ReactiveCommand<Unit> _closeEditorDownloadMessageBoxControlCommand;
    private readonly ReactiveCommand<Unit> _editCommand;
    private readonly ReactiveCommand<Unit> _hideChangEditsCommand;
    private readonly ReactiveCommand<Unit> _hideEditSlideoutCommand;
    private readonly ReactiveCommand<Unit> _hideStripCommand;
    private readonly ReactiveCommand<Unit> _newEditApplyCommand;
    private readonly ReactiveCommand<Unit> _newEditCancelCommand;
    private readonly ReactiveCommand<Unit> _openDownloadEditorLinkCommand;
    private readonly ReactiveCommand<Unit> _playbackCommand;
    private readonly ReactiveCommand<Unit> _returnToGameCommand;
    private readonly ReactiveCommand<string, Unit> _sendToNetEditorCommand;
    private readonly ReactiveCommand<Unit> _showChangeEditsCommand;
    private readonly ReactiveCommand<Unit> _showInfoCacheCommand;
    private readonly ReactiveCommand<Unit> _showPitchChartCommand;
    private readonly ReactiveCommand<Unit> _showSideBySidePlayCommand;
    private readonly ReactiveCommand<Unit> _showSprayChartCommand;

    private readonly IReactiveDerivedList<VideoAsset> _filteredDataPanelAssets;
    /// <summary>
    /// Holds the data-panel playlist and its last selected video while at-bat mode is on, so that
    /// leaving at-bat mode can restore them; in single-game views it also keeps the playlist
    /// visibility between openings.
    /// </summary>
    private readonly VideoViewState _videoViewState = new VideoViewState();
    /// <summary>
    /// Keyed by chart hash. Holds the camera angles last read from that chart's data filter, so
    /// IsCameraAngleFilterSelectionChanged can tell the player whether the selection differs from
    /// the previous visit.
    /// </summary>
    private readonly Dictionary<int, VideoCameraAngle[]> _selectedCameraAngleFilterAnglesPerChart = new Dictionary<int, VideoCameraAngle[]>();
    /// <summary>
    /// Keyed by chart hash. Holds the CalculateMainFilterHash value last seen for that chart,
    /// compared by IsMainFilterChanged.
    /// </summary>
    private readonly Dictionary<int, int> _mainFilterPerChart = new Dictionary<int, int>();
    /// <summary>
    /// Edits built by AddNewEdit that the provider has not created yet; UpdateEdits drains this
    /// list and puts back the ones whose creation failed.
    /// </summary>
    private readonly List<CustomerEdit> _newEdits = new List<CustomerEdit>();
    /// <summary>
    /// Full playlist, pickoff assets included; PlayList is a derived view of it filtered by
    /// IsPickoff, so any change to the filter flags needs a Reset of that view.
    /// </summary>
    private readonly IReactiveList<VideoAsset> PlaylistWithPickoffs = new ReactiveList<VideoAsset>();


    private IReactiveDerivedList<VideoAsset> _playlist;
    /// <summary>
    /// Assets passed to ShowVideoPlaylist after sorting and removing assets without video; they
    /// become the playlist source whenever no at-bat is selected.
    /// </summary>
    private ReactiveList<VideoAsset> _dataPanelAssets = new ReactiveList<VideoAsset>();

    private bool _areVideoControlsEnabled;
    private bool _dataPanelVideo;
    private bool _isAlreadyInitializedFromSideBySide;
    private bool _isAtBatVideoMode;
    private bool _isAtBatVideoEnabled = true;
    private bool _isEditorDownloadOpened;
    private bool _isFromSingleGame;
    /// <summary>
    /// While true, ReloadPlaylistAndKeepSelectionAsync returns at once, so asset-type and preroll
    /// selection changes made during setup do not rebuild a half-built playlist.
    /// </summary>
    private bool _skipReloadPlaylist;
    /// <summary>
    /// Turned on by TrackVideoPlayerDisplayed and off when the user changes; no user-action
    /// telemetry is sent until the player has been reported as opened.
    /// </summary>
    private bool _videoTelemetryActive;
    /// <summary>
    /// This flag and the four after it are raised inside try/finally blocks around programmatic
    /// changes, so the handlers they guard skip telemetry for those changes only.
    /// </summary>
    private bool _suppressEventSelectionTelemetry;
    private bool _suppressPlaylistIndexTelemetry;
    private bool _suppressAtBatSelectionTelemetry;
    private bool _suppressShowPickoffTelemetry;
    private bool _suppressPaneTelemetry;

    private int _screenModeSelectedIndex;

    private OverlayParameters? _overlayParameters;
    private User _currentUser;
    private VideoAsset _lastSelectedVideo;
    /// <summary>
    /// LastSelectedVideo saved by ClosePlayerAsync before the side-by-side view opens, and restored
    /// by RestartPlayerAsync when this player comes back.
    /// </summary>
    private VideoAsset _lastSelectedVideoBackup;
    /// <summary>
    /// Created only by ShowVideoAtBatSingleGameAsync and reset to null by ShowVideoPlaylist; when
    /// present, GoToSideBySidePlayerView fills in the current event and pickoff setting before
    /// passing it on.
    /// </summary>
    private VideoCompareSettingsAtBatSingleGame _videoCompareSettingsAtBatSingleGame;
    private string _newEditName;
    private IEnumerable<ISelectableModel<CustomerEdit>> _selectedEdits;
    private bool _isChangeEditsVisible;
    private bool _isEditsChangeVisible;
    private bool _showPopupIsChecked;
    private bool _editSlideOutIsChecked;
    private string _sendToEditorStatus;
    private bool _isPlayerAtBats;
    private IReadOnlyGame _game;
    private IReadOnlyInningHalf _inningHalf;
    private IEnumerable<ISelectableModel<IReadOnlyAtBat>> _atBats;
    private ISelectableModel<IReadOnlyAtBat> _selectedAtBat;
    /// <summary>
    /// Created on first read of PitchesWithPosition and then kept, because it is derived from the
    /// _atBatEventsWithPickoffs instance, which is never replaced.
    /// </summary>
    private IReactiveDerivedList<ISelectableModel<IReadOnlyAtBatVideoEvent>> _pitchesWithPosition;
    private ISelectableModel<IReadOnlyAtBatVideoEvent> _lastSelectedEvent;
    private ISelectableModel<IReadOnlyAtBatVideoEvent> _selectedEvent;
    private bool _isClosing;
    private bool _isInEditMode;
    private bool _isPlayListVisible;
    private string _bipResult;
    private string _bipType;
    private string _nonBipResult;
    private bool _showSprayChart;
    /// <summary>
    /// Pickoff setting given to the last ShowVideoPlaylist call; reused for multi-game and
    /// multi-practice at-bat requests and when the saved data-panel playlist is restored.
    /// </summary>
    private bool _showPickoffByDefault;
    private bool _showPickoff;
    private bool _showPickoffSwitch;
    /// <summary>
    /// Listener on the multi-entity data filter loading state, set by SetDisableAtBatFromDataFilter
    /// and disposed each time that method runs again.
    /// </summary>
    private IDisposable _dataFilterLoadingListener;
    #endregion

    #region Observables Collections
    /// <summary>
    /// Loaded once through InitLoad with the localized asset types; its Selected item drives
    /// playlist filtering in UpdatePlaylist and SetSelectedEvent.
    /// </summary>
    public ILoadableCollectionEx<NamedModel<VideoAssetType>> VideoAssetTypes { get; } = new LoadableCollectionEx<NamedModel<VideoAssetType>>(true, false);
    public ILoadableCollectionEx<NamedModel<TimeSpan>> VideoPrerolls { get; } = new LoadableCollectionEx<NamedModel<TimeSpan>>(true, false);
    #endregion
    #region ViewModels and information
    private bool _addEditEnabled = true;

    public IReactiveList<ISelectableModel<CustomerEdit>> AllEdits { get; } = new ReactiveList<ISelectableModel<CustomerEdit>>();

    /// <summary>
    /// Events of the current at-bat or the current asset's event, pickoffs included; kept as one
    /// instance so derived views such as AtBatEvents and PitchesWithPosition follow its changes.
    /// </summary>
    private readonly ReactiveList<ISelectableModel<IReadOnlyAtBatVideoEvent>> _atBatEventsWithPickoffs = new ReactiveList<ISelectableModel<IReadOnlyAtBatVideoEvent>>();
    private bool _isStripVisible = true;
    private bool _showPitchChart = true;

    public VideoViewContext ViewContext { get; set; } = new VideoViewContext();
    #endregion

    /// <summary>
    /// Checks and stores dependencies, then wires subscriptions between this view model, the player
    /// and the state providers; every subscription is tied to this object's lifetime through
    /// DisposeWith.
    /// </summary>
    public MultiAngleVideoViewModel(
        INavigationStateProvider stateProvider,
        IConfigurationProvider configurationProvider,
        IManageClipEdits clipEditsProvider,
        IMultiAngleVideoPlayer videoPlayer,
        IEditorLauncher editorLauncher,
        INotificationService notificationService,
        ILocalizationStateProvider localizationStateProvider,
        IMultiGameDataFilterStateProvider dataFilterStateProvider,
        IGameStateProvider gameStateProvider,
        IMultiGameStateProvider multiGameStateProvider,
        IMultiPracticeStateProvider multiPracticeStateProvider,
        IApplicationStateProvider appState,
        IVideoPrerollService preRollService,
        ILocalizationService localizationService,
        IVideoTelemetry videoTelemetry,
        IDispatcherWrapper dispatcher)
    {
        ArgumentNullException.ThrowIfNull(dispatcher);
        ArgumentNullException.ThrowIfNull(localizationStateProvider);
        ArgumentNullException.ThrowIfNull(appState);
        ArgumentNullException.ThrowIfNull(stateProvider);
        ArgumentNullException.ThrowIfNull(configurationProvider);
        ArgumentNullException.ThrowIfNull(clipEditsProvider);
        ArgumentNullException.ThrowIfNull(notificationService);
        ArgumentNullException.ThrowIfNull(dataFilterStateProvider);
        ArgumentNullException.ThrowIfNull(gameStateProvider);
        ArgumentNullException.ThrowIfNull(multiGameStateProvider);
        ArgumentNullException.ThrowIfNull(multiPracticeStateProvider);
        ArgumentNullException.ThrowIfNull(localizationService);
        ArgumentNullException.ThrowIfNull(videoPlayer);
        ArgumentNullException.ThrowIfNull(preRollService);
        ArgumentNullException.ThrowIfNull(videoTelemetry);

        _stateProvider = stateProvider;
        ConfigurationProvider = configurationProvider;
        _clipEditsProvider = clipEditsProvider;
        _notificationService = notificationService;
        _dataFilterStateProvider = dataFilterStateProvider;
        _gameStateProvider = gameStateProvider;
        _multiGameStateProvider = multiGameStateProvider;
        _multiPracticeStateProvider = multiPracticeStateProvider;
        _localizationService = localizationService;
        VideoPlayer = videoPlayer;
        _preRollService = preRollService;
        _videoTelemetry = videoTelemetry;
        _dispatcher = dispatcher;

        // The player starts with the configured default quality; each ShowVideo call sets it
        // again.
        SetVideoQuality(configurationProvider.DefaultVideoQuality);

        // StartWith seeds _currentUser with the current state, so it is set before the first
        // change arrives.
        appState.Changed
            .Select(x => x.New)
            .StartWith(appState.Current)
            .Subscribe(x => _currentUser = x.User)
            .DisposeWith(this);

        // Equal assets, as judged by VideoAssetEqualityComparers.Default, are dropped, so
        // re-setting the same asset does not re-run OnVideoPlayerSelectedAssetChanged; null hashes
        // to -1 so it can still be compared.
        VideoPlayer.WhenAnyValue(_ => _.SelectedAsset)
            .DistinctUntilChanged(new FuncEqualityComparer<VideoAsset>(
                VideoAssetEqualityComparers.Default,
                asset => asset != null ? asset.GetHashCode() : -1))
            .Subscribe(OnVideoPlayerSelectedAssetChanged)
            .DisposeWith(this);

        // SelectedVideoIndex reads straight from the player, so its change notice has to be raised
        // here when the player's index moves.
        VideoPlayer.WhenAnyValue(_ => _.SelectedPlaylistIndex)
            .Subscribe(_ => this.RaisePropertyChanged(nameof(SelectedVideoIndex)))
            .DisposeWith(this);

        // Throttled on the UI thread; controls are enabled only while an asset is selected, and
        // SelectedAngleVideo is re-read because it depends on that asset.
        VideoPlayer.WhenAnyValue(_ => _.SelectedAsset)
            .ThrottleOnUISmall()
            .Subscribe(selectedAsset =>
            {
                AreVideoControlsEnabled = selectedAsset != null;
                this.RaisePropertiesChanged(new[] { nameof(SelectedAngleVideo) });
            })
            .DisposeWith(this);

        // Skip(1) ignores the initial value. Each new game recomputes the practice flags, and a
        // pane that no longer fits the game falls back to Playlist; for example, the
        // TrainingWorkout pane with a regular game gives resetPane true.
        this.WhenAnyValue(_ => _.Game)
            .Skip(1)
            .Subscribe(game =>
            {
                IsPracticeGame = game is PracticeSession;
                IsBattingPractice = game.IsPracticeSessionOfType(new[] { PracticeSessionType.BattingPractice });
                IsTrainingWorkout = game.IsPracticeSessionOfType(new[] { PracticeSessionType.TrainingWorkout });
                IsBullpen = game.IsPracticeSessionOfType(new[] { PracticeSessionType.Bullpen });
                IsBallTrackingDataVisible = !IsTrainingWorkout;

                bool resetPane = SelectedPane switch
                {
                    PaneDetails.Details => IsTrainingWorkout,
                    PaneDetails.TrainingWorkout => !IsTrainingWorkout,
                    PaneDetails.BallTracking => !IsBallTrackingDataVisible,
                    _ => false
                };

                if (resetPane)
                {
                    SelectedPane = PaneDetails.Playlist;
                }
            })
            .DisposeWith(this);

        // Enabled only while the view is not closing, so a second press cannot start another
        // close.
        _returnToGameCommand = ReactiveCommandFactory.Create(this.WhenAnyValue(vm => vm.IsClosing).Select(value => !value), () => { ReturnToGame(); });
        // Playback and Edit are enabled in opposite IsInEditMode states, so only one of them can
        // run at a time.
        _playbackCommand = ReactiveCommandFactory.Create(this.WhenAnyValue(vm => vm.IsInEditMode), () => IsInEditMode = false);
        _editCommand = ReactiveCommandFactory.Create(this.WhenAnyValue(vm => vm.IsInEditMode).Select(value => !value), () => IsInEditMode = true);
        _hideStripCommand = ReactiveCommandFactory.Create(() => IsStripVisible = !IsStripVisible);
        _hideEditSlideoutCommand = ReactiveCommandFactory.Create(() => EditSlideOutIsChecked = false);
        // The chained assignment sets ShowPopupIsChecked to false first, then IsChangeEditsVisible
        // to that same false.
        _hideChangEditsCommand = ReactiveCommandFactory.Create(() => IsChangeEditsVisible = ShowPopupIsChecked = false);
        _newEditCancelCommand = ReactiveCommandFactory.Create(() => ShowPopupIsChecked = false);
        // Closes the popup, adds the named edit (an empty name adds nothing), then clears the name
        // for the next entry.
        _newEditApplyCommand = ReactiveCommandFactory.Create(() =>
        {
            ShowPopupIsChecked = false;
            AddNewEdit(NewEditName);
            NewEditName = string.Empty;
        });
        _clearEditListCommand = ReactiveCommandFactory.Create(() =>
        {
            foreach (var edit in AllEdits)
            {
                edit.IsSelected = false;
            }
        });
        // Creates the pending edits first so that they have ids, then snapshots the selected edits
        // into SelectedEdits, which AddClipToEditsAsync later iterates.
        _applyEditChangesCommand = ReactiveCommandFactory.CreateAsyncTask(async () =>
        {
            await UpdateEdits();
            SelectedEdits = AllEdits.Where(x => x.IsSelected).ToList();
            IsChangeEditsVisible = ShowPopupIsChecked = false;
        });
        _showChangeEditsCommand = ReactiveCommandFactory.Create(() =>
        {
            IsChangeEditsVisible = true;
            EditSlideOutIsChecked = false;
        });
        _addClipToEditCommand = ReactiveCommandFactory.CreateAsyncTask(AddClipToEdit);
        _showInfoCacheCommand = ReactiveCommandFactory.Create(() => stateProvider.ShowInfoCache.Send());
        _showSideBySidePlayCommand = ReactiveCommandFactory.Create(GoToSideBySidePlayerView);

        // The loader returns the two localized asset types from BuildVideoAssetTypes;
        // BuildDefaultVideoAssetTypes then loads them and picks the initial selection before the
        // SelectedChanged subscription below exists.
        VideoAssetTypes.InitLoad(t => Task.FromResult(BuildVideoAssetTypes(localizationService)));
        BuildDefaultVideoAssetTypes(configurationProvider);

        // A new asset type rebuilds the playlist from its source and keeps the current event
        // selected, running on the main thread.
        VideoAssetTypes.SelectedChanged
            .SubscribeAsync(async _ => await ReloadPlaylistAndKeepSelectionAsync(true), RxApp.MainThreadScheduler)
            .DisposeWith(this);

        // Binds the preroll service to the player and the preroll list; the last argument is
        // passed through unchanged.
        _preRollService.Init(VideoPlayer, VideoPrerolls, 0);

        // Null and repeated prerolls are dropped. Whether the change came from the service is
        // captured at once, before the async reload, so that telemetry in OnSelectedPreRollChanged
        // counts only user changes.
        VideoPrerolls.SelectedChanged
            .Where(p => p != null)
            .DistinctUntilChanged()
            .Select(p => (Preroll: p, IsProgrammatic: _preRollService.SkipSetPrerollInit))
            .SubscribeAsync(async x =>
            {
                _preRollService.OnSelectedPrerollChanged(LastSelectedEvent?.Model, x.Preroll);
                await ReloadPlaylistAndKeepSelectionAsync(true);
                OnSelectedPreRollChanged(x.Preroll.Model, x.IsProgrammatic);
            }, RxApp.MainThreadScheduler)
            .DisposeWith(this);

        // Footer command; a null angle makes SendToNetEditorAsync fall back to the player's
        // current angle.
        _sendToNetEditorCommand = ReactiveCommand.CreateFromTask<string>(async angle =>
            await SendToNetEditorAsync(editorLauncher, angle, null, "footer"));

        // Fullscreen is left first so the editor launch and any status message appear over the
        // normal view.
        var sendToNetEditorFromFullScreenCommand = ReactiveCommand.CreateFromTask<string>(async angle =>
        {
            VideoPlayer.ExitFullScreenCommand.Execute(null);
            await SendToNetEditorAsync(editorLauncher, angle, null, "fullscreen");
        });
        VideoPlayer.SendToNetEditorCommand = sendToNetEditorFromFullScreenCommand;

        // Tuple items are the player id, the angle and the source; a null source is reported as
        // "playerHeader".
        var sendToNetEditorFromPlayerCommand = ReactiveCommand.CreateFromTask<Tuple<int, string, string>>(async tuple =>
        {
            VideoPlayer.ExitFullScreenCommand.Execute(null);
            await SendToNetEditorAsync(editorLauncher, tuple.Item2, tuple.Item1, tuple.Item3 ?? "playerHeader");
        });
        VideoPlayer.SendToNetEditorFromPlayerCommand = sendToNetEditorFromPlayerCommand;

        // Toggles the edit slide-out; the value flows back to the player through the
        // EditSlideOutIsChecked subscription below.
        VideoPlayer.OpenEditsSlideOutCommand = ReactiveCommand.Create(() => EditSlideOutIsChecked = !EditSlideOutIsChecked);
        VideoPlayer.VideoPlayerViewOptionShowHeaderCommand = ReactiveCommand.Create(() =>
        {
            VideoPlayer.IsPlayerContainerVisible = !VideoPlayer.IsPlayerContainerVisible;
            TrackVideoViewOptionToggled("app.videoAngleNamesToggled", "User toggled camera angle names in video player", VideoPlayer.IsPlayerContainerVisible);
        });
        VideoPlayer.VideoPlayerViewOptionShowFooterCommand = ReactiveCommand.Create(() =>
        {
            VideoPlayer.ShouldDisplayEventInfo = !VideoPlayer.ShouldDisplayEventInfo;
            TrackVideoViewOptionToggled("app.videoDetailedPitchInfoToggled", "User toggled detailed pitch info in video player", VideoPlayer.ShouldDisplayEventInfo);
        });

        // The spray-chart and pitch-chart commands swap the two views, and each is enabled only
        // while the other view is shown.
        _showSprayChartCommand = ReactiveCommandFactory.Create(this.WhenAnyValue(vm => vm.ShowPitchChart), () =>
        {
            ShowPitchChart = false;
            ShowSprayChart = true;
            TrackVideoDetailsViewChanged("stadiumView");
        });
        _showPitchChartCommand = ReactiveCommandFactory.Create(this.WhenAnyValue(vm => vm.ShowPitchChart).Select(value => !value), () =>
        {
            ShowPitchChart = true;
            ShowSprayChart = false;
            TrackVideoDetailsViewChanged("pitchView");
        });

        // On a culture change the asset-type and preroll names are rebuilt in the new language,
        // with playlist reloads skipped while they are rebuilt.
        localizationStateProvider.CurrentCultureChanged.Listen(this, () =>
        {
            UpdateAndSetDefaultVideoAssetTypesAndPrerolls(configurationProvider);
            VideoPlayer.UpdateLocalizedTerms();
        });

        // At-bat results requested by OnAtBatVideoModeChanged arrive here and are shown with the
        // pickoff setting of the last ShowVideoPlaylist call.
        _multiGameStateProvider.ShowAtBatVideo.Listen(this, atBatInfo => { ShowVideoAtBatMultiGameAsync(atBatInfo, _showPickoffByDefault); });
        _multiPracticeStateProvider.ShowAtBatVideo.Listen(this, atBatInfo => { ShowVideoAtBatMultiGameAsync(atBatInfo, _showPickoffByDefault); });

        _closeEditorDownloadMessageBoxControlCommand = ReactiveCommandFactory.Create(() => IsEditorDownloadOpened = false);
        _openDownloadEditorLinkCommand = ReactiveCommandFactory.Create(DownloadTheEditorApp);

        // Only non-null selections are copied, so LastSelectedEvent keeps the previous event after
        // SelectedEvent is cleared; the preroll change handler relies on that value.
        this.WhenAnyValue(v => v.SelectedEvent)
            .Where(v => v != null)
            .Subscribe(v => LastSelectedEvent = v)
            .DisposeWith(this);

        // Each non-null last video refreshes the player's event text; null is skipped so the old
        // text stays.
        this.WhenAnyValue(v => v.LastSelectedVideo)
            .Where(v => v != null)
            .Subscribe(SetEventInfo)
            .DisposeWith(this);

        // Full volume but muted, so unmuting plays at full level.
        videoPlayer.Volume = 1d;
        videoPlayer.IsMuted = true;

        // Skip(1) ignores the initial selection. Changes are logged and the selected name is
        // pushed to the player, while player-side changes come back through
        // OnSelectedVideoAssetTypeChanged.
        this.WhenAnyValue(vm => vm.VideoAssetTypes.Selected)
            .Skip(1)
            .WhereNotNull()
            .Subscribe(s =>
            {
                OnSelectedAssetTypeChanged(s.Model);
                VideoPlayer.SelectedVideoAssetType = s.Name;
            })
            .DisposeWith(this);

        // Toggling at-bat mode saves or restores the playlist asynchronously on the main thread.
        this.WhenAnyValue(vm => vm.IsAtBatVideoMode)
            .SubscribeAsync(OnAtBatVideoModeChanged, RxApp.MainThreadScheduler)
            .DisposeWith(this);

        this.WhenAnyValue(vm => vm.ShowPickoff)
            .Subscribe(_ => OnShowPickoff())
            .DisposeWith(this);

        // The initial pane value is skipped, so only later pane changes are reported.
        this.WhenAnyValue(vm => vm.SelectedPane)
            .Skip(1)
            .Subscribe(TrackVideoPaneChanged)
            .DisposeWith(this);

        VideoPlayer.WhenAnyValue(vm => vm.CurrentAngle)
            .Skip(1)
            .WhereNotNull()
            .Subscribe(OnCurrentAngleChanged)
            .DisposeWith(this);

        VideoPlayer.WhenAnyValue(vm => vm.SelectedVideoAssetType)
            .Skip(1)
            .WhereNotNull()
            .Subscribe(OnSelectedVideoAssetTypeChanged)
            .DisposeWith(this);

        // No Skip here, so the index matches the player's layout from the start.
        VideoPlayer.WhenAnyValue(vm => vm.VideoScreenMode)
            .Subscribe(OnSelectedScreenModeSelectedIndexChanged)
            .DisposeWith(this);

        this.WhenAnyValue(vm => vm.AddEditEnabled)
            .Subscribe(enabled => VideoPlayer.AddEditEnabled = enabled)
            .DisposeWith(this);

        this.WhenAnyValue(vm => vm.EditSlideOutIsChecked)
            .Subscribe(isChecked => VideoPlayer.EditSlideOutIsChecked = isChecked)
            .DisposeWith(this);

        // On a user change all per-user video state is reset: selections, saved playlists,
        // per-chart filter memory and telemetry activity; defaults are rebuilt for the new user.
        appState.Changed
            .Where(x => x.Reason == ApplicationStateChangeReason.UserChanged)
            .ObserveOnUI()
            .Subscribe(_ =>
            {
                _lastSelectedVideoBackup = null;
                _videoTelemetryActive = false;
                VideoAssetTypes.Selected = null;
                VideoPrerolls.Selected = null;
                UpdateAndSetDefaultVideoAssetTypesAndPrerolls(configurationProvider);
                VideoPlayer.ShouldDisplayEventInfo = false;
                VideoPlayer.ClearState();
                _videoViewState.ClearState();
                _preRollService.Clear();
                _dataPanelAssets.Clear();
                PlaylistWithPickoffs.Clear();
                LastSelectedEvent = null;
                LastSelectedVideo = null;
                // The pane reset is programmatic, so pane telemetry is suppressed around it.
                _suppressPaneTelemetry = true;
                try
                {
                    SelectedPane = PaneDetails.Playlist;
                }
                finally
                {
                    _suppressPaneTelemetry = false;
                }
                // -1 only raises the change notice and does not move the player.
                SelectedVideoIndex = -1;
                _selectedCameraAngleFilterAnglesPerChart.Clear();
                _mainFilterPerChart.Clear();
            })
            .DisposeWith(this);

        // Both derived views filter through IsPickoff; that predicate reads mutable fields, so
        // OnShowPickoff must Reset these views for a new setting to apply.
        _playlist = PlaylistWithPickoffs.CreateDerivedCollection(p => p, IsPickoff);
        _filteredDataPanelAssets = _dataPanelAssets.CreateDerivedCollection(a => a, IsPickoff);
    }

    public IReactiveDerivedList<VideoAsset> PlayList => _playlist;

    /// <summary>
    /// Never assigned, so it stays null.
    /// </summary>
    public object PlayListChanged { get; }

    public IConfigurationProvider ConfigurationProvider { get; }

    public IMultiAngleVideoPlayer VideoPlayer { get; }

    public ICommand ReturnToGameCommand => _returnToGameCommand;
    public ICommand PlaybackCommand => _playbackCommand;
    public ICommand EditCommand => _editCommand;
    public ICommand HideStripCommand => _hideStripCommand;
    public ICommand HideEditSlideoutCommand => _hideEditSlideoutCommand;
    public ICommand HideChangeEditsCommand => _hideChangEditsCommand;
    public ICommand NewEditCancelCommand => _newEditCancelCommand;
    public ICommand NewEditApplyCommand => _newEditApplyCommand;
    public ICommand ClearEditListCommand => _clearEditListCommand;
    public ICommand ApplyEditChangesCommand => _applyEditChangesCommand;
    public ICommand ShowChangeEditsCommand => _showChangeEditsCommand;
    public ICommand AddClipToEditCommand => _addClipToEditCommand;
    public ICommand SendToNetEditorCommand => _sendToNetEditorCommand;
    public ICommand ShowSprayChartCommand => _showSprayChartCommand;
    public ICommand ShowPitchChartCommand => _showPitchChartCommand;
    public ICommand ShowInfoCacheCommand => _showInfoCacheCommand;
    public ICommand ShowSideBySidePlayCommand => _showSideBySidePlayCommand;
    public ICommand CloseEditorDownloadMessageBoxControlCommand => _closeEditorDownloadMessageBoxControlCommand;
    public ICommand OpenDownloadEditorLinkCommand => _openDownloadEditorLinkCommand;

    /// <summary>
    /// Returns the selected asset's clip for the player's current angle; if that angle has no clip,
    /// it falls back to the clip with the lowest angle, or null when there is no asset.
    /// </summary>
    public VideoClip SelectedAngleVideo
    {
        get
        {
            if (VideoPlayer.SelectedAsset == null)
            {
                return null;
            }

            return VideoPlayer.SelectedAsset[VideoPlayer.CurrentAngle]
                   ?? VideoPlayer.SelectedAsset.AngleVideos.OrderBy(v => v.Angle).FirstOrDefault();
        }
    }

    /// <summary>
    /// Outside single-game views it reads the main player filter of the complete data filter; any
    /// missing link along that chain gives false.
    /// </summary>
    public bool IsPitcher
    {
        get
        {
            if (!ViewContext.IsSingleGame)
            {
                return _dataFilterStateProvider?.CompleteFilter?.GetCurrentOrDefault()?.Item2?.MainPlayerFilter?.IsPitcher() ?? false;
            }
            return false;
        }
    }

    public bool IsEditorDownloadOpened
    {
        get => _isEditorDownloadOpened;
        private set => this.RaiseAndSetIfChanged(ref _isEditorDownloadOpened, value);
    }

    /// <summary>
    /// Reads and writes the player's index. Setting -1 only raises the change notice. A different
    /// index moves the player and is reported as a playlist pick, unless suppressed or telemetry is
    /// not yet active.
    /// </summary>
    public int SelectedVideoIndex
    {
        get => VideoPlayer.SelectedPlaylistIndex;
        set
        {
            if (value == -1)
            {
                this.RaisePropertyChanged();
                return;
            }

            if (value != VideoPlayer.SelectedPlaylistIndex)
            {
                VideoPlayer.SelectVideoByIndex(value);
                if (!_suppressPlaylistIndexTelemetry && _videoTelemetryActive)
                {
                    TrackVideoEventSelectedFromPlaylist(value);
                }
            }
            this.RaisePropertyChanged();
        }
    }

    public VideoAsset LastSelectedVideo
    {
        get => _lastSelectedVideo;
        set => this.RaiseAndSetIfChanged(ref _lastSelectedVideo, value);
    }

    public IEnumerable<string> DataQuality { get; private set; }

    public bool AreVideoControlsEnabled
    {
        get => _areVideoControlsEnabled;
        // The player's controls read it from the player, as the side-by-side view sets it there.
        set => VideoPlayer.AreVideoControlsEnabled = this.RaiseAndSetIfChanged(ref _areVideoControlsEnabled, value);
    }

    public bool DataPanelVideo
    {
        get => _dataPanelVideo;
        set => this.RaiseAndSetIfChanged(ref _dataPanelVideo, value);
    }

    public bool IsAtBatVideoMode
    {
        get => _isAtBatVideoMode;
        set => this.RaiseAndSetIfChanged(ref _isAtBatVideoMode, value);
    }

    public bool IsFromSingleGame
    {
        get => _isFromSingleGame;
        set => this.RaiseAndSetIfChanged(ref _isFromSingleGame, value);
    }

    public bool IsAtBatVideoEnabled
    {
        get => _isAtBatVideoEnabled;
        set => this.RaiseAndSetIfChanged(ref _isAtBatVideoEnabled, value);
    }

    /// <summary>
    /// Equal values return early, so the layout is not pushed to the player again. The player's own
    /// layout changes come back through OnSelectedScreenModeSelectedIndexChanged, which writes the
    /// field directly and so does not push back.
    /// </summary>
    public int ScreenModeSelectedIndex
    {
        get => _screenModeSelectedIndex;
        set
        {
            if (_screenModeSelectedIndex == value)
            {
                return;
            }
            this.RaiseAndSetIfChanged(ref _screenModeSelectedIndex, value);
            VideoPlayer.VideoScreenMode = PlayersLayoutExtensions.GetIndexToPlayersLayout(_screenModeSelectedIndex);
        }
    }

    /// <summary>
    /// Yields two entries: Pitch and the enum's default value. Names are localized when a service
    /// is given, otherwise the enum's ToString is used.
    /// </summary>
    public static IEnumerable<NamedModel<VideoAssetType>> BuildVideoAssetTypes(ILocalizationService l)
    {
        return new[] { VideoAssetType.Pitch, default(VideoAssetType) }
            .Select(v => new NamedModel<VideoAssetType>(v, l != null ? l.Localize(v) : v.ToString()));
    }

    public static NamedModel<VideoAssetType> VideoAssetTypeLocalize(VideoAssetType videoAssetType, ILocalizationService l)
    {
        return new NamedModel<VideoAssetType>(videoAssetType, l != null ? l.Localize(videoAssetType) : videoAssetType.ToString());
    }

    /// <summary>
    /// Concatenates player type and the league, season, team and player ids into one string and
    /// hashes it, so the result only needs to match within this process's dictionaries.
    /// </summary>
    private static int CalculateMainFilterHash(PlayerFilter mainFilter)
    {
        return (mainFilter.PlayerType.ToString() + mainFilter.LeagueId.Id + mainFilter.SeasonId.Id + mainFilter.TeamId.Id + mainFilter.PlayerId.Id).GetHashCode();
    }

    /// <summary>
    /// Builds the player's event text from the asset, with the pitcher flag passed to localization.
    /// </summary>
    public void SetEventInfo(VideoAsset lastVideo)
    {
        string eventInfo = _localizationService.Localize(lastVideo, IsPitcher);
        VideoPlayer.SetEventInfo(eventInfo);
    }

    /// <summary>
    /// The player is disposed with this view model because the constructor wires subscriptions and
    /// commands into it.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
        base.Dispose(disposing);
        ((IDisposable)VideoPlayer)?.Dispose();
    }

    /// <summary>
    /// Marks telemetry active and reports the player as opened with the current asset type,
    /// preroll, view area and layout. Pitch and zero preroll are reported when nothing is selected.
    /// </summary>
    internal void TrackVideoPlayerDisplayed()
    {
        _videoTelemetryActive = true;
        _videoTelemetry.TrackVideoPlayerOpened(
            VideoTelemetryValues.MapAssetType(VideoAssetTypes.Selected?.Model ?? VideoAssetType.Pitch),
            VideoTelemetryValues.MapPrerollSeconds(VideoPrerolls.Selected?.Model ?? TimeSpan.Zero),
            VideoTelemetryValues.MapVideoPlayerViewArea(ViewContext.Mode),
            VideoTelemetryValues.MapScreenMode(VideoPlayer.VideoScreenMode));

        // Only when layout-change telemetry was suppressed for this opening is the flag cleared
        // and the bridge handler invoked.
        if (!VideoPlayerTelemetryBridge.SuppressLayoutChangeTelemetry)
        {
            return;
        }

        // Posted to the dispatcher, so it runs after the current UI work, such as the layout
        // change that the suppression was meant to skip.
        _dispatcher.Post(() =>
        {
            VideoPlayerTelemetryBridge.SuppressLayoutChangeTelemetry = false;
            VideoPlayerTelemetryBridge.OnVideoPlayerDisplayedFromSessionListHandler?.Invoke();
        });
    }

    /// <summary>
    /// Entry point for playlists. It resets selection state, takes the pickoff, preroll, angle and
    /// at-bat settings for the game type, then sorts the assets, builds the playlist and selects
    /// LastSelectedVideo or the first item.
    /// </summary>
    public async Task ShowVideoPlaylist(IEnumerable<VideoAsset> assets, ShowVideoOptions showVideoOptions, IPitchEvent preferredSelection = null, VideoAsset lastSelectedVideo = null, bool videoFromDataPanel = true, bool isAtBatVideoMode = false, bool isInitializedFromSideBySide = false, OverlayParameters? overlayParameters = null)
    {
        SetVideoQuality(ConfigurationProvider.DefaultVideoQuality);

        // Opening from the practice session list, or from a data panel with a known view mode,
        // suppresses exactly one following layout-change telemetry event.
        if (showVideoOptions.OpenedFromPracticeSessionList)
        {
            VideoPlayerTelemetryBridge.SuppressLayoutChangeTelemetry = true;
            VideoPlayerTelemetryBridge.SuppressNextLayoutChangeTelemetryCount = 1;
        }
        else if (videoFromDataPanel && ViewContext.Mode != default)
        {
            TelemetryViewContext.UpdateVideoPlayerViewArea(VideoTelemetryValues.MapVideoPlayerViewArea(ViewContext.Mode));
            VideoPlayerTelemetryBridge.SuppressLayoutChangeTelemetry = true;
            VideoPlayerTelemetryBridge.SuppressNextLayoutChangeTelemetryCount = 1;
        }

        _overlayParameters = overlayParameters;
        _isAlreadyInitializedFromSideBySide = isInitializedFromSideBySide;
        _videoCompareSettingsAtBatSingleGame = null;
        DataPanelVideo = videoFromDataPanel;
        // Written to the field rather than the property, so OnAtBatVideoModeChanged does not run
        // here; the change notice is raised at the end of this method.
        _isAtBatVideoMode = isAtBatVideoMode;
        bool isSingleGame = showVideoOptions.IsSingleGame;
        ShowPickoffSwitch = isAtBatVideoMode || isSingleGame;
        IsFromSingleGame = isSingleGame;

        // Programmatic pickoff change, so the pickoff toggle telemetry is suppressed for it.
        _suppressShowPickoffTelemetry = true;
        try
        {
            ShowPickoff = showVideoOptions.ShowPickoff;
        }
        finally
        {
            _suppressShowPickoffTelemetry = false;
        }

        _showPickoffByDefault = ShowPickoff;
        _dataPanelAssets.Clear();
        _selectedAtBat = null;
        InningHalf = null;
        AtBats = null;
        SelectedEvent = null;
        LastSelectedEvent = null;
        // An explicit last video wins; otherwise the preferred event's pitch asset is used.
        LastSelectedVideo = lastSelectedVideo ?? preferredSelection?.Assets[VideoAssetType.Pitch];
        Game = null;
        AtBatEventsWithPickoffs = null;
        // Outside single-game views the playlist is always visible; inside, the visibility saved
        // in the view state is restored.
        IsPlayListVisible = !IsFromSingleGame || _videoViewState.IsPlayListVisible;
        this.RaisePropertyChanged(nameof(IsPitcher));
        SendToEditorStatus = "";

        // The data source type chooses the default preroll: single-game reads the selected game,
        // practice is fixed, and the multi views read the data filter of the chart being played.
        DataSourceType? dataSourceType = showVideoOptions.GameType switch
        {
            GameType.SingleGame => _gameStateProvider.SelectedGame.GetCurrentOrDefault()?.Item2,
            GameType.PracticeGame => DataSourceType.Practice,
            GameType.MultiGame => _multiGameStateProvider.SelectedChartToPlayVideo.GetCurrentOrDefault()?.DataFilter?.DataSourceFilter?.DataSourceType,
            GameType.MultiPractice => _multiPracticeStateProvider.SelectedChartToPlayVideo.GetCurrentOrDefault()?.DataFilter?.DataSourceFilter?.DataSourceType,
            _ => null
        };

        _preRollService.SetDefaultPreroll(dataSourceType, showVideoOptions.PracticeType);
        SetAngleSelectedFromDataFilter();
        SetDisableAtBatFromDataFilter(showVideoOptions.GameType);

        // With no assets the player's selection is cleared and nothing else is loaded.
        if (assets == null)
        {
            await VideoPlayer.SetSelectedAsset(null, true, true);
            return;
        }

        // Still no video chosen: the first pitch asset among the preferred event's next pitches in
        // the game is used.
        if (LastSelectedVideo == null && preferredSelection != null && SelectedAtBat == null)
        {
            LastSelectedVideo = preferredSelection.NextPitchesInGame
                .SelectMany(p => p.Assets.Where(a => a.AssetType == VideoAssetType.Pitch))
                .FirstOrDefault();
        }

        // Sorted by game and order in game, with assets that have no video removed; Item1 holds
        // the kept assets.
        VideoAsset[] videoAssets = assets.SortByGameAndOrderInGame().RemoveNoVideoAssets().Item1;
        _dataPanelAssets.AddRange(videoAssets);

        // _selectedAtBat was cleared above, so this returns the pickoff-filtered data-panel
        // assets.
        IEnumerable<VideoAsset> playlist = GetPlayListFromAtBatOrDataPanel();
        if (lastSelectedVideo == null && LastSelectedVideo == null)
        {
            LastSelectedVideo = playlist?.FirstOrDefault();
        }

        // From the practice session list the load is awaited before the steps below; other callers
        // start it and continue.
        if (showVideoOptions.OpenedFromPracticeSessionList)
        {
            await SetPlaylistAsync(playlist, false, LastSelectedVideo, -1);
        }
        else
        {
            SetPlaylistAsync(playlist, false, LastSelectedVideo, -1);
        }

        // Returning from side-by-side, the item whose parent event matches LastSelectedVideo is
        // reselected; the index is set programmatically, so telemetry is suppressed.
        if (isInitializedFromSideBySide && LastSelectedVideo != null)
        {
            int index = PlayList.IndexOf(v => Equals(v.Parent, LastSelectedVideo.Parent));
            _suppressPlaylistIndexTelemetry = true;
            try
            {
                SelectedVideoIndex = index;
            }
            finally
            {
                _suppressPlaylistIndexTelemetry = false;
            }
        }

        // With no selection in the player, the selection handler is run directly for the first
        // playlist item, and the game and one-item event list are taken from it.
        if (VideoPlayer.SelectedAsset == null)
        {
            VideoAsset firstAsset = PlayList?.FirstOrDefault();
            AreVideoControlsEnabled = firstAsset != null;
            OnVideoPlayerSelectedAssetChanged(firstAsset);
            Game = firstAsset?.Game;
            AtBatEventsWithPickoffs = new[] { new SelectableModel<IReadOnlyAtBatVideoEvent>(firstAsset?.Parent, true) };
        }

        this.RaisePropertyChanged(nameof(PlayList));
        this.RaisePropertyChanged(nameof(IsAtBatVideoMode));
        this.RaisePropertyChanged(nameof(SelectedVideoIndex));
    }

    /// <summary>
    /// Sets up the single-game at-bat view: the at-bat list is either the batter's at-bats or the
    /// inning half's at-bats, then the given event's at-bat and the event itself are selected.
    /// </summary>
    public async Task ShowVideoAtBatSingleGameAsync(IReadOnlyAtBatVideoEvent videoEvent, bool isPlayerAtBats, bool showPickOffs, bool isInitializedFromSideBySide = false)
    {
        SetVideoQuality(ConfigurationProvider.DefaultVideoQuality);
        _dataPanelAssets.Clear();

        _suppressShowPickoffTelemetry = true;
        try
        {
            ShowPickoff = showPickOffs;
        }
        finally
        {
            _suppressShowPickoffTelemetry = false;
        }

        DataPanelVideo = false;
        IsAtBatVideoMode = false;
        IsFromSingleGame = true;
        IsPlayerAtBats = isPlayerAtBats;
        LastSelectedEvent = null;
        LastSelectedVideo = null;
        _isAlreadyInitializedFromSideBySide = isInitializedFromSideBySide;
        InningHalf = videoEvent.AtBat.InningHalf;
        Game = videoEvent.AtBat.InningHalf.Inning.Game;
        IsPlayListVisible = IsFromSingleGame && _videoViewState.IsPlayListVisible;
        ShowPickoffSwitch = true;
        _videoCompareSettingsAtBatSingleGame = new VideoCompareSettingsAtBatSingleGame { IsPlayerAtBats = isPlayerAtBats, ShowPickoffs = showPickOffs };
        this.RaisePropertyChanged(nameof(IsPitcher));
        SendToEditorStatus = "";
        // Blocks playlist reloads from preroll and selection changes until the at-bat playlist
        // below is built; cleared at the end of the method.
        _skipReloadPlaylist = true;

        // Practice sessions take the default preroll for their practice type; games use the
        // selected game's data source with the default practice type.
        if (Game is PracticeSession practiceSession)
        {
            _preRollService.SetDefaultPreroll(DataSourceType.Practice, practiceSession.PracticeType);
        }
        else
        {
            _preRollService.SetDefaultPreroll(_gameStateProvider.SelectedGame.GetCurrentOrDefault()?.Item2, default(PracticeSessionType));
        }

        SetAngleSelectedFromDataFilter();

        IEnumerable<IReadOnlyAtBat> atBats = Enumerable.Empty<IReadOnlyAtBat>();
        // For player at-bats the batter's at-bats as batter are listed, except in bullpen or
        // batting practice, where only this event's at-bat is listed. Otherwise the inning half's
        // at-bats are listed. An event that is not an IAtBatEvent leaves the list empty.
        if (isPlayerAtBats)
        {
            if (videoEvent is IAtBatEvent batterEvent)
            {
                atBats = !Game.IsPracticeSessionOfType(new[] { PracticeSessionType.Bullpen }) && !Game.IsPracticeSessionOfType(new[] { PracticeSessionType.BattingPractice })
                    ? batterEvent.BatterShift.GamePlayer.AtBatsAsBatter
                    : new[] { batterEvent.AtBat };
            }
        }
        else if (videoEvent is IAtBatEvent inningEvent)
        {
            atBats = inningEvent.AtBat.InningHalf.AtBats;
        }

        // Each at-bat is marked selected when it is the event's own at-bat, so exactly that one
        // starts checked.
        AtBats = atBats.Select(model => new SelectableModel<IReadOnlyAtBat>(model, model == videoEvent.AtBat)).ToArray();
        IReadOnlyAtBat selectedAtBat = AtBats.FirstOrDefault(vm => vm.Model == videoEvent.AtBat)?.Model;

        _suppressEventSelectionTelemetry = true;
        try
        {
            await SetSelectedAtBatAsync(selectedAtBat, videoEvent);
            // The event is found by database id, because the items in AtBatEvents are new wrappers
            // and may be other instances than videoEvent.
            SetSelectedEvent(AtBatEvents.FirstOrDefault(vm => ((IDatabaseIdEvent)vm.Model).Id == ((IDatabaseIdEvent)videoEvent).Id), true);
        }
        finally
        {
            _suppressEventSelectionTelemetry = false;
        }

        _skipReloadPlaylist = false;
    }

    private void DownloadTheEditorApp()
    {
        Pelberia.Helpers.OpenInBrowser(ConfigurationProvider.DownloadEditorUrl);
    }

    /// <summary>
    /// Resolves the angle name for the editor, reports the attempt, and launches the editor with
    /// the whole playlist while progress messages are marshalled to the UI. On success the player
    /// pauses and the status clears after three seconds.
    /// </summary>
    private async Task SendToNetEditorAsync(IEditorLauncher editorLauncher, string angle, int? playerId = null, string source = "footer")
    {
        try
        {
            if (angle == null)
            {
                angle = VideoPlayer.CurrentAngle;
            }

            angle = VideoPlayer.GetAngleNameForEditor(angle);
            TrackSendToEditorAttempt(angle, playerId, source);

            await editorLauncher.LaunchEditorAndSendPlaylist(
                PlayList,
                status => EnsureInvokeOnUI(() => SendToEditorStatus = status.Message),
                ConfigurationProvider.IsBaseball,
                angle);

            LogSendPlaylistToEditor(angle);
            await VideoPlayer.PauseSilently();

            // The one-shot timer is both subscribed and awaited, so the task finishes only after
            // the status text has been cleared.
            var clearStatusTimer = Observable.Interval(TimeSpan.FromSeconds(3), RxApp.MainThreadScheduler).Take(1);
            clearStatusTimer.Subscribe(n => SendToEditorStatus = "");
            await clearStatusTimer;
        }
        catch (Exception ex)
        {
            // The install-editor error message opens the download prompt instead of the generic
            // failure path.
            if (ex.Message == Errors.IntallEditorError)
            {
                await DownloadEditorAppRequestMessageAsync();
            }
            else
            {
                // Other failures show a status text and a message box, then clear the status after
                // three seconds without waiting for it.
                SendToEditorStatus = Errors.SendFailed;
                this.LogError("SynergyData", ex, null, null);
                _notificationService.ShowCustomMessage(Errors.SendFailed, Errors.ErrorHeader, MessageButtons.OK, MessageIcon.Error);
                Observable.Interval(TimeSpan.FromSeconds(3), RxApp.MainThreadScheduler)
                    .Take(1)
                    .Subscribe(n => SendToEditorStatus = "");
            }
        }
    }

    /// <summary>
    /// Pauses playback before the download message box is shown.
    /// </summary>
    private async Task DownloadEditorAppRequestMessageAsync()
    {
        await VideoPlayer.PauseSilently();
        IsEditorDownloadOpened = true;
    }

    /// <summary>
    /// Reloads the asset types and keeps the previous selection by model if it is still present;
    /// otherwise the configured default is chosen. The player then receives the same list.
    /// </summary>
    private void BuildDefaultVideoAssetTypes(IConfigurationProvider configurationProvider)
    {
        var selected = VideoAssetTypes.Selected;
        VideoAssetTypes.Load();
        VideoAssetTypes.Selected = VideoAssetTypes.FirstOrDefault(s => s.Model == selected?.Model)
                                   ?? VideoAssetTypes.FirstOrFirstOrDefault(x => x.Model == configurationProvider.DefaultVideoAssetType);
        VideoPlayer.LoadVideoAssets(VideoAssetTypes);
    }

    private void SetVideoQuality(VideoQuality videoQuality)
    {
        VideoPlayer.VideoQuality = videoQuality;
    }

    /// <summary>
    /// Skipped while reloads are blocked or no asset type is selected, because UpdatePlaylist
    /// filters by that type. Optionally rebuilds the playlist, then reloads the player on the item
    /// whose parent matches LastSelectedVideo, falling back to index 0.
    /// </summary>
    private async Task ReloadPlaylistAndKeepSelectionAsync(bool rebuildPlayList)
    {
        if (_skipReloadPlaylist || VideoAssetTypes.Selected == null)
        {
            return;
        }

        if (rebuildPlayList)
        {
            IEnumerable<VideoAsset> playlist = GetPlayListFromAtBatOrDataPanel();
            UpdatePlaylist(playlist.ToArray());
        }

        // Example: the last video's event was a pickoff that is now hidden, so IndexOf gives -1
        // and the first item is selected instead.
        int selectedPlaylistIndex = PlayList.IndexOf(p => Equals(p.Parent, LastSelectedVideo?.Parent));
        if (selectedPlaylistIndex == -1)
        {
            selectedPlaylistIndex = 0;
        }

        if (PlayList.Any())
        {
            // The player returns the index it actually selected; a mismatch is only logged as a
            // warning.
            int selectedIndexFromLoadPlayList = await VideoPlayer.LoadPlayList(
                PlayList,
                true,
                true,
                VideoPlayer.VideoQuality,
                ((IReadOnlyList<VideoAsset>)PlayList)[selectedPlaylistIndex],
                !_preRollService.SkipSetPrerollInit,
                true,
                selectedPlaylistIndex,
                1d);

            if (selectedIndexFromLoadPlayList != selectedPlaylistIndex)
            {
                this.LogWarning("VideoPlayer", "ReloadPlaylistAndKeepSelection: SelectedPlaylistIndex to set ({SelectedPlaylistIndex}) doesn't match with actual index set when loaded playlist ({SelectedIndexFromLoadPlayList})", new object[] { selectedPlaylistIndex, selectedIndexFromLoadPlayList });
            }
        }

        // The final index is set without playlist telemetry, since the user did not pick it.
        _suppressPlaylistIndexTelemetry = true;
        try
        {
            SelectedVideoIndex = selectedPlaylistIndex;
        }
        finally
        {
            _suppressPlaylistIndexTelemetry = false;
        }
    }

    /// <summary>
    /// Data-panel mode: the event list holds just the current asset's event, and a new event is
    /// selected without moving the player, which already shows it.
    /// </summary>
    private void SetSelectedGameAndPitchForPlaylist()
    {
        VideoAsset video = VideoPlayer.SelectedAsset;
        Game = video?.Game;

        if (video?.Parent != null)
        {
            if (SelectedEvent?.Model != video.Parent)
            {
                var selectedEvent = new SelectableModel<IReadOnlyAtBatVideoEvent>(video.Parent, true);
                AtBatEventsWithPickoffs = new[] { selectedEvent };
                SetSelectedEvent(selectedEvent, false);
            }
        }
        else
        {
            AtBatEventsWithPickoffs = null;
            SelectedEvent = null;
        }
    }

    /// <summary>
    /// At-bat mode: the current asset's event is looked up in the at-bat's events; if it is missing
    /// or the asset has no event, the event list and selection are cleared.
    /// </summary>
    private void SetSelectedPitchForAtBat()
    {
        VideoAsset video = VideoPlayer.SelectedAsset;

        if (video?.Parent != null)
        {
            if (SelectedEvent?.Model != video.Parent)
            {
                var selectedEvent = AtBatEvents.FirstOrDefault(p => p.Model == video.Parent);
                if (selectedEvent != null)
                {
                    SetSelectedEvent(selectedEvent, false);
                    return;
                }
                AtBatEventsWithPickoffs = null;
                SelectedEvent = null;
            }
        }
        else
        {
            AtBatEventsWithPickoffs = null;
            SelectedEvent = null;
        }
    }

    /// <summary>
    /// When every asset is from a training workout, the list is used as is. Otherwise only assets
    /// of the selected type are kept; if none match, one asset per event is kept. The current
    /// preroll is applied to each, and the list is replaced only when its contents differ.
    /// </summary>
    private void UpdatePlaylist(VideoAsset[] playlist)
    {
        if (playlist.All(p => p.Game.IsPracticeSessionOfType(new[] { PracticeSessionType.TrainingWorkout })))
        {
            PlaylistWithPickoffs.Replace(playlist, false);
            return;
        }

        VideoAsset[] assets = playlist
            .Where(x => x.AssetType == VideoAssetTypes.Selected.Model)
            .SortByGameAndOrderInGame()
            .ToArray();

        // Example: Pitch is selected but the events only have other asset types, so the first
        // asset of each event is used and the list is not empty.
        if (!assets.Any() && playlist.Any())
        {
            assets = playlist
                .GroupBy(v => v.Parent)
                .Select(v => v.First())
                .SortByGameAndOrderInGame()
                .ToArray();
        }

        TimeSpan preRoll = VideoPrerolls.Selected?.Model ?? TimeSpan.Zero;
        assets.DoNow(asset => asset.SetPreRollTime(preRoll));

        if (!PlaylistWithPickoffs.IsEquivalentTo(assets))
        {
            PlaylistWithPickoffs.Replace(assets, false);
        }
    }

    /// <summary>
    /// Rebuilds the playlist and loads it into the player. An explicit pitch index wins; otherwise
    /// the index of the item whose parent matches selectedAsset is used, or 0 when none matches.
    /// </summary>
    private async Task SetPlaylistAsync(IEnumerable<VideoAsset> playlist, bool reload = false, VideoAsset selectedAsset = null, int selectedPitchIndex = -1)
    {
        UpdatePlaylist(playlist.ToArray());

        int selectedAssetIndex = PlayList.IndexOf(a => Equals(a.Parent, selectedAsset?.Parent));
        if (selectedAssetIndex == -1)
        {
            selectedAssetIndex = 0;
        }

        int selectedItemIndex = selectedPitchIndex == -1 ? selectedAssetIndex : selectedPitchIndex;
        int selectedIndexFromLoadPlayList = await VideoPlayer.LoadPlayList(PlayList, true, reload, VideoPlayer.VideoQuality, selectedAsset, true, true, selectedItemIndex, 1d);

        if (selectedIndexFromLoadPlayList != selectedItemIndex)
        {
            this.LogWarning("VideoPlayer", "SetPlaylist: SelectedItemIndex to set ({SelectedItemIndex}) doesn't match with actual index set when loaded playlist ({SelectedIndexFromLoadPlayList})", new object[] { selectedItemIndex, selectedIndexFromLoadPlayList });
        }
    }

    /// <summary>
    /// Without a selected at-bat the filtered data-panel assets are used; with one, that at-bat's
    /// assets are used.
    /// </summary>
    private IEnumerable<VideoAsset> GetPlayListFromAtBatOrDataPanel()
    {
        if (SelectedAtBat == null)
        {
            return _filteredDataPanelAssets.ToArray();
        }

        return GetAtBatAssets(SelectedAtBat.Model);
    }

    /// <summary>
    /// In at-bat mode the at-bat and its events are multi-game types, and their assets are read
    /// through those types; otherwise the at-bat's own events are used. Assets without video are
    /// dropped either way.
    /// </summary>
    private VideoAsset[] GetAtBatAssets(IReadOnlyAtBat atBat, IEnumerable<IReadOnlyPitchEvent> atBatEvents = null)
    {
        if (_isAtBatVideoMode)
        {
            var multiGameAtBat = (MultiGameAtBat)atBat;
            return (atBatEvents ?? multiGameAtBat.GetAtBatEvents())
                .SelectMany(e => ((MultiGameEvent)e).Assets.RemoveNoVideoAssets().Item1)
                .ToArray();
        }

        return atBat.GetAtBatEvents()
            .SelectMany(e => e.Assets.RemoveNoVideoAssets().Item1)
            .ToArray();
    }

    /// <summary>
    /// Shows an at-bat computed for the multi-game or multi-practice views. All event and index
    /// selection here is programmatic, so both telemetry kinds are suppressed until the end.
    /// </summary>
    internal async Task ShowVideoAtBatMultiGameAsync(AtBatInfo atBatInfo, bool showPickOffs)
    {
        _suppressEventSelectionTelemetry = true;
        _suppressPlaylistIndexTelemetry = true;
        try
        {
            _dataPanelAssets.Clear();

            _suppressShowPickoffTelemetry = true;
            try
            {
                ShowPickoff = showPickOffs;
            }
            finally
            {
                _suppressShowPickoffTelemetry = false;
            }

            ShowPickoffSwitch = true;
            SetAngleSelectedFromDataFilter();

            AtBats = atBatInfo.AtBats
                .Select(model => new SelectableModel<IReadOnlyAtBat>(model, model == atBatInfo.SelectedPitch.AtBat))
                .ToArray();

            await SetSelectedAtBatAsync(atBatInfo.SelectedAtBat, atBatInfo.SelectedPitch);
            SetSelectedEvent(AtBatEvents.FirstOrDefault(vm => ((IDatabaseIdEvent)vm.Model).Id == ((IDatabaseIdEvent)atBatInfo.SelectedPitch).Id), true);
        }
        finally
        {
            _suppressEventSelectionTelemetry = false;
            _suppressPlaylistIndexTelemetry = false;
        }
    }

    /// <summary>
    /// Tells the player which camera angle the current chart's filter prefers and whether the
    /// filter changed since this chart was last seen. The angle name is the localized first ordered
    /// selection, or empty when nothing is selected.
    /// </summary>
    private void SetAngleSelectedFromDataFilter()
    {
        var chart = _multiGameStateProvider.SelectedChartToPlayVideo.GetCurrentOrDefault();
        // No chart gives hash 0, and then nothing is stored below.
        int chartHash = chart != null ? chart.GetHashCode() : 0;
        var cameraAngleFilter = chart?.DataFilter?.CameraAngleFilter;
        VideoCameraAngle[] selectedAngles = cameraAngleFilter?.OrderedSelected.ToArray();

        string angleName = cameraAngleFilter?.Selected?.Any() == true
            ? _localizationService.Localize(selectedAngles != null ? selectedAngles.FirstOrDefault() : default(VideoCameraAngle))
            : "";

        bool mainFilterChanged = IsMainFilterChanged(chartHash, chart?.DataFilter?.MainPlayerFilter, out int filterHash);
        bool angleSelectionChanged = IsCameraAngleFilterSelectionChanged(chartHash, selectedAngles);

        // A change in either the main filter or the angle selection counts as a change; the
        // non-short-circuit | evaluates both checks.
        VideoPlayer.UpdateAngleSelectedFromDataFilter(chartHash, angleName, mainFilterChanged | angleSelectionChanged, -1);

        // Only positive hashes are stored, so a chart whose hash is zero or negative is never
        // remembered and is reported as changed on every visit.
        if (chartHash > 0)
        {
            _selectedCameraAngleFilterAnglesPerChart[chartHash] = selectedAngles;
            _mainFilterPerChart[chartHash] = filterHash;
        }

        VideoPlayer.DataFilterSelectedAngles = selectedAngles?.Select(a => _localizationService.Localize(a)).ToArray();
    }

    /// <summary>
    /// A null filter reports a change with hash 0, and so does a chart not seen before; otherwise
    /// the new hash is compared with the stored one.
    /// </summary>
    private bool IsMainFilterChanged(int chartHash, PlayerFilter mainFilter, out int filterHash)
    {
        filterHash = 0;
        if (mainFilter == null)
        {
            return true;
        }

        filterHash = CalculateMainFilterHash(mainFilter);
        if (!_mainFilterPerChart.TryGetValue(chartHash, out int previousHash))
        {
            return true;
        }

        return filterHash != previousHash;
    }

    /// <summary>
    /// A chart not seen before counts as changed. Both null counts as unchanged and exactly one
    /// null as changed. Otherwise the arrays are compared in order, so the same angles in a new
    /// order count as changed.
    /// </summary>
    private bool IsCameraAngleFilterSelectionChanged(int chartHash, VideoCameraAngle[] currentAngles)
    {
        if (!_selectedCameraAngleFilterAnglesPerChart.TryGetValue(chartHash, out VideoCameraAngle[] previousAngles))
        {
            return true;
        }

        if (previousAngles == null && currentAngles == null)
        {
            return false;
        }

        if (previousAngles != null && currentAngles == null || previousAngles == null)
        {
            return true;
        }

        return !previousAngles.SequenceEqual(currentAngles);
    }

    private void SetDisableAtBatFromDataFilter(GameType gameType)
    {
        // Starts disabled. Only multi-game or multi-practice can enable it. While that filter is
        // still loading, it is enabled when loading ends without error. The previous content's
        // listener stops here.
        _dataFilterLoadingListener?.Dispose();
        IsAtBatVideoEnabled = false;

        IMultiEntityStateProvider entityStateProvider = gameType switch
        {
            GameType.MultiGame => _multiGameStateProvider,
            GameType.MultiPractice => _multiPracticeStateProvider,
            _ => null
        };

        if (entityStateProvider == null)
        {
            return;
        }

        var loadingState = entityStateProvider.DataFilterLoadingState.GetCurrentOrDefault();
        if (loadingState == null)
        {
            return;
        }

        if (loadingState.Item1)
        {
            // The listener disables at-bat video on error and otherwise enables it once loading
            // has ended.
            _dataFilterLoadingListener = entityStateProvider.DataFilterLoadingState.Listen(this, (isLoading, error) =>
            {
                if (error)
                {
                    IsAtBatVideoEnabled = false;
                    return;
                }
                IsAtBatVideoEnabled = !isLoading;
            });
            // Also tied to this view model's lifetime, so it stops when the view model is disposed
            // even if the method never runs again.
            _dataFilterLoadingListener.DisposeWith(this);
            return;
        }

        // Already loaded: at-bat video is enabled at once.
        IsAtBatVideoEnabled = true;
    }

    /// <summary>
    /// Reacts to the player's asset: it sets the ball-in-play and result texts, syncs the event
    /// selection, stores LastSelectedVideo and asks the preroll service to adjust for automatically
    /// created events.
    /// </summary>
    private void OnVideoPlayerSelectedAssetChanged(VideoAsset selectedAsset)
    {
        // Read before LastSelectedEvent can change, so the preroll service compares the previous
        // event's flag with the new one.
        bool? wasAutomaticallyCreated = LastSelectedEvent?.Model?.IsAutomaticallyCreated;

        if (selectedAsset != null)
        {
            // Training workout assets skip the result texts and always use the playlist-style
            // one-event selection.
            if (selectedAsset.Game.IsPracticeSessionOfType(new[] { PracticeSessionType.TrainingWorkout }))
            {
                SetSelectedGameAndPitchForPlaylist();
                LastSelectedVideo = selectedAsset;
                return;
            }

            // All three texts are cleared first, so an asset without a matching case leaves them
            // empty.
            BipType = BipResult = NonBipResult = string.Empty;

            // Practice pitches use the session's hit trajectory; other events use the at-bat's
            // trajectory unless it is Unknown.
            if ((selectedAsset.Game ?? Game) is PracticeSession && selectedAsset.Parent is Pitch pitch)
            {
                BipType = _localizationService.Localize(pitch.SessionHitTrajectory);
            }
            else if (selectedAsset.Parent != null && selectedAsset.Parent.AtBat.HitTrajectory != HitTrajectory.Unknown)
            {
                BipType = _localizationService.Localize(selectedAsset.Parent.AtBat.HitTrajectory);
            }

            string result = _localizationService.Localize(selectedAsset.Parent?.AtBat.Result ?? AtBatResult.Unknown);

            if (selectedAsset.Parent != null && selectedAsset.Parent.AtBat.Result.IsBallInPlay())
            {
                BipResult = result;
            }

            if (selectedAsset.Parent != null && selectedAsset.Parent.AtBat.Result.IsNonBallInPlay())
            {
                // A strikeout shown for a pitcher uses the pitcher strikeout text; every other
                // non-ball-in-play result uses the localized result.
                NonBipResult = selectedAsset.Parent.AtBat.Result != AtBatResult.Strikeout || !IsPitcher
                    ? result
                    : Pelberia.Baseball.Resources.Core.DataFilter.StrikeoutPitcher;
            }

            if (DataPanelVideo)
            {
                if (_isAtBatVideoMode)
                {
                    SetSelectedPitchForAtBat();
                }
                else
                {
                    SetSelectedGameAndPitchForPlaylist();
                }
            }
            else
            {
                // Outside data-panel playback the matching event is selected without moving the
                // player, which is already on that asset.
                var selectedEvent = AtBatEvents.FirstOrDefault(p => Equals(p.Model, VideoPlayer.SelectedAsset?.Parent));
                if (selectedEvent != null)
                {
                    SetSelectedEvent(selectedEvent, false);
                }
            }
        }

        LastSelectedVideo = selectedAsset;

        IAutoCreatableEvent parent = LastSelectedVideo?.Parent;
        if (parent != null)
        {
            _preRollService.SetPrerollAutomatically(parent.IsAutomaticallyCreated, wasAutomaticallyCreated);
        }
    }

    /// <summary>
    /// Ignored in single-game, practice and closing states. Turning at-bat mode on saves the
    /// data-panel playlist and asks the state provider to compute the at-bat, which returns through
    /// the ShowAtBatVideo listeners. Turning it off restores the saved playlist.
    /// </summary>
    private async Task OnAtBatVideoModeChanged(bool isAtBatVideoMode)
    {
        if (ViewContext.IsSingleGame || ViewContext.IsPractice || IsClosing)
        {
            return;
        }

        if ((ViewContext.IsMultiGame || ViewContext.IsReports) && _videoTelemetryActive)
        {
            TrackVideoPlaylistModeChanged(isAtBatVideoMode);
        }

        _suppressAtBatSelectionTelemetry = true;
        _suppressEventSelectionTelemetry = true;
        _suppressPlaylistIndexTelemetry = true;
        try
        {
            if (isAtBatVideoMode)
            {
                // Saved before the request, so leaving at-bat mode can return to the same list and
                // video.
                _videoViewState.SavePlaylist(_dataPanelAssets, LastSelectedVideo);

                if (ViewContext.IsMultiGame || ViewContext.IsReports)
                {
                    _multiGameStateProvider.CalculatePitchAtBat.Send(LastSelectedVideo?.Parent, _dataPanelAssets);
                    return;
                }

                if (ViewContext.IsMultiPractice)
                {
                    _multiPracticeStateProvider.CalculatePitchAtBat.Send(LastSelectedVideo?.Parent, _dataPanelAssets);
                    return;
                }
            }
            else if (_videoViewState.DataPanelAssets.Any())
            {
                await ShowVideoPlaylist(
                    _videoViewState.DataPanelAssets,
                    new ShowVideoOptions(ViewContext.GetGameType(), _showPickoffByDefault, ViewContext.PracticeType),
                    null,
                    _videoViewState.LastSelectedVideo,
                    DataPanelVideo,
                    IsAtBatVideoMode);
            }
        }
        finally
        {
            _suppressAtBatSelectionTelemetry = false;
            _suppressEventSelectionTelemetry = false;
            _suppressPlaylistIndexTelemetry = false;
        }
    }

    /// <summary>
    /// Reloads are blocked while the selections of both lists are rebuilt, so each reselection does
    /// not rebuild the playlist.
    /// </summary>
    private void UpdateAndSetDefaultVideoAssetTypesAndPrerolls(IConfigurationProvider configurationProvider)
    {
        _skipReloadPlaylist = true;
        BuildDefaultVideoAssetTypes(configurationProvider);
        _preRollService.BuildVideoPrerolls();
        _skipReloadPlaylist = false;
    }

    /// <summary>
    /// Applies a new pickoff setting where pickoffs can be hidden: single-game or at-bat views. The
    /// derived views are Reset so IsPickoff runs again; single-game also rebuilds the playlist,
    /// while at-bat mode only reselects.
    /// </summary>
    private void OnShowPickoff()
    {
        if (!_isFromSingleGame && !IsAtBatVideoMode)
        {
            return;
        }

        if (_isFromSingleGame)
        {
            _filteredDataPanelAssets.Reset();
        }

        _playlist.Reset();
        ReloadPlaylistAndKeepSelectionAsync(_isFromSingleGame);
        this.RaisePropertyChanged(nameof(AtBatEvents));
        this.RaisePropertyChanged(nameof(PlayList));
        this.RaisePropertyChanged(nameof(SelectedEvent));

        // Reported only for user toggles after the player has been opened.
        if (!_suppressShowPickoffTelemetry && _videoTelemetryActive)
        {
            _videoTelemetry.TrackUserAction("app.videoDisplayPickoffAttempts", "User toggled display pickoff attempts in video player", ShowPickoff ? "on" : "off", VideoTelemetryValues.MapVideoPlayerViewArea(ViewContext.Mode));
        }
    }

    /// <summary>
    /// Maps the player's asset type name back to the list entry, falling back to the first entry
    /// when no name matches.
    /// </summary>
    private void OnSelectedVideoAssetTypeChanged(string selected)
    {
        VideoAssetTypes.Selected = VideoAssetTypes.FirstOrDefault(s => s.Name == selected) ?? VideoAssetTypes.FirstOrDefault();
    }

    /// <summary>
    /// Closes the slide-out, then adds the current clip to the selected edits. On success the add
    /// button stays disabled for three seconds, and it is re-enabled through the dispatcher.
    /// </summary>
    private async Task AddClipToEdit()
    {
        _hideEditSlideoutCommand.Execute();

        if (await AddClipToEditsAsync())
        {
            AddEditEnabled = false;
            Observable.Interval(TimeSpan.FromSeconds(3), RxApp.MainThreadScheduler)
                .Take(1)
                .Subscribe(n => _dispatcher.InvokeAsync(() =>
                {
                    AddEditEnabled = true;
                    return Task.CompletedTask;
                }));
        }
    }

    private void OnSelectedScreenModeSelectedIndexChanged(PlayersLayout videoScreenMode)
    {
        _screenModeSelectedIndex = PlayersLayoutExtensions.GetPlayersLayoutIndex(videoScreenMode);
        this.RaisePropertyChanged(nameof(ScreenModeSelectedIndex));
    }

    /// <summary>
    /// SelectedEdits is set by the apply command. Until then no clip is added. ClipCount is raised
    /// before the save completes.
    /// </summary>
    private async Task<bool> AddClipToEditsAsync()
    {
        // Stays false unless every save completes, so cancellation or logged failures keep the
        // button enabled.
        bool result = false;
        var tasks = new List<Task>();

        foreach (var edit in SelectedEdits ?? Enumerable.Empty<ISelectableModel<CustomerEdit>>())
        {
            if (!edit.IsSelected)
            {
                continue;
            }

            // The pitcher flag comes from the main player filter; the clip is built from the
            // player's current asset and angle.
            bool isPitcher = _dataFilterStateProvider.CompleteFilter?.GetCurrentOrDefault()?.Item2?.MainPlayerFilter?.IsPitcher() ?? false;
            CustomerClip clip = _clipEditsProvider.BuildCustomerClip(VideoPlayer.SelectedAsset, edit.Model.Id, VideoPlayer.CurrentAngle, isPitcher);
            edit.Model.ClipCount++;
            tasks.Add(_clipEditsProvider.AddClipToEdit(clip, new DocumentRef { Id = edit.Model.Id }));
        }

        try
        {
            await Task.WhenAll(tasks);
            result = true;
        }
        catch (OperationCanceledException ex)
        {
            this.LogInformation("MultiAngleVideoViewModel.AddClipToEdit", ex.Message);
        }
        catch (AggregateException ex)
        {
            foreach (var innerException in ex.InnerExceptions)
            {
                this.LogError("MultiAngleVideoViewModel.SendClipToEdit", innerException.Message);
            }
        }
        catch (Exception ex)
        {
            // Failures other than the two handled types are logged and rethrown to the command.
            this.LogError("MultiAngleVideoViewModel", ex.Message);
            throw;
        }

        return result;
    }

    /// <summary>
    /// Creates every pending edit in parallel and writes each returned id onto its edit.
    /// </summary>
    private async Task UpdateEdits()
    {
        if (!_newEdits.Any())
        {
            return;
        }

        var editResultTuples = new List<Tuple<CustomerEdit, Task<string>>>();
        foreach (var edit in _newEdits)
        {
            editResultTuples.Add(new Tuple<CustomerEdit, Task<string>>(edit, _clipEditsProvider.CreateEdit(edit)));
        }
        // Cleared before the await, so edits added during creation stay pending for the next call.
        // If any creation fails, the await throws, and the failed edits return to the pending list.
        _newEdits.Clear();

        try
        {
            await Task.WhenAll(editResultTuples.Select(x => x.Item2).ToArray());
        }
        finally
        {
            foreach (var editResult in editResultTuples)
            {
                if (editResult.Item2.IsCompletedSuccessfully)
                {
                    // Only successful tasks are read, so Result does not throw here.
                    editResult.Item1.Id = editResult.Item2.Result;
                }
                else
                {
                    _newEdits.Add(editResult.Item1);
                }
            }
        }
    }

    public string NewEditName
    {
        get => _newEditName;
        private set => this.RaiseAndSetIfChanged(ref _newEditName, value);
    }

    public DateTime CurrentDate => DateTime.Now;

    public bool AddEditEnabled
    {
        get => _addEditEnabled;
        private set => this.RaiseAndSetIfChanged(ref _addEditEnabled, value);
    }

    public IEnumerable<ISelectableModel<CustomerEdit>> SelectedEdits
    {
        get => _selectedEdits;
        set => this.RaiseAndSetIfChanged(ref _selectedEdits, value);
    }

    /// <summary>
    /// Empty names are ignored. The edit is listed unselected right away and queued for creation by
    /// the apply command.
    /// </summary>
    private void AddNewEdit(string editName)
    {
        if (string.IsNullOrEmpty(editName))
        {
            return;
        }

        CustomerEdit edit = _clipEditsProvider.BuildCustomerEdit(editName);
        AllEdits.Add(new SelectableModel<CustomerEdit>(edit, false));
        _newEdits.Add(edit);
    }

    public bool IsChangeEditsVisible
    {
        get => _isChangeEditsVisible;
        private set => this.RaiseAndSetIfChanged(ref _isChangeEditsVisible, value);
    }

    public bool IsEditsChangeVisible
    {
        get => _isEditsChangeVisible;
        set => this.RaiseAndSetIfChanged(ref _isEditsChangeVisible, value);
    }

    public bool ShowPopupIsChecked
    {
        get => _showPopupIsChecked;
        set => this.RaiseAndSetIfChanged(ref _showPopupIsChecked, value);
    }

    public bool EditSlideOutIsChecked
    {
        get => _editSlideOutIsChecked;
        set => this.RaiseAndSetIfChanged(ref _editSlideOutIsChecked, value);
    }

    public string SendToEditorStatus
    {
        get => _sendToEditorStatus;
        private set => this.RaiseAndSetIfChanged(ref _sendToEditorStatus, value);
    }

    public bool IsFullScreen => true;

    /// <summary>
    /// Clears saved view state and leaves at-bat mode before clearing IsClosing, so a mode change
    /// made while the view was still closing returns early in OnAtBatVideoModeChanged.
    /// </summary>
    public void OnNavigateTo(IRootViewModel nextViewModel)
    {
        _videoViewState.ClearState();
        IsAtBatVideoMode = false;
        IsClosing = false;
    }

    public void OnNavigateFrom(IRootViewModel previousViewModel)
    {
    }

    public bool IsPlayerAtBats
    {
        get => _isPlayerAtBats;
        private set => this.RaiseAndSetIfChanged(ref _isPlayerAtBats, value);
    }

    public IReadOnlyGame Game
    {
        get => _game;
        private set => this.RaiseAndSetIfChanged(ref _game, value);
    }

    [Reactive]
    public partial bool IsPracticeGame { get; private set; }

    [Reactive]
    public partial bool IsBattingPractice { get; private set; }

    [Reactive]
    public partial bool IsTrainingWorkout { get; private set; }

    [Reactive]
    public partial bool IsBullpen { get; private set; }

    [Reactive]
    public partial bool IsBallTrackingDataVisible { get; private set; }

    [Reactive]
    public partial PaneDetails SelectedPane { get; set; }

    public IReadOnlyInningHalf InningHalf
    {
        get => _inningHalf;
        private set => this.RaiseAndSetIfChanged(ref _inningHalf, value);
    }

    public IEnumerable<ISelectableModel<IReadOnlyAtBat>> AtBats
    {
        get => _atBats;
        private set => this.RaiseAndSetIfChanged(ref _atBats, value);
    }

    /// <summary>
    /// A new at-bat starts loading its playlist and selects its first visible event without event
    /// telemetry. The at-bat choice is reported only when it is user-driven and allowed by
    /// ShouldLogAtBatSelectionTelemetry.
    /// </summary>
    public ISelectableModel<IReadOnlyAtBat> SelectedAtBat
    {
        get => _selectedAtBat;
        set
        {
            if (_selectedAtBat == value)
            {
                return;
            }

            SetSelectedAtBatAsync(value?.Model);

            if (value != null)
            {
                _suppressEventSelectionTelemetry = true;
                try
                {
                    SelectedEvent = AtBatEvents.FirstOrDefault();
                }
                finally
                {
                    _suppressEventSelectionTelemetry = false;
                }
            }

            if (_videoTelemetryActive && value?.Model != null && !_suppressAtBatSelectionTelemetry && ShouldLogAtBatSelectionTelemetry())
            {
                _videoTelemetry.TrackUserAction("app.videoAtBatSelected", "User selected at-bat from pitch control", FormatAtBatSelectionTelemetryContext(value), VideoTelemetryValues.MapVideoPlayerViewArea(ViewContext.Mode));
            }

            this.RaisePropertyChanged();
        }
    }

    /// <summary>
    /// Null is ignored. The field is set without the setter's side effects, the at-bat's playlist
    /// and events are loaded, then only the matching item is marked selected and the change is
    /// raised.
    /// </summary>
    private async Task SetSelectedAtBatAsync(IReadOnlyAtBat selectedAtBat, IReadOnlyAtBatVideoEvent videoEvent = null)
    {
        if (selectedAtBat == null)
        {
            return;
        }

        _selectedAtBat = AtBats?.FirstOrDefault(ab => ab?.Model == selectedAtBat);
        await SetPlaylistAndPitchesAsync(selectedAtBat, videoEvent);
        AtBats?.Where(ab => ab != null).DoNow(ab => ab.IsSelected = ab == _selectedAtBat);
        this.RaisePropertyChanged(nameof(SelectedAtBat));
    }

    /// <summary>
    /// Builds the event list and the asset playlist for the at-bat and selects the requested
    /// event's index; the index is clamped to 0 when the event is missing or outside the asset or
    /// playlist range.
    /// </summary>
    private async Task SetPlaylistAndPitchesAsync(IReadOnlyAtBat selectedAtBat, IReadOnlyAtBatVideoEvent videoEvent)
    {
        IReadOnlyAtBatVideoEvent[] atBatEvents = selectedAtBat.GetAtBatEvents().ToArray();
        VideoAsset[] atBatAssets = GetAtBatAssets(selectedAtBat);
        AtBatEventsWithPickoffs = atBatEvents.Select(p => new SelectableModel<IReadOnlyAtBatVideoEvent>(p, false)).ToArray();

        // Example: the event is not found, so IndexOf gives -1 and index 0 is used. An index of 5
        // with only 3 assets is also reset to 0.
        int selectedPitchIndex = AtBatEvents.IndexOf(e => ((IDatabaseIdEvent)e.Model).Id == (videoEvent as IDatabaseIdEvent)?.Id);
        if (selectedPitchIndex < 0 || selectedPitchIndex >= atBatAssets.Length)
        {
            selectedPitchIndex = 0;
        }

        await SetPlaylistAsync(atBatAssets, false, null, selectedPitchIndex);

        if (selectedPitchIndex > PlayList.Count - 1)
        {
            selectedPitchIndex = 0;
        }

        _suppressPlaylistIndexTelemetry = true;
        try
        {
            SelectedVideoIndex = selectedPitchIndex;
        }
        finally
        {
            _suppressPlaylistIndexTelemetry = false;
        }
    }

    /// <summary>
    /// Keeps the same list instance: null clears it and any other value replaces its contents, so
    /// the derived event views keep following it.
    /// </summary>
    private IEnumerable<ISelectableModel<IReadOnlyAtBatVideoEvent>> AtBatEventsWithPickoffs
    {
        get => _atBatEventsWithPickoffs;
        set
        {
            if (value == null)
            {
                _atBatEventsWithPickoffs.Clear();
            }
            else
            {
                _atBatEventsWithPickoffs.Replace(value, false);
            }
            this.RaisePropertyChanged(nameof(AtBatEvents));
        }
    }

    public IEnumerable<ISelectableModel<IReadOnlyAtBatVideoEvent>> AtBatEvents => _atBatEventsWithPickoffs.Where(IsPickoff);

    /// <summary>
    /// Returns true to keep an item. Pickoffs are hidden only when the switch is off and the view
    /// is single-game, at-bat mode or not data-panel playback; a data-panel multi-game playlist
    /// keeps them regardless.
    /// </summary>
    private bool IsPickoff(ISelectableModel<IReadOnlyAtBatVideoEvent> p)
    {
        if ((!_dataPanelVideo || _isAtBatVideoMode || _isFromSingleGame) && !_showPickoff)
        {
            return !(p?.Model is IReadOnlyPickOffEvent);
        }
        return true;
    }

    /// <summary>
    /// Same rule as the event overload, applied to an asset's parent event.
    /// </summary>
    private bool IsPickoff(VideoAsset v)
    {
        if ((!_dataPanelVideo || _isAtBatVideoMode || _isFromSingleGame) && !_showPickoff)
        {
            return !(v.Parent is IReadOnlyPickOffEvent);
        }
        return true;
    }

    /// <summary>
    /// Pitches with a position, excluding automatic balls and strikes; pickoffs and other events
    /// are left out.
    /// </summary>
    public IEnumerable<ISelectableModel<IReadOnlyAtBatVideoEvent>> PitchesWithPosition
    {
        get
        {
            if (_pitchesWithPosition == null)
            {
                _pitchesWithPosition = _atBatEventsWithPickoffs.CreateDerivedCollection(
                    p => p,
                    p => p.Model is IReadOnlyPitch pitch
                         && pitch.Modifier != PitchResultModifier.AutomaticBall
                         && pitch.Modifier != PitchResultModifier.AutomaticStrike
                         && pitch.HasPosition);
            }
            return _pitchesWithPosition;
        }
    }

    public ISelectableModel<IReadOnlyAtBatVideoEvent> LastSelectedEvent
    {
        get => _lastSelectedEvent;
        set => this.RaiseAndSetIfChanged(ref _lastSelectedEvent, value);
    }

    public ISelectableModel<IReadOnlyAtBatVideoEvent> SelectedEvent
    {
        get => _selectedEvent;
        set => SetSelectedEvent(value, true);
    }

    /// <summary>
    /// Ignores the same instance. Marks only the new event as selected, then either moves the
    /// player to its index among visible events or sets the event's asset directly.
    /// </summary>
    private void SetSelectedEvent(ISelectableModel<IReadOnlyAtBatVideoEvent> selectedEvent, bool selectVideoByIndex)
    {
        if (_selectedEvent == selectedEvent)
        {
            return;
        }

        _selectedEvent = selectedEvent;
        AtBatEvents.DoNow(e => e.IsSelected = e == _selectedEvent);

        // The event's asset of the selected type is preferred; otherwise its first asset is used.
        VideoAsset asset = SelectedEvent?.Model.Assets.FirstOrDefault(x => x.AssetType == VideoAssetTypes.Selected.Model);
        if (asset == null && SelectedEvent?.Model.Assets.Any() == true)
        {
            asset = SelectedEvent?.Model.Assets.FirstOrDefault();
        }

        if (selectVideoByIndex && _selectedEvent != null)
        {
            // An event missing from the visible list selects index 0.
            int index = AtBatEvents.IndexOf(_selectedEvent);
            if (index == -1)
            {
                index = 0;
            }

            VideoPlayer.SelectVideoByIndex(index);

            if (!_suppressEventSelectionTelemetry && _videoTelemetryActive)
            {
                _videoTelemetry.TrackUserAction("app.videoEventSelected", "User selected event from event list", FormatVideoEventTelemetryContext(VideoPlayer.SelectedPlaylistIndex, _selectedEvent), VideoTelemetryValues.MapVideoPlayerViewArea(ViewContext.Mode));
            }
        }
        else
        {
            VideoPlayer.SetSelectedAsset(asset, true, true);
        }

        this.RaisePropertyChanged(nameof(SelectedEvent));
    }

    public bool IsClosing
    {
        get => _isClosing;
        private set => this.RaiseAndSetIfChanged(ref _isClosing, value);
    }

    public bool IsInEditMode
    {
        get => _isInEditMode;
        private set
        {
            this.RaiseAndSetIfChanged(ref _isInEditMode, value);
            this.RaisePropertyChanged(nameof(IsInPlaybackMode));
        }
    }

    public bool IsInPlaybackMode => !_isInEditMode;

    /// <summary>
    /// Ignored while the player is disabled or already closing. Closes the player and clears its
    /// asset before signalling the navigation back, so the previous view gets a stopped player.
    /// </summary>
    private async Task ReturnToGame()
    {
        if (!VideoPlayer.IsEnabled || IsClosing)
        {
            return;
        }

        IsClosing = true;
        IsEditorDownloadOpened = false;
        _overlayParameters = null;
        await VideoPlayer.ClosePlayer();
        await VideoPlayer.SetSelectedAsset(null, true, true);
        _stateProvider.ReturnBackFromVideoView.Send();
    }

    /// <summary>
    /// Saves the selection, closes the player, and sends the side-by-side view the playlist,
    /// selection, mode, pickoff and overlay settings; the overlay is handed over once and then
    /// cleared.
    /// </summary>
    private async void GoToSideBySidePlayerView()
    {
        if (!VideoPlayer.IsEnabled || IsClosing)
        {
            return;
        }

        VideoAsset videoAssetSelected = VideoPlayer.SelectedAsset;
        await ClosePlayerAsync();

        if (_videoCompareSettingsAtBatSingleGame != null)
        {
            _videoCompareSettingsAtBatSingleGame.VideoEvent = (IPitchEvent)(_selectedEvent?.Model ?? videoAssetSelected.Parent);
            _videoCompareSettingsAtBatSingleGame.ShowPickoffs = ShowPickoff;
        }

        var options = new ShowVideoAssetsOptions
        {
            VideoAssetsList = GetPlayListFromAtBatOrDataPanel(),
            VideoAssetSelected = videoAssetSelected,
            IsAtBatVideoMode = IsAtBatVideoMode,
            ShowPickoff = ShowPickoff,
            OverlayParameters = _overlayParameters,
            VideoCompareSettingsAtBatSingleGame = _videoCompareSettingsAtBatSingleGame,
            IsAlreadyInitializedFromSideBySide = _isAlreadyInitializedFromSideBySide
        };

        // Data-panel playlists send the unfiltered data-panel assets; at-bat and other modes send
        // the current playlist source.
        options.VideoAssetsList = !IsAtBatVideoMode && DataPanelVideo
            ? _dataPanelAssets
            : GetPlayListFromAtBatOrDataPanel();

        _stateProvider.OpenSideBySidePlayView.Send(options);
        _overlayParameters = null;
    }

    /// <summary>
    /// LastSelectedVideo is saved before closing so RestartPlayerAsync can restore it.
    /// </summary>
    private async Task ClosePlayerAsync()
    {
        _lastSelectedVideoBackup = LastSelectedVideo;
        IsClosing = true;
        await VideoPlayer.ClosePlayer();
        await VideoPlayer.SetSelectedAsset(null, true, true);
    }

    /// <summary>
    /// Restores the saved video and reloads the existing playlist on it without rebuilding it.
    /// </summary>
    public async Task RestartPlayerAsync()
    {
        _isAlreadyInitializedFromSideBySide = true;
        LastSelectedVideo = _lastSelectedVideoBackup;
        await ReloadPlaylistAndKeepSelectionAsync(false);
    }

    public bool IsStripVisible
    {
        get => _isStripVisible;
        private set => this.RaiseAndSetIfChanged(ref _isStripVisible, value);
    }

    /// <summary>
    /// In single-game views the visibility is also saved so the next opening restores it.
    /// </summary>
    public bool IsPlayListVisible
    {
        get => _isPlayListVisible;
        private set
        {
            if (IsFromSingleGame)
            {
                _videoViewState.IsPlayListVisible = value;
            }
            this.RaiseAndSetIfChanged(ref _isPlayListVisible, value);
        }
    }

    public string BipResult
    {
        get => _bipResult;
        private set => this.RaiseAndSetIfChanged(ref _bipResult, value);
    }

    public string BipType
    {
        get => _bipType;
        private set => this.RaiseAndSetIfChanged(ref _bipType, value);
    }

    public string NonBipResult
    {
        get => _nonBipResult;
        private set => this.RaiseAndSetIfChanged(ref _nonBipResult, value);
    }

    public bool ShowSprayChart
    {
        get => _showSprayChart;
        private set => this.RaiseAndSetIfChanged(ref _showSprayChart, value);
    }

    public bool ShowPitchChart
    {
        get => _showPitchChart;
        private set => this.RaiseAndSetIfChanged(ref _showPitchChart, value);
    }

    /// <summary>
    /// Localized velocity label followed by the unit in parentheses.
    /// </summary>
    public string VelocityMeasureText => Master.Velocity + " (" + VelocityUnit + ")";

    public string VelocityUnit => _localizationService.MeasureVelocityText;

    public bool ShowPickoff
    {
        get => _showPickoff;
        private set => this.RaiseAndSetIfChanged(ref _showPickoff, value);
    }

    internal void SetShowPickoffForTests(bool value)
    {
        ShowPickoff = value;
    }

    /// <summary>
    /// Hidden outside baseball regardless of the stored value.
    /// </summary>
    public bool ShowPickoffSwitch
    {
        get
        {
            if (!ConfigurationProvider.IsBaseball)
            {
                return false;
            }
            return _showPickoffSwitch;
        }
        private set => this.RaiseAndSetIfChanged(ref _showPickoffSwitch, value);
    }

    internal VideoViewState VideoViewStateWrapper => _videoViewState;

    /// <summary>
    /// The event is rebuilt from the playlist item. Multi-game and reports send the one-based
    /// playlist position; other views send the pitch display index or the event index.
    /// </summary>
    private void TrackVideoEventSelectedFromPlaylist(int playlistIndex)
    {
        if (!_videoTelemetryActive)
        {
            return;
        }

        VideoAsset[] playlist = PlayList?.ToArray();
        if (playlist == null || playlistIndex < 0 || playlistIndex >= playlist.Length)
        {
            return;
        }

        var selectedEvent = playlist[playlistIndex].Parent != null
            ? new SelectableModel<IReadOnlyAtBatVideoEvent>(playlist[playlistIndex].Parent, true)
            : null;

        string context = UsesPlaylistIndexVideoEventTelemetry()
            ? FormatPlaylistDisplayIndex(playlistIndex)
            : FormatVideoEventSelectionContext(selectedEvent);

        _videoTelemetry.TrackUserAction("app.videoEventSelected", "User selected event from playlist", context, VideoTelemetryValues.MapVideoPlayerViewArea(ViewContext.Mode));
    }

    private void TrackVideoPlaylistModeChanged(bool isAtBatVideoMode)
    {
        string mode = isAtBatVideoMode ? "fullAtBat" : "playlist";
        _videoTelemetry.TrackUserAction("app.videoDetailsViewChanged", "User changed video playlist mode", mode, VideoTelemetryValues.MapVideoPlayerViewArea(ViewContext.Mode));
    }

    private bool UsesPlaylistIndexVideoEventTelemetry()
    {
        return ViewContext.IsMultiGame || ViewContext.IsReports;
    }

    /// <summary>
    /// In multi-game and reports views at-bat choices are reported only in at-bat mode; other views
    /// always report them.
    /// </summary>
    private bool ShouldLogAtBatSelectionTelemetry()
    {
        return !UsesPlaylistIndexVideoEventTelemetry() || IsAtBatVideoMode;
    }

    /// <summary>
    /// Example: index 0 is sent as "1".
    /// </summary>
    private static string FormatPlaylistDisplayIndex(int zeroBasedPlaylistIndex)
    {
        return (zeroBasedPlaylistIndex + 1).ToString();
    }

    /// <summary>
    /// Multi-game and reports send the one-based position within AtBats; other views, or an at-bat
    /// not in the list, send the at-bat's own display index.
    /// </summary>
    private string FormatAtBatSelectionTelemetryContext(ISelectableModel<IReadOnlyAtBat> selectedAtBat)
    {
        if (selectedAtBat?.Model == null)
        {
            return string.Empty;
        }

        if (!UsesPlaylistIndexVideoEventTelemetry())
        {
            return selectedAtBat.Model.DisplayIndex.ToString();
        }

        ISelectableModel<IReadOnlyAtBat>[] atBats = AtBats?.ToArray();
        if (atBats == null || atBats.Length == 0)
        {
            return selectedAtBat.Model.DisplayIndex.ToString();
        }

        int index = Array.FindIndex(atBats, atBat => atBat == selectedAtBat || atBat?.Model == selectedAtBat.Model);
        if (index < 0)
        {
            return selectedAtBat.Model.DisplayIndex.ToString();
        }

        return FormatPlaylistDisplayIndex(index);
    }

    private string FormatVideoEventTelemetryContext(int playlistIndex, ISelectableModel<IReadOnlyAtBatVideoEvent> selectedEvent = null)
    {
        if (!UsesPlaylistIndexVideoEventTelemetry())
        {
            return FormatVideoEventSelectionContext(selectedEvent);
        }
        return FormatPlaylistDisplayIndex(playlistIndex);
    }

    private void TrackVideoPaneChanged(PaneDetails pane)
    {
        if (!_videoTelemetryActive || _suppressPaneTelemetry)
        {
            return;
        }

        // Known panes get fixed telemetry names; any other value falls back to its enum name.
        string paneName = pane switch
        {
            PaneDetails.Playlist => "playlist",
            PaneDetails.Details => "details",
            PaneDetails.TrainingWorkout => "trainingWorkout",
            PaneDetails.BallTracking => "ballTracking",
            _ => pane.ToString()
        };

        _videoTelemetry.TrackUserAction("app.videoPaneChanged", "User changed video player pane", paneName, VideoTelemetryValues.MapVideoPlayerViewArea(ViewContext.Mode));
    }

    private void TrackVideoDetailsViewChanged(string viewContext)
    {
        if (!_videoTelemetryActive)
        {
            return;
        }

        _videoTelemetry.TrackUserAction("app.videoDetailsViewChanged", "User changed video details view", viewContext, VideoTelemetryValues.MapVideoPlayerViewArea(ViewContext.Mode));
    }

    private void TrackVideoViewOptionToggled(string activityName, string description, bool isEnabled)
    {
        if (!_videoTelemetryActive)
        {
            return;
        }

        _videoTelemetry.TrackUserAction(activityName, description, isEnabled ? "on" : "off", VideoTelemetryValues.MapVideoPlayerViewArea(ViewContext.Mode));
    }

    /// <summary>
    /// Counted as from the player when a player id is given or the source is the player header or
    /// controls. Controls with an id get a "controls:" context, and other sources use the
    /// send-to-editor context format.
    /// </summary>
    private void TrackSendToEditorAttempt(string angle, int? playerId, string source)
    {
        if (!_videoTelemetryActive)
        {
            return;
        }

        bool isFromPlayer = playerId.HasValue || source == "playerHeader" || source == "playerControls";
        string activityName = isFromPlayer ? "app.videoSendToEditorFromPlayer" : "app.videoSendToEditor";
        string description = GetSendToEditorDescription(source);
        string context = source == "playerControls" && playerId.HasValue
            ? "controls:" + VideoTelemetryValues.FormatPlayerActionContext(playerId.Value, angle)
            : VideoTelemetryValues.FormatSendToEditorContext(source, angle, playerId);

        _videoTelemetry.TrackUserAction(activityName, description, context, VideoTelemetryValues.MapVideoPlayerViewArea(ViewContext.Mode));
    }

    private static string GetSendToEditorDescription(string source)
    {
        return source switch
        {
            "fullscreen" => "User sent video to editor from fullscreen",
            "playerHeader" => "User sent video to editor from player header",
            "playerControls" => "User sent video to editor from player controls",
            _ => "User sent video to editor from footer"
        };
    }

    /// <summary>
    /// Pitches report their display index; other events report their event index, and no event
    /// reports an empty string.
    /// </summary>
    private static string FormatVideoEventSelectionContext(ISelectableModel<IReadOnlyAtBatVideoEvent> selectedEvent)
    {
        if (selectedEvent?.Model is IReadOnlyPitch pitch)
        {
            return pitch.DisplayIndex.ToString();
        }

        return selectedEvent?.Model.AtBatEventIndex.ToString() ?? string.Empty;
    }

    /// <summary>
    /// Logs the angle change with the selected game's team, opponent and game ids in single-game
    /// views, and otherwise with the chart filter's team and player ids.
    /// </summary>
    private void OnCurrentAngleChanged(string angle)
    {
        if (ViewContext.IsSingleGame)
        {
            var selectedGame = _gameStateProvider.UserSelectedGame.GetCurrentOrDefault();
            this.LogInformation(
                LogAreaBaseballClient.Single,
                "TeamId: {@teamId}, OpponentId: {@OpponentId}, GameId: {@gameid}, Selected Current Angle: {@CurrentAngle}",
                new object[] { selectedGame?.Item1?.Id.Id, selectedGame?.Item2?.Id.Id, selectedGame?.Item3?.Id.Id, angle });
            return;
        }

        var dataFilter = _multiGameStateProvider.SelectedChartToPlayVideo.GetCurrentOrDefault()?.DataFilter;
        this.LogInformation(
            "VideoPlayer",
            "TeamId: {@teamId}, PlayerId: {@playerId}, Selected Current Angle: {@CurrentAngle}",
            new object[] { dataFilter?.MainPlayerFilter?.TeamId.Id, dataFilter?.MainPlayerFilter?.PlayerId.Id, angle });
    }

    /// <summary>
    /// Logs the asset type change with game or filter ids, then reports it once telemetry is
    /// active.
    /// </summary>
    private void OnSelectedAssetTypeChanged(VideoAssetType value)
    {
        if (ViewContext.IsSingleGame)
        {
            var selectedGame = _gameStateProvider.UserSelectedGame.GetCurrentOrDefault();
            this.LogInformation(
                LogAreaBaseballClient.Single,
                "TeamId: {@teamId}, OpponentId: {@OpponentId}, GameId: {@gameid}, Selected Video Asset Type: {@VideoAssetTypeSelected}",
                new object[] { selectedGame.Item1?.Id.Id, selectedGame.Item2?.Id.Id, selectedGame.Item3?.Id.Id, value.ToString() });
        }
        else
        {
            var dataFilter = _multiGameStateProvider.SelectedChartToPlayVideo.GetCurrentOrDefault()?.DataFilter;
            this.LogInformation(
                "VideoPlayer",
                "TeamId: {@teamId}, PlayerId: {@playerId}, Selected Video Asset Type: {@VideoAssetTypeSelected}",
                new object[] { dataFilter?.MainPlayerFilter?.TeamId.Id, dataFilter?.MainPlayerFilter?.PlayerId.Id, value.ToString() });
        }

        if (_videoTelemetryActive)
        {
            _videoTelemetry.TrackVideoAssetTypeChanged(VideoTelemetryValues.MapAssetType(value), VideoTelemetryValues.MapVideoPlayerViewArea(ViewContext.Mode));
        }
    }

    /// <summary>
    /// The "ss" format prints only the two-digit seconds part, so a 5-second preroll logs as "05
    /// sec". Telemetry skips changes made by the preroll service.
    /// </summary>
    private void OnSelectedPreRollChanged(TimeSpan value, bool isProgrammatic)
    {
        if (ViewContext.IsSingleGame)
        {
            var selectedGame = _gameStateProvider.UserSelectedGame.GetCurrentOrDefault();
            this.LogInformation(
                LogAreaBaseballClient.Single,
                "TeamId: {@teamId}, OpponentId: {@OpponentId}, GameId: {@gameid}, Selected Video Preroll: {@VideoPrerollSelected}",
                new object[] { selectedGame.Item1?.Id.Id, selectedGame.Item2?.Id.Id, selectedGame.Item3?.Id.Id, value.ToString("ss") + " sec" });
        }
        else
        {
            var dataFilter = _multiGameStateProvider.SelectedChartToPlayVideo.GetCurrentOrDefault()?.DataFilter;
            this.LogInformation(
                "VideoPlayer",
                "TeamId: {@teamId}, PlayerId: {@playerId}, Selected Video Preroll: {@VideoPrerollSelected}",
                new object[] { dataFilter?.MainPlayerFilter?.TeamId.Id, dataFilter?.MainPlayerFilter?.PlayerId.Id, value.ToString("ss") + " sec" });
        }

        if (_videoTelemetryActive && !isProgrammatic)
        {
            _videoTelemetry.TrackVideoPrerollChanged(VideoTelemetryValues.MapPrerollSeconds(value), VideoTelemetryValues.MapVideoPlayerViewArea(ViewContext.Mode));
        }
    }

    /// <summary>
    /// Logs the send with the fixed player label and either the game ids or the filter's team and
    /// player ids.
    /// </summary>
    private void LogSendPlaylistToEditor(string angle)
    {
        if (ViewContext.IsSingleGame)
        {
            var selectedGame = _gameStateProvider.UserSelectedGame.GetCurrentOrDefault();
            this.LogInformation(
                LogAreaBaseballClient.Single,
                "Send Playlist to Editor: {@SendSource}, TeamId: {@teamId}, OpponentId: {@OpponentId}, GameId: {@gameid}, Current Angle: {@Angle}",
                new object[] { DefaultAvaloniaPlayerString, selectedGame.Item1, selectedGame.Item2, selectedGame.Item3, angle });
            return;
        }

        var dataFilter = _multiGameStateProvider.SelectedChartToPlayVideo.GetCurrentOrDefault()?.DataFilter;
        this.LogInformation(
            LogAreaBaseballClient.SendPlaylistToEditor,
            "Send Playlist to Editor: Send Source: {@SendSource}, TeamId: {@teamId}, PlayerId: {@playerId}, Current Angle: {@Angle}",
            new object[] { DefaultAvaloniaPlayerString, dataFilter?.MainPlayerFilter?.TeamId.Id, dataFilter?.MainPlayerFilter?.PlayerId.Id, angle });
    }

    private static readonly string DefaultAvaloniaPlayerString = "Avalonia Player";

    internal partial class VideoViewState
    {
        public VideoViewState()
        {
            DataPanelAssets = new List<VideoAsset>();
        }

        public VideoAsset LastSelectedVideo { get; private set; }

        public List<VideoAsset> DataPanelAssets { get; private set; }

        public bool IsPlayListVisible { get; set; }

        public void SavePlaylist(IEnumerable<VideoAsset> dataPanelAssets, VideoAsset lastVideo)
        {
            DataPanelAssets.Clear();
            DataPanelAssets.AddRange(dataPanelAssets);
            LastSelectedVideo = lastVideo;
        }

        public void ClearState()
        {
            DataPanelAssets.Clear();
            LastSelectedVideo = null;
            IsPlayListVisible = false;
        }
    }

    /// <summary>
    /// Panes of the side panel. The game subscription falls back to Playlist when Details,
    /// TrainingWorkout or BallTracking no longer fit the game.
    /// </summary>
    public enum PaneDetails
    {
        Playlist = 0,
        Details = 1,
        TrainingWorkout = 2,
        BallTracking = 3,
    }
}
