/*
 * Constructor of the side-by-side video compare screen. It checks and stores its services, sets
 * the default video quality and a two-player layout, and builds the screen's commands, some of
 * them installed on the shared video player. Each player gets a playlist and data panel list,
 * filtered by that side's pickoff choice. Reactive subscriptions then keep playlist text,
 * telemetry, zoom and opacity toasts, command enablement and preroll or asset type reloads in step
 * with the player's state. VideoPlayer is assigned before anything reads it, and the per-player
 * arrays are sized from the players it holds at that point.
 */
using System.ComponentModel;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using ReactiveUI.SourceGenerators;
using Splat;
using ReactiveUI;
using Pelberia.Baseball.App;
using Pelberia.Baseball.Core.Services;
using Pelberia.Baseball.Core.Services.StateProvider.Localization;
using Pelberia.Baseball.Core.Services.Telemetry;
using Pelberia.Baseball.Core.Services.VideoPrerolls;
using Pelberia.Baseball.Data.Contracts;
using Pelberia.Baseball.Model.Base;
using Pelberia.Baseball.Model.Games;
using Pelberia.Baseball.Model.MultiGame;
using Pelberia.Baseball.Video;
using Pelberia.Baseball.Video.EditorApp;
using Pelberia.Common;
using Pelberia.Common.Services;
using System;
using System.Collections.Generic;
using System.Linq;
using Pelberia.Baseball.Core.Services.StateProvider;
using Pelberia.Baseball.Data;
using Pelberia.Baseball.Model;
using Pelberia.Baseball.Resources;
using Pelberia.Common.Collections;
using Pelberia.Common.Equality;
using Pelberia.Common.ViewModels;

namespace Pelberia.Baseball.Core.ViewModels.Games;

/// <summary>
/// Handles viewing of a game, practice or otherwise video assets side by side.
/// </summary>
public sealed partial class SideBySideVideoViewModel : RoutableViewModelBase, IRootViewModel
{
    /// <summary>
    /// Per-chart state with int keys and values; the constructor leaves both dictionaries empty.
    /// </summary>
    private readonly Dictionary<int, int> _mainFilterPerChart = [];
    private readonly Dictionary<int, VideoCameraAngle[]> _selectedCameraAngleFilterAnglesPerChart = [];

    #region Properties

    /// <summary>
    /// Equality comes from AssetComparator, while hashing comes from the asset's own GetHashCode.
    /// In hashed collections two assets are matched only when both agree.
    /// </summary>
    private readonly FuncEqualityComparer<VideoAsset> VideoAssetComparer = new FuncEqualityComparer<VideoAsset>(AssetComparator, p => p.GetHashCode());

    /// <summary>
    /// Starts empty; the loader passed to InitLoad in the constructor supplies its items.
    /// </summary>
    public ILoadableCollectionEx<NamedModel<VideoAssetType>> VideoAssetTypes { get; } = new LoadableCollectionEx<NamedModel<VideoAssetType>>();


    /// <summary>
    /// Each entry pairs an int with an asset. ChangeTrackingEnabled makes the list report item
    /// changes as well as adds and removes.
    /// </summary>
    public IReactiveList<Tuple<int, VideoAsset>> SelectedItemsPlayList = new ReactiveList<Tuple<int, VideoAsset>> { ChangeTrackingEnabled = true };

    /// <summary>
    /// Backing text for the left playlist. It is set from _playlistNames[0] when a left row is
    /// selected.
    /// </summary>
    public string _leftPlaylistText = "";
    /// <summary>
    /// Backing text for the right playlist. It is set from _playlistNames[1] when a right row is
    /// selected.
    /// </summary>
    public string _rightPlaylistText = "";

    /// <summary>
    /// Starts at 100 until RefreshAdjustWindowVideoProperties replaces it with the resolved overlay
    /// zoom.
    /// </summary>
    double _videoZoomPercentage = 100;
    /// <summary>
    /// One list per player, added in the constructor loop, so list index equals player index.
    /// </summary>
    IList<IList<VideoAsset>> _dataPanelAssets = new List<IList<VideoAsset>>();

    private string _sendToEditorStatus = "";

    private bool _isStripVisible = true;

    /// <summary>
    /// Starting true leaves the spray chart command enabled and the pitch chart command disabled.
    /// </summary>
    private bool _showPitchChart = true;

    // The texts of the video toasts.
    private const string VideoOpacityToast = "Video opacity: {0}%";
    /// <summary>
    /// Filled with the opacity times 100, formatted "0.00"; an opacity of 0.455 shows as "Overlay
    /// video opacity: 45.50%".
    /// </summary>
    private const string SideBySideVideoOpacityToast = "Overlay video opacity: {0}%";
    /// <summary>
    /// Filled with "Left" or "Right", the side now being adjusted.
    /// </summary>
    private const string VideoAdjustmentAppliedToast = "Video adjustment applied: {0}";
    #endregion Properties

    /// <summary>
    /// Initializes a new instance of the <see cref="SideBySideVideoViewModel"/> class. 
    /// </summary>
    /// <param name="stateProvider"><see cref="INavigationStateProvider"/></param>
    /// <param name="configurationProvider"><see cref="IConfigurationProvider"/></param>
    /// <param name="notificationService"><see cref="INotificationService"/></param>
    /// <param name="localizationStateProvider"><see cref="ILocalizationStateProvider"/></param>
    /// <param name="dataFilterStateProvider"><see cref="IMultiGameDataFilterStateProvider"/></param>
    /// <param name="gameStateProvider"><see cref="IGameStateProvider"/></param>
    /// <param name="multiGameStateProvider"><see cref="IMultiGameStateProvider"/></param>
    /// <param name="multiPracticeStateProvider"><see cref="IMultiPracticeStateProvider"/></param>
    /// <param name="appState"><see cref="IApplicationStateProvider"/></param>
    /// <param name="prerollServiceLeftPlayer">Preroll service for left video player</param>
    /// <param name="prerollServiceRightPlayer">Preroll service for right video player</param>
    /// <param name="localizationService"><see cref="ILocalizationService"/></param>
    /// <param name="videoTelemetry">Video telemetry tracking service for speed events</param>
    public SideBySideVideoViewModel(
        INavigationStateProvider stateProvider,
        IConfigurationProvider configurationProvider,
        IManageClipEdits clipEditsProvider,
        ISideBySideVideoPlayer videoPlayer,
        IEditorLauncher editorLauncher,
        INotificationService notificationService,
        ILocalizationStateProvider localizationStateProvider,
        IMultiGameDataFilterStateProvider dataFilterStateProvider,
        IGameStateProvider gameStateProvider,
        IMultiGameStateProvider multiGameStateProvider,
        IMultiPracticeStateProvider multiPracticeStateProvider,
        IApplicationStateProvider appState,
        IVideoPrerollService prerollServiceLeftPlayer,
        IVideoPrerollService prerollServiceRightPlayer,
        ILocalizationService localizationService,
        IVideoTelemetry videoTelemetry
    )
    {
        // The first two checks pass no name, but CallerArgumentExpression still supplies the
        // parameter name.
        ArgumentNullException.ThrowIfNull(localizationStateProvider);
        ArgumentNullException.ThrowIfNull(appState);
        ArgumentNullException.ThrowIfNull(stateProvider, nameof(stateProvider));
        ArgumentNullException.ThrowIfNull(configurationProvider, nameof(configurationProvider));
        ArgumentNullException.ThrowIfNull(notificationService, nameof(notificationService));
        ArgumentNullException.ThrowIfNull(dataFilterStateProvider, nameof(dataFilterStateProvider));
        ArgumentNullException.ThrowIfNull(gameStateProvider, nameof(gameStateProvider));
        ArgumentNullException.ThrowIfNull(multiGameStateProvider, nameof(multiGameStateProvider));
        ArgumentNullException.ThrowIfNull(multiPracticeStateProvider, nameof(multiPracticeStateProvider));
        ArgumentNullException.ThrowIfNull(localizationService, nameof(localizationService));
        ArgumentNullException.ThrowIfNull(prerollServiceLeftPlayer, nameof(prerollServiceLeftPlayer));
        ArgumentNullException.ThrowIfNull(prerollServiceRightPlayer, nameof(prerollServiceRightPlayer));
        ArgumentNullException.ThrowIfNull(videoPlayer, nameof(videoPlayer));
        ArgumentNullException.ThrowIfNull(videoTelemetry, nameof(videoTelemetry));

        _stateProvider = stateProvider;
        ConfigurationProvider = configurationProvider;
        _notificationService = notificationService;
        _dataFilterStateProvider = dataFilterStateProvider;
        _gameStateProvider = gameStateProvider;
        _multiGameStateProvider = multiGameStateProvider;
        _multiPracticeStateProvider = multiPracticeStateProvider;
        _localizationService = localizationService;
        _prerollServiceLeftPlayer = prerollServiceLeftPlayer;
        _prerollServiceRightPlayer = prerollServiceRightPlayer;
        // Array order matches player indexes: slot 0 is the left preroll service and slot 1 the
        // right.
        _prerollServices = [_prerollServiceLeftPlayer, _prerollServiceRightPlayer];
        _videoTelemetry = videoTelemetry;

        VideoPlayer = videoPlayer;
        SetVideoQuality(configurationProvider.DefaultVideoQuality);
        // The layout is set before the players are counted further down.
        SetVideoPlayerMode(PlayersLayout.Two);

        // Return to game is enabled only while IsClosing is false.
        _returnToGameCommand = ReactiveCommandFactory.Create(
            this.WhenAnyValue(vm => vm.IsClosing).Select(value => !value),
            ReturnToGame);

        // Playback and edit commands mirror each other: each is enabled only in the opposite mode
        // and switches IsInEditMode to its own mode.
        _playbackCommand = ReactiveCommandFactory.Create(
            this.WhenAnyValue(vm => vm.IsInEditMode),
            () => IsInEditMode = false);

        _editCommand = ReactiveCommandFactory.Create(
            this.WhenAnyValue(vm => vm.IsInEditMode).Select(value => !value),
            () => IsInEditMode = true);

        _hideStripCommand = ReactiveCommandFactory.Create(() => IsStripVisible = !IsStripVisible);
        _showInfoCacheCommand = ReactiveCommandFactory.Create(() => stateProvider.ShowInfoCache.Send());
        _showPlaybackCommand = ReactiveCommandFactory.Create(GoToPlayerView);
        // Passes the inverse of the current mode, so each execution toggles the playlist view.
        _showBottomPlayListViewModeCommand = ReactiveCommandFactory.Create(() => ShowPlaylistView(!IsBottomShowPlayListViewMode));

        // The loader yields two entries, Pitch and the enum's default value, each paired with its
        // localized name.
        VideoAssetTypes.InitLoad(async ct =>
        {
            var defaultTypes = new[] { VideoAssetType.Pitch, default(VideoAssetType) }
                .Select(x => new NamedModel<VideoAssetType>(x, localizationService.Localize(x)));

            return defaultTypes;
        });

        // Runs after the loader is registered.
        BuildDefaultVideoAssetTypes(configurationProvider);

        // Both services are bound to the same shared player and told their player index, 0 for
        // left and 1 for right.
        _prerollServiceLeftPlayer.Init(VideoPlayer, null, 0);
        _prerollServiceRightPlayer.Init(VideoPlayer, null, 1);

        // Emits true only while the player is enabled and has a selected asset; this gates the
        // send-to-editor command below.
        var filterSnapshot = VideoPlayer.WhenAnyValue(
            vm => vm.IsEnabled,
            vm => vm.SelectedAsset)
            .Select(s => s.Item1 && s.Item2 != null);

        // The string parameter is forwarded as the angle.
        _sendToNetEditorCommand = ReactiveCommand.CreateFromTask<string>(
            angle => SendLeftVideoPlayListToEditor(editorLauncher, angle),
            filterSnapshot);

        // The full-screen variant has no can-execute gate, so the player can run it at any time.
        var sendToNetEditorCommand = ReactiveCommand.CreateFromTask<string>(angle => SendLeftVideoPlayListToEditorFullScreen(editorLauncher, angle));
        VideoPlayer.SendToNetEditorCommand = sendToNetEditorCommand;

        // The tuple argument is passed whole to SendRightVideoPlayListToEditor.
        var sendToNetEditorFromClipListCommand = ReactiveCommand.CreateFromTask<Tuple<int, string, string>>(clipListName =>
        {
            return SendRightVideoPlayListToEditor(editorLauncher, clipListName);
        });

        VideoPlayer.SendToNetEditorFromPlayerCommand = sendToNetEditorFromClipListCommand;
        // This toggle and the three after it each flip one player flag first and then report it.
        // Telemetry therefore always receives the new value.
        VideoPlayer.VideoPlayerViewOptionShowHeaderCommand = ReactiveCommand.Create(() =>
        {
            VideoPlayer.IsPlayerContainerVisible = !VideoPlayer.IsPlayerContainerVisible;
            TrackCompareToggle("app.videoAngleNamesToggled", "User toggled camera angle names in compare video player", VideoPlayer.IsPlayerContainerVisible);
        });
        VideoPlayer.VideoPlayerViewOptionShowFooterCommand = ReactiveCommand.Create(() =>
        {
            VideoPlayer.ShouldDisplayEventInfo = !VideoPlayer.ShouldDisplayEventInfo;
            TrackCompareToggle("app.videoDetailedPitchInfoToggled", "User toggled detailed pitch info in compare video player", VideoPlayer.ShouldDisplayEventInfo);
        });
        VideoPlayer.VideoPlayerSetAutoplayCommand = ReactiveCommand.Create(() =>
        {
            VideoPlayer.IsAutoplay = !VideoPlayer.IsAutoplay;
            TrackCompareToggle("app.videoAutoplayToggled", "User toggled autoplay in compare video player", VideoPlayer.IsAutoplay);
        });
        VideoPlayer.VideoPlayerSetLockTimeCommand = ReactiveCommand.Create(() =>
        {
            VideoPlayer.IsLockTime = !VideoPlayer.IsLockTime;
            TrackCompareToggle("app.videoLockTimeToggled", "User toggled lock time in compare video player", VideoPlayer.IsLockTime);
        });

        // Spray and pitch chart commands mirror each other through ShowPitchChart: only the one
        // that changes the current value is enabled.
        _showSprayChartCommand = ReactiveCommandFactory.Create(
            this.WhenAnyValue(vm => vm.ShowPitchChart),
            () => ShowPitchChart = false);
        _showPitchChartCommand = ReactiveCommandFactory.Create(
            this.WhenAnyValue(vm => vm.ShowPitchChart).Select(value => !value),
            () => ShowPitchChart = true);

        // A culture change rebuilds localized names through RefreshAllVideoPlayerLanguage.
        localizationStateProvider.CurrentCultureChanged.Listen(this, RefreshAllVideoPlayerLanguage);

        // Volume is set to full but the player starts muted, so unmuting plays at full volume.
        VideoPlayer.Volume = 1;
        VideoPlayer.IsMuted = true;

        // Every per-player array below has one slot per player; with the two-player layout, index
        // 0 is left and 1 is right.
        var playersCount = VideoPlayer.VideoPlayers.Count();
        _selectedPlayListVideoIndexes = new int[playersCount];
        _playlistNames = new string[playersCount];
        _lastSelectedVideos = new VideoAsset[playersCount];
        // Each side gets an empty source list; the derived _playlists views filter these lists.
        _playlistWithPickoffs = new List<IReactiveList<VideoAsset>>(Enumerable.Range(0, playersCount).Select(s => new ReactiveList<VideoAsset>()));
        _playlists = [];
        _filteredDataPanelAssets = [];
        // Each player's playlist and data panel assets, kept or left out by that side's pickoff choice.
        for (var i = 0; i < playersCount; i++)
        {
            // A fresh copy per pass, because the for loop variable is shared across passes.
            // Without it, every filter would see the final value of i.
            var playerIndex = i;
            var dataPanelAssets = new ReactiveList<VideoAsset>();
            _dataPanelAssets.Add(dataPanelAssets);
            // The derived collection follows later changes to its source, keeping only assets that
            // IsPickoffForPlayer accepts for this side.
            _playlists.Add(_playlistWithPickoffs[i].CreateDerivedCollection(p => p, a => IsPickoffForPlayer(a, playerIndex)));
            _filteredDataPanelAssets.Add(dataPanelAssets.CreateDerivedCollection(a => a, a => IsPickoffForPlayer(a, playerIndex)));
        }

        // SelectedPlayList and SelectedVideoIndex read the selected side, so they change with it.
        this.WhenAnyValue(vm => vm.SelectedPlayerIndex)
        .Subscribe(_ =>
        {
            // Both properties are computed from the selected side, so they must be announced
            // manually.
            this.RaisePropertyChanged(nameof(SelectedPlayList));
            this.RaisePropertyChanged(nameof(SelectedVideoIndex));
        })
        .DisposeWith(this);

        // A negative index means no row is selected, so it is filtered out. A side without a
        // playlist name yields empty text rather than null.
        this.WhenAnyValue(vm => vm.LeftPlayListSelectedIndex)
            .Where(selectedRow => selectedRow > -1)
            .Subscribe(selectedRow =>
            {
                // A null name becomes empty text.
                LeftPlaylistText = _playlistNames[0] ?? "";
            }).DisposeWith(this);

        // The selection telemetry is sent on the main thread; the text update above runs without
        // a scheduler.
        this.WhenAnyValue(vm => vm.LeftPlayListSelectedIndex)
            .Where(selectedRow => selectedRow > -1)
            .SubscribeAsync(async selectedRow =>
            {
                // The player index 0 and row go to selection telemetry.
                TrackComparePlaylistSelection(0, selectedRow);
            }, RxApp.MainThreadScheduler).DisposeWith(this);

        this.WhenAnyValue(vm => vm.RightPlayListSelectedIndex)
            .Where(selectedRow => selectedRow > -1)
            .Subscribe(selectedRow =>
            {
                // Same as the left side, using the name at index 1.
                RightPlaylistText = _playlistNames[1] ?? "";
            }).DisposeWith(this);

        this.WhenAnyValue(vm => vm.RightPlayListSelectedIndex)
            .Where(selectedRow => selectedRow > -1)
            .SubscribeAsync(async selectedRow =>
            {
                // The player index 1 and row go to selection telemetry.
                TrackComparePlaylistSelection(1, selectedRow);

            }, RxApp.MainThreadScheduler).DisposeWith(this);

        // Only a change to true triggers OnShowPickoff(0), after ThrottleOnUISmall. Turning the
        // flag off does nothing here.
        this.WhenAnyValue(vm => vm.ShowPickoffLeft)
            .Where(value => value)
            .ThrottleOnUISmall()
            .Subscribe(_ => OnShowPickoff(0)).DisposeWith(this);

        // Right-side counterpart, calling OnShowPickoff(1).
        this.WhenAnyValue(vm => vm.ShowPickoffRight)
            .Where(value => value)
            .ThrottleOnUISmall()
            .Subscribe(_ => OnShowPickoff(1)).DisposeWith(this);

        // A zoom change of either player shows the left player's zoom while no video is adjusted.
        this.WhenAnyValue(vm => vm.VideoPlayer.VideoPlayers[0].ZoomOverlayVideo, vm => vm.VideoPlayer.VideoPlayers[1].ZoomOverlayVideo)
            .Where(IsNoVideoAdjusted)
            .Subscribe(AdjustZoom)
            .DisposeWith(this);

        // Skip(1) drops the value WhenAnyValue emits at subscription, so the refresh runs only on
        // real overlay changes.
        VideoPlayer.WhenAnyValue(vm => vm.IsOverlay).Skip(1).Subscribe(x =>
        {
            RefreshAllVideoPlayerLanguage();
        }).DisposeWith(this);

        appState.Changed
            .Where(x => x.Reason == ApplicationStateChangeReason.UserChanged)
            .ObserveOnUI()
            .Subscribe(s => { })
            .DisposeWith(this);

        // The rename, save and cancel commands act on the playlist name of the side passed in.
        _editingPlayListNameCommand = ReactiveCommandFactory.Create<SideBySidePlayerIndex>(SetIsInRenameMode);
        _savePlayListNameCommand = ReactiveCommandFactory.Create<SideBySidePlayerIndex>(SavePlayListName);
        _cancelEditPlayListNameCommand = ReactiveCommandFactory.Create(CancelEditPlaylistName);
        // Next and previous share SelectNextVideo, differing only in the step of +1 or -1.
        _sideBySideNextVideoCommand = ReactiveCommandFactory.Create<string>(side => SelectNextVideo(side, 1));
        _sideBySidePreviousVideoCommand = ReactiveCommandFactory.Create<string>(side => SelectNextVideo(side, -1));
        // Enabled by CanExecuteResetAllOverlayCommand. The player's reset runs first, then
        // telemetry.
        _resetAllOverlayCommand = ReactiveCommandFactory.Create(
            this.WhenAnyValue(vm => vm.CanExecuteResetAllOverlayCommand),
            () =>
            {
                VideoPlayer.ResetAllOverlayCommand.Execute(null);
                TrackCompareOverlayResetAll();
            });
        // The screen starts in playlist view mode.
        ShowPlaylistView(true);

        // Each hotkey command gets its own observable from InPlaylistRenameMode() as its
        // can-execute source.
        _spaceHotKeyCommand =
            ReactiveCommandFactory.Create(
                InPlaylistRenameMode(),
                () => VideoPlayer.TogglePlayPause()
            );
        // The int argument is passed straight to SetFramesBackward; the right arrow uses
        // SetFramesForward the same way.
        _leftHotKeyCommand =
            ReactiveCommandFactory.Create<int>(
                InPlaylistRenameMode(),
                SetFramesBackward
            );
        _rightHotKeyCommand =
            ReactiveCommandFactory.Create<int>(
                InPlaylistRenameMode(),
                SetFramesForward
            );
        _upHotKeyCommand =
            ReactiveCommandFactory.Create(
                InPlaylistRenameMode(),
                SetPreviousVideo);
        _downHotKeyCommand =
            ReactiveCommandFactory.Create(
                InPlaylistRenameMode(),
                SetNextVideo);
        // The s and g hotkeys set and jump to a sync point, each taking the int argument.
        _sHotKeyCommand =
            ReactiveCommandFactory.Create<int>(
                InPlaylistRenameMode(),
                SetSyncPoint
            );
        _gHotKeyCommand =
            ReactiveCommandFactory.Create<int>(
                InPlaylistRenameMode(),
                GotoSyncPoint
            );

        // Takes the side whose adjust filter is applied.
        _setAdjustVideoHotKeyCommand = ReactiveCommandFactory.Create<SideBySidePlayerIndex>(
            InPlaylistRenameMode(),
            ExecuteAdjustFilter
        );

        // The zoom can-execute values are computed, so they update only when
        // RefreshZoomCommandsCanExecute raises their change notifications.
        _increaseVideoZoomCommand = ReactiveCommandFactory.Create<SideBySidePlayerIndex?>(
                this.WhenAnyValue(vm => vm.CanExecuteIncreaseZoomOverlayCommand),
                IncreaseZoomFilter
                );

        _decreaseVideoZoomCommand = ReactiveCommandFactory.Create<SideBySidePlayerIndex?>(
            this.WhenAnyValue(vm => vm.CanExecuteDecreaseZoomOverlayCommand),
            DecreaseZoomFilter
        );

        // Both opacity commands are enabled only while the player is in overlay mode.
        _increaseVideoOpacityCommand = ReactiveCommandFactory.Create<SideBySidePlayerIndex?>(VideoPlayer.WhenAnyValue(vm => vm.IsOverlay), IncreaseOpacityFilter);

        _decreaseVideoOpacityCommand = ReactiveCommandFactory.Create<SideBySidePlayerIndex?>(VideoPlayer.WhenAnyValue(vm => vm.IsOverlay), DecreaseOpacityFilter);

        // Refreshes the adjust window when the right player's opacity or zoom changes, but only
        // while IsAdjustRightVideo is true.
        this.WhenAnyValue(vm => vm.VideoPlayer.VideoPlayers[1].OpacityOverlayVideo,
            vm => vm.VideoPlayer.VideoPlayers[1].ZoomOverlayVideo,
            vm => vm.IsAdjustRightVideo
            )
            .Where(w => w.Item3)
            .Subscribe(_ =>
            {
                RefreshAdjustWindowVideoProperties();
            });

        // A zoom change on either player re-announces both zoom can-execute values.
        this.WhenAnyValue(vm => vm.VideoPlayer.VideoPlayers[0].ZoomOverlayVideo)
            .Subscribe(_ =>
            {
                RefreshZoomCommandsCanExecute();
            });
        this.WhenAnyValue(vm => vm.VideoPlayer.VideoPlayers[1].ZoomOverlayVideo)
            .Subscribe(_ =>
            {
                RefreshZoomCommandsCanExecute();
            });

        // Zoom telemetry for the right player is sent only in side-by-side mode, always with value
        // 0.
        this.WhenAnyValue(vm => vm.VideoPlayer.VideoPlayers[1].ZoomOverlayVideo, vm => vm.VideoPlayer.VideoPlayers[1].ZoomOverlayVideo)
            .Where(_ => VideoPlayer.IsSideBySideMode).Subscribe(_ =>
            {
                TrackCompareOverlayAdjust(SideBySidePlayerIndex.Right, AdjustVideo.Zoom, 0);
            });

        // WhenAnyValue emits on subscription, so a toast also appears for the starting opacity. An
        // opacity of 0.5 shows as "Video opacity: 50.00%" for 1.3 seconds.
        this.WhenAnyValue(vm => vm.VideoPlayer.VideoOpacity)
            .Subscribe(w =>
            {
                _notificationService.ShowToastNotificationWithClose(String.Format(VideoOpacityToast, (w * 100).ToString("0.00")), TimeSpan.FromSeconds(1.3), true);
            });

        this.WhenAnyValue(vm => vm.VideoPlayer.VideoPlayers[1].OpacityOverlayVideo)
            .Subscribe(w =>
            {
                _notificationService.ShowToastNotificationWithClose(string.Format(SideBySideVideoOpacityToast, (w * 100).ToString("0.00")), TimeSpan.FromSeconds(1.3), true);
            });

        // Maps the flags to "Left" when the left video is adjusted, and "Right" otherwise,
        // including when neither flag is set.
        this.WhenAnyValue(vm => vm.IsAdjustLeftVideo, vm => vm.IsAdjustRightVideo).Select(_ =>
        {
            if (IsAdjustLeftVideo)
            {
                return SideBySidePlayerIndex.Left.ToString();
            }
            return SideBySidePlayerIndex.Right.ToString();
        })
        .DistinctUntilChanged()
        .Skip(1)
        .Where(_ => VideoPlayer.IsOverlay && IsInEditMode)
        .Subscribe(w =>
        {
            RefreshAdjustWindowVideoProperties();
            _notificationService.ShowToastNotificationWithClose(String.Format(VideoAdjustmentAppliedToast, w), TimeSpan.FromSeconds(2.5), true);
        }).DisposeWith(this);

        // Skips the starting value and passes later opacity values through ThrottleOnUISmall
        // before sending telemetry.
        this.WhenAnyValue(vm => vm.VideoPlayer.VideoOpacity)
            .Skip(1)
            .ThrottleOnUISmall()
            .Subscribe(TrackCompareOverlayOpacityFinal);

        // The opacity sliders' value reaches the overlay (the right player, drawn over the left).
        this.WhenAnyValue(vm => vm.VideoPlayer.VideoOpacity).Skip(1).Subscribe(AdjustOverlayOpacity).DisposeWith(this);

        // A preroll or asset type picked in a player's header reloads that side's playlist.
        VideoPlayer.VideoPlayers.DoNow((index, player) =>
        {
            // Skip(1) ignores the current value, and null selections are dropped. Only a new
            // non-null pick triggers a reload.
            player.WhenAnyValue(p => p.SelectedPreroll).Skip(1).Where(p => p != null)
                .Subscribe(p => HandleSelectedPrerollChanged(p, index, player)).DisposeWith(this);
            player.WhenAnyValue(p => p.SelectedVideoAssetType).Skip(1).Where(t => t != null)
                .Subscribe(t => HandleSelectedAssetTypeChanged(t, index, player)).DisposeWith(this);
        });
    }

    /// <summary>
    /// A culture change rebuilds the localized asset type and preroll names and the players' terms.
    /// </summary>
    private void RefreshAllVideoPlayerLanguage()
    {
        // Names are rebuilt first, then the players' localized terms.
        UpdateAndSetDefaultVideoAssetTypesAndPrerolls(ConfigurationProvider);
        VideoPlayer.UpdateLocalizedTerms();
    }

    /// <summary>
    /// Shows the zoom of the video being adjusted.
    /// </summary>
    private void RefreshAdjustWindowVideoProperties() => VideoZoomPercentage = ResolveOverlayZoomPercentage(null);

    /// <summary>
    /// Both can-execute values are computed and raise no notifications of their own. Raising them
    /// here lets the zoom commands built on WhenAnyValue re-evaluate.
    /// </summary>
    private void RefreshZoomCommandsCanExecute()
    {
        this.RaisePropertyChanged(nameof(CanExecuteIncreaseZoomOverlayCommand));
        this.RaisePropertyChanged(nameof(CanExecuteDecreaseZoomOverlayCommand));
    }
}
