/*
 * Wraps one multi-pane video player in a ReactiveUI view model for an Avalonia view, so the view
 * can bind its commands, transport state, camera angles, stopwatch marks and cache-progress strip.
 * A subclass builds the player in CreateVideoPlayer and wires it through InitVideoPlayer, whose
 * event handlers and subscriptions sit in _playerDisposables until DisposeVideoPlayer removes
 * them. LoadPlayList turns VideoAssets into PlaylistItems with one child item per camera angle,
 * hands them to the player and selects an asset. From then on the player's media-opened and
 * media-ended events move the selection along the playlist. Stopwatch in and out points are kept
 * per playlist index, and user actions are reported through VideoPlayerTelemetryBridge, with flags
 * that mute the reports the code makes for itself.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Reactive;
using System.Reactive.Linq;
using System.Reactive.Disposables;
using System.Reactive.Threading.Tasks;
using System.Runtime.InteropServices;
using System.Windows.Input;
using Avalonia.Threading;
using ReactiveUI;
using Pelberia.Common.Security;
using Pelberia.Logger;
using Pelberia.Baseball.Video;
using Pelberia.Baseball.Video.Configuration;
using Pelberia.Baseball.Video.Localization;
using Pelberia.Baseball.Model.Games;
using Pelberia.Baseball.Model.Games.Video;
using Pelberia.Baseball.Model.MultiGame;
using Pelberia.VideoPlayer.Core;
using VideoQuality = Pelberia.Baseball.Video.VideoQuality;
using VideoState = Pelberia.VideoPlayer.Core.VideoState;
using Pelberia.Baseball.VideoPlayer.Avalonia.Factories;

namespace Pelberia.Baseball.VideoPlayer.Avalonia {
    /// <summary>
    /// Abstract base for the multi-angle and side-by-side players. Subclasses supply the player
    /// (CreateVideoPlayer), the pane controls handed to State.Init, the number of angle panes to
    /// fill, and the segment cache status behind the progress strip.
    /// </summary>
    public abstract class MultiAnglesVideoPlayerBase : ReactiveObject, IDisposable {
        /// <summary>
        /// Tolerance used where doubles are compared: a volume below 0.001 counts as silent, and a
        /// stopwatch point within 0.001 of its default counts as still at the default.
        /// </summary>
        private const double FloatingPointPrecision = 0.001;
        /// <summary>
        /// Joins the localized as-logged name ({0}) with the real camera angle in parentheses
        /// ({1}); GetAngleNames builds such names and GetDisplayAngleName takes them apart again.
        /// </summary>
        private const string FormatAsLoggedWithAngle = "{0} ({1})";

        private static readonly double _defaultInPoint = 0.0d;
        private static readonly double _defaultOutPoint = 100d;
        /// <summary>
        /// Smallest gap, in percent of the clip, kept between the stopwatch IN and OUT points when
        /// one is dragged past the other: 0.8 on macOS and 0.3 on other systems.
        /// </summary>
        private static readonly double _spaceBetweenPoints = RuntimeInformation.IsOSPlatform(OSPlatform.OSX) ? 0.8 : 0.3;
        /// <summary>
        /// Static, so every instance shares it. UpdateLocalizedTerms recomputes it when the
        /// language changes.
        /// </summary>
        private static string _asLoggedAngleName = VideoAngles.Localize(VideoCameraAngle.AsLogged);
        /// <summary>
        /// Zero, so the Position setter raises a change for any position that differs from the last
        /// one it raised.
        /// </summary>
        private static readonly TimeSpan MinPosRaiseUpdate = TimeSpan.FromMilliseconds(0);
        /// <summary>
        /// The join format cut down to "{0} (" and filled with the as-logged name: the prefix that
        /// marks a combined as-logged name. Static fields are initialized in the order they are
        /// written, so this line must stay below _asLoggedAngleName, which it reads through
        /// AsLoggedAngleName.
        /// </summary>
        private static string _formatAsLoggedWithAngleProbe = string.Format(FormatAsLoggedWithAngle.Replace("{1})", ""), AsLoggedAngleName);

        protected readonly IAuthenticationService AuthenticationService;
        protected readonly IVideoLocalizationService LocalizationService;
        protected readonly IVideoConfigurationProvider VideoConfigurationProvider;
        protected readonly IFFMEVideoPlayerFactory _videoPlayerFactory;
        protected IMultiVideoPlayer _player;
        protected CompositeDisposable _playerDisposables;
        private bool _disposed;
        /// <summary>
        /// Format for a clip's stream address; its {0} takes the clip's start asset id. The
        /// constructor replaces it when the configuration gives a non-empty AssetUri.
        /// </summary>
        protected readonly string _assetUri = "https://asset.media-host.example/{0}/hls/master.m3u8";
        /// <summary>
        /// The view model's copy of the loaded playlist, in the same order as the player's
        /// playlist, so an index into one is an index into the other. Its Count drives whether
        /// PreviousVideoCommand and NextVideoCommand can run.
        /// </summary>
        protected readonly ReactiveList<VideoAsset> _playList = new ReactiveList<VideoAsset>() { ChangeTrackingEnabled = true };
        /// <summary>
        /// Maps a chart hash to the angles that were saved while that chart was selected, so that
        /// UpdateAngleSelectedFromDataFilter can bring them back when the chart is selected again.
        /// </summary>
        private readonly Dictionary<int, string[]> _savedAnglesPerChart = new Dictionary<int, string[]>();
        /// <summary>
        /// Stopwatch state per player playlist index, stored as (IN position, IN visible, OUT
        /// position, OUT visible), with positions in percent. LoadPlayList clears it, and the
        /// Duration setter reads it back when a clip opens.
        /// </summary>
        private readonly Dictionary<int, Tuple<double, bool, double, bool>> _stopwatchInOutPoints = new Dictionary<int, Tuple<double, bool, double, bool>>();
        /// <summary>
        /// Holds every subscription made in the constructor. Only Dispose releases it;
        /// DisposeVideoPlayer leaves it alone, so these bindings outlive a player rebuild.
        /// </summary>
        private CompositeDisposable _lifetimeDisposables = new CompositeDisposable();
        /// <summary>
        /// The last layout chosen while the current asset had several angles.
        /// PrepareVideoStateForMultiAngle brings it back when a multi-angle asset follows a
        /// single-angle one.
        /// </summary>
        protected PlayersLayout _saveForMultiAnglesViewVideoScreenMode = PlayersLayout.None;
        /// <summary>
        /// Decides whether two assets are the same one for selection and index lookups.
        /// SetAssetComparator accepts only static methods.
        /// </summary>
        protected Func<VideoAsset, VideoAsset, bool> AssetComparator = VideoAssetEqualityComparers.Default;
        protected VideoAsset _selectedAsset;
        private double _actualVolume;
        private bool _addEditEnabled;

        private ImageRawData _cacheProgressBitmapArray;
        private string _currentAngle;
        private string[] _dataFilterSelectedAngles;
        private TimeSpan _duration;
        private bool _editSlideOutIsChecked;
        private int _framesPerSecond;
        private ICommand _gotoSyncPointCommand;
        private bool _isBuffering;
        private bool _isBusyIndicatorVisible;
        private bool _isChangePlaybackProgress;
        private bool _isFullScreen;
        private bool _isMuted;
        private bool? _isPlayerContainerVisible;
        private bool _isPlaying;
        /// <summary>
        /// The position that was last raised to the view. The Position setter compares new values
        /// against it.
        /// </summary>
        private TimeSpan _lastPositionRaisedUpdate;
        private int _lastSelectedChart;
        private ICommand _nextVideoCommand;
        private ICommand _openEditsSlideOutCommand;
        private double _playbackProgress;
        private ICommand _playPauseByPlayerCommand;
        private TimeSpan _position;
        private ICommand _previousVideoCommand;
        private ICommand _resetStopwatchVideoCommand;
        private string _selectedPreroll;
        private string _selectedVideoAssetType;
        private ICommand _sendToNetEditorCommand;
        private ICommand _sendToNetEditorFromPlayerCommand;
        private ICommand _setInPointStopwatchCommand;
        private ICommand _setInPointStopwatchHotkeyCommand;
        private ICommand _setOutPointStopwatchCommand;
        private ICommand _setOutPointStopwatchHotkeyCommand;
        private ICommand _setSyncPointCommand;
        private bool _showAngleControls;
        private IList<IChildVideoPlayer> _videoPlayers;
        private ICommand _videoPlayerSetAutoplayCommand;
        private ICommand _videoPlayerSetLockTimeCommand;
        private ICommand _videoPlayerViewOptionShowFooterCommand;
        private ICommand _videoPlayerViewOptionShowHeaderCommand;
        private double _volume;
        /// <summary>
        /// The angle chosen in the data filter. Its change handler copies it into saved slot 1 (the
        /// second pane) while ForceSetCameraAngleFilterAngles is set.
        /// </summary>
        private string _angleSelectedFromDataFilter = "";

        /// <summary>
        /// Stopwatch positions are percentages of the clip duration, 0 to 100, like
        /// PlaybackProgress. A hidden point sits at 0 for IN and 100 for OUT.
        /// </summary>
        private double _inPointPosition = _defaultInPoint;
        private bool _areVideoControlsEnabled = false;

        private bool _isAutoplay = false;
        private bool _isEnabled = true;
        private bool _isInPointVisible = false;

        private bool _islockTime = false;

        private bool _isOutPointVisible = false;
        private double _outPointPosition = _defaultOutPoint;

        private bool _recordingInProgress = false;

        /// <summary>
        /// -1 means no item is selected in that side's playlist.
        /// </summary>
        private int _selectedLeftPlaylistIndex = -1;
        private int _selectedRightPlaylistIndex = -1;

        private bool _shouldDisplayEventInfo = false;

        /// <summary>
        /// Mouse-wheel deltas summed until they pass the frame-step threshold in OnMouseWheel.
        /// </summary>
        private double _totalDelta = 0.0d;

        private VideoQuality _videoQuality = VideoQuality.Highest;

        private PlayersLayout _videoScreenMode = PlayersLayout.None;

        /// <summary>
        /// Whether playback was running when a slider drag began; EndChangePlaybackProgress resumes
        /// only in that case.
        /// </summary>
        private bool _isPlayingOnBeginMoveSlider;
        /// <summary>
        /// The last slider percentage seen during a drag. It is held back so that one seek event is
        /// reported when the drag ends.
        /// </summary>
        private double? _userSliderSeekPercent;

        // Suppress telemetry for the single Seek() event the scrubber stream would otherwise emit
        // when EndChangePlaybackProgress WYSIWYG seek completes (after BeginChangePlaybackProgress paused).
        private bool _suppressNextSliderSeekTelemetry;

        // Suppress app.videoPlayback / app.videoSeekPosition emitted internally by
        // ToggleFullScreen / BeginChangePlaybackProgress / EndChangePlaybackProgress.
        private bool _suppressTransportTelemetry;

        /// <summary>
        /// Set by UpdateAngles while the code itself sets the angles, so that the AngleChanged
        /// handler reports only changes made by the user.
        /// </summary>
        protected bool _suppressAngleChangeTelemetry;

        /// <summary>
        /// Cache flags used for the last strip that was drawn. UpdateCacheProgress compares against
        /// them to avoid building the bitmap again.
        /// </summary>
        private bool[] _prevCacheProgressState;
        private bool _isBottomShowPlayListViewMode;

        /// <summary>
        /// Called from this constructor, before the subclass constructor body runs, and again by
        /// SetVideoCacheFolder after the old player is disposed. Members here reach the player only
        /// through _player, which DisposeVideoPlayer leaves null.
        /// </summary>
        protected internal abstract void CreateVideoPlayer(string cacheFolder);
        /// <summary>
        /// Its result is passed to State.Init in InitVideoPlayer together with the localization
        /// service.
        /// </summary>
        protected internal abstract IEnumerable<object> GetPlayerControls();
        /// <summary>
        /// Upper bound of the pane loop in UpdateAnglesCore. Each index below it must have an entry
        /// in State.PlayerStates.
        /// </summary>
        protected internal abstract int GetAnglePlayersCount();
        /// <summary>
        /// GetCacheProgress calls it only while the player is open and not opening. Its IsCached
        /// flags become the pixels of the cache-progress strip, one per segment.
        /// </summary>
        protected internal abstract CachedSegmentsStatus GetCachedStatus();

        public AnglePlayersState State { get; } = new AnglePlayersState();

        /// <summary>
        /// Always true here. The Duration handler in the constructor checks it before it resets the
        /// stopwatch.
        /// </summary>
        public bool IsStopwatchVisible { get; } = true;
        /// <summary>
        /// -1 until an asset from the playlist is selected. It has no change notification of its
        /// own, so bindings and the stopwatch and sync-point commands see a new value only when
        /// SetSelectedAsset or SetSelectedAssetInternal raises it.
        /// </summary>
        public int SelectedPlaylistIndex { get; private set; } = -1;

        /// <summary>
        /// Four bytes per strip pixel: segments that are cached use LoadedColor and the others use
        /// NotLoadedColor. UpdateCacheProgress repeats them to make the bitmap rows.
        /// </summary>
        private byte[] LoadedColor { get; } = new byte[] { 132, 129, 132, 255 };
        private byte[] NotLoadedColor { get; } = new byte[4];

        protected MultiAnglesVideoPlayerBase(
            IVideoConfigurationProvider configuration,
            IAuthenticationService authenticationService,
            IVideoLocalizationService localizationService,
            IFFMEVideoPlayerFactory videoPlayerFactory) {
            // The null checks come first, so a missing dependency fails here and not later inside
            // a subscription.
            CommonContract.RequiresArgumentNotNull(configuration != null, nameof(configuration));
            CommonContract.RequiresArgumentNotNull(authenticationService != null, nameof(authenticationService));
            CommonContract.RequiresArgumentNotNull(localizationService != null, nameof(localizationService));
            CommonContract.RequiresArgumentNotNull(videoPlayerFactory != null, nameof(videoPlayerFactory));

            VideoConfigurationProvider = configuration;
            AuthenticationService = authenticationService;
            LocalizationService = localizationService;
            _videoPlayerFactory = videoPlayerFactory;

            // A configured asset address replaces the default format. It must keep a {0} for the
            // start asset id.
            if (!string.IsNullOrEmpty(configuration?.AssetUri)) {
                _assetUri = configuration.AssetUri;
            }

            // Every command that can be disabled depends on IsEnabled, so turning it off greys out
            // full-screen, transport and navigation controls at the same moment.
            IObservable<bool> isEnabled = this.WhenAnyValue(@_ => @_.IsEnabled);
            EnterFullScreenCommand = ReactiveCommand.Create<bool>(() => IsFullScreen = true, isEnabled);
            ExitFullScreenCommand = ReactiveCommand.Create<bool>(() => IsFullScreen = false, isEnabled);

            // Transport commands need both a selected asset and IsEnabled. SelectedAsset has no
            // setter, so this updates only when SetSelectedAsset or SetSelectedAssetInternal
            // raises SelectedAsset.
            IObservable<bool> ifSelected = Observable.CombineLatest(
                this.WhenAnyValue(@_ => @_.SelectedAsset, (VideoAsset sel) => sel != null),
                isEnabled,
                (b1, b2) => b1 && b2);

            // True once an asset from the playlist is selected. It gates the stopwatch and
            // sync-point commands.
            IObservable<bool> ifSelectedPlaylistIndex = this.WhenAnyValue(vm => vm.SelectedPlaylistIndex)
                .Select(s => s != -1);

            // The frame and second commands take a count, and the backward ones negate it. The
            // ByPlayer variants take a pane index instead, where -1 means the main player.
            FramesBackwardCommand = ReactiveCommand.CreateFromTask<int>(
                (count) => SkipFrames(-count), ifSelected);
            FramesBackwardByPlayerCommand = ReactiveCommand.CreateFromTask<int>(
                (playerIndex) => SkipFramesBackwardByPlayer(playerIndex), ifSelected);
            FramesForwardCommand = ReactiveCommand.CreateFromTask<int>(
                (count) => SkipFrames(count), ifSelected);
            FramesForwardByPlayerCommand = ReactiveCommand.CreateFromTask<int>(
                (playerIndex) => SkipFramesForwardByPlayer(playerIndex), ifSelected);
            SecondsBackwardCommand = ReactiveCommand.Create<int>(
                (count) => SkipSeconds(-count), ifSelected);
            SecondsForwardCommand = ReactiveCommand.Create<int>(
                (count) => SkipSeconds(count), ifSelected);
            ReplayCommand = ReactiveCommand.CreateFromTask(
                            () => ReplayOrPrev()
                            , ifSelected);
            SeekToEndOrNextCommand = ReactiveCommand.CreateFromTask(
                            () => SeekToEndOrNext()
                            , ifSelected);
            PlayCommand = ReactiveCommand.CreateFromTask(
                () => Play(), ifSelected);
            PlayByPlayerCommand = ReactiveCommand.CreateFromTask<int>(
                playerIndex => PlayByPlayer(playerIndex), ifSelected);
            PauseCommand = ReactiveCommand.CreateFromTask(
                () => Pause(), ifSelected);
            PauseByPlayerCommand = ReactiveCommand.CreateFromTask<int>(
                playerIndex => PauseByPlayer(playerIndex), ifSelected);
            PlayPauseCommand = ReactiveCommand.CreateFromTask(
                () => TogglePlayPause(), ifSelected);
            // The view passes a SideBySidePlayerIndex, and its numeric value is used as the pane
            // index.
            PlayPauseByPlayerCommand = ReactiveCommand.CreateFromTask<SideBySidePlayerIndex>(
                videoPlayerNumber => TogglePlayPauseByPlayer((int)videoPlayerNumber), ifSelected);

            // Previous and next need at least two playlist items; with only one, both stay
            // disabled.
            IObservable<bool> ifSelectedNotEmpty = Observable.CombineLatest(
                _playList.WhenAnyValue(@_ => @_.Count).Select(count => count > 1),
                isEnabled,
                (b1, b2) => b1 && b2);
            PreviousVideoCommand = ReactiveCommand.CreateFromTask(
                () => SelectVideo(-1, trackUserAction: true), ifSelectedNotEmpty);
            NextVideoCommand = ReactiveCommand.CreateFromTask(
                () => SelectVideo(1, trackUserAction: true), ifSelectedNotEmpty);
            // The button commands pass true and toggle a point off when it is already shown. The
            // hotkey commands always set the point at the current progress.
            ResetStopwatchCommand = ReactiveCommandFactory.Create(ifSelectedPlaylistIndex,
                                                          () => ResetStopwatch(clearPersisted: true));
            SetInPointStopwatchCommand = ReactiveCommandFactory.Create(ifSelectedPlaylistIndex, () => UpdateStopwatchInPoint(true));
            SetOutPointStopwatchCommand = ReactiveCommandFactory.Create(ifSelectedPlaylistIndex, () => UpdateStopwatchOutPoint(true));
            SetInPointStopwatchHotkeyCommand = ReactiveCommandFactory.Create(ifSelectedPlaylistIndex, () => UpdateStopwatchInPoint());
            SetOutPointStopwatchHotkeyCommand = ReactiveCommandFactory.Create(ifSelectedPlaylistIndex, () => UpdateStopwatchOutPoint());

            // A lambda with an int argument resolves to SetSyncPoint(int, TimeSpan?, double?) with
            // both optional values null, not to SetSyncPoint(double). Both hooks do nothing until
            // a subclass overrides them.
            SetSyncPointCommand = ReactiveCommand.CreateFromTask<int>(playerIndex => SetSyncPoint(playerIndex), ifSelectedPlaylistIndex);
            GotoSyncPointCommand = ReactiveCommand.CreateFromTask<int>(playerIndex => GotoSyncPoint(playerIndex), ifSelectedPlaylistIndex);

            // The busy indicator starts hidden. The timer below only turns it on, and the
            // IsPlaying handler turns it off again.
            IsBusyIndicatorVisible = false;
            // Holds the pending 300 ms check for the latest selection. It is disposed on every new
            // selection so that an older asset cannot show the indicator later.
            IDisposable busyIndicatorVisibleDelayDisposable = null;
            this.WhenAnyValue(@_ => @_.SelectedAsset)
                .Where(w => !IsSideBySideMode)
                .Subscribe(a => {
                    busyIndicatorVisibleDelayDisposable?.Dispose();

                    // Clearing the selection hides the indicator at once. Otherwise the indicator
                    // appears after 300 ms only if the player is still loading: not playing and
                    // not stopped, paused or closed. Side-by-side mode is filtered out above and
                    // handles none of this.
                    if (a == null) {
                        IsBusyIndicatorVisible = false;
                    } else {
                        //show busy indicator if video hasn't started playing
                        busyIndicatorVisibleDelayDisposable = Observable.Timer(TimeSpan.FromMilliseconds(300))
                            .Take(1)
                            .Where(b => !IsPlaying
                                     && _player != null
                                     && _player.State != VideoState.Stopped
                                     && _player.State != VideoState.Paused
                                     && _player.State != VideoState.Closed)
                            .ObserveOnUI()
                            .Subscribe(c => IsBusyIndicatorVisible = true);
                    }
                })
                .DisposeWith(_lifetimeDisposables);

            // The first true IsPlaying hides the indicator, whether it came from this timer or
            // from SetSelectedAsset.
            this.WhenAnyValue(@_ => @_.IsPlaying)
                .Where(_ => _)
                .Subscribe(a => IsBusyIndicatorVisible = false)
                .DisposeWith(_lifetimeDisposables);

            // The player is created only after the commands and the subscriptions above exist, and
            // before the handlers below that push volume and layout into it.
            CreateVideoPlayer(configuration.VideoCacheFolder);

            // Changing the cache folder rebuilds the player and reloads the current playlist
            // through SetVideoCacheFolder.
            configuration.ObservableForProperty(_ => _.VideoCacheFolder)
                         .Select(a => a.Value)
                         .Subscribe(SetVideoCacheFolder)
                         .DisposeWith(_lifetimeDisposables);

            // IsMuted and Volume feed ActualVolume, and ActualVolume feeds them back.
            // RaiseAndSetIfChanged stops the loop once the values agree.
            this.WhenAnyValue(@_ => @_.IsMuted)
                .Subscribe(v => UpdateActualVolume())
                .DisposeWith(_lifetimeDisposables);

            this.WhenAnyValue(@_ => @_.Volume)
                .Subscribe(v => UpdateActualVolume())
                .DisposeWith(_lifetimeDisposables);

            // A slider on ActualVolume: at 0 it mutes and leaves Volume as it was. At 0.6 it
            // unmutes and sets Volume to 0.6. Setting Volume to 0 gives ActualVolume 0.001 (see
            // UpdateActualVolume), which is not below the tolerance, so Volume becomes 0.001 and
            // the player is not muted.
            this.WhenAnyValue(@_ => @_.ActualVolume)
                .Subscribe(v => {
                    if (v < FloatingPointPrecision) {
                        IsMuted = true;
                    } else {
                        IsMuted = false;
                        Volume = v;
                    }
                })
                .DisposeWith(_lifetimeDisposables);

            // Records every layout chosen while the current asset has several angles, so that it
            // can be brought back later.
            this.WhenAnyValue(@_ => @_.VideoScreenMode)
                .Where(w => State.IsCurrentAnglesMultiAngle)
                .Subscribe(v => _saveForMultiAnglesViewVideoScreenMode = v)
                .DisposeWith(_lifetimeDisposables);

            // Every layout change updates which panes are active in the player and raises the
            // visibility properties. This handler is subscribed after the one above, so for the
            // same change the layout has already been saved.
            this.WhenAnyValue(@_ => @_.VideoScreenMode)
                .Subscribe(v => {
                    UpdateLayout();
                    UpdateIsPlayerContainerVisible(false);
                })
                .DisposeWith(_lifetimeDisposables);

            // Copies the data-filter angle into the second pane's saved slot only while the data
            // filter forces angles.
            this.WhenAnyValue(@_ => @_.AngleSelectedFromDataFilter)
                .Where(w => State?.SavedAngles != null)
                .Subscribe(angle => {
                    if (ForceSetCameraAngleFilterAngles) {
                        State.SavedAngles[1] = angle;
                    }
                })
                .DisposeWith(_lifetimeDisposables);

            // Keeps IN before OUT: with OUT visible at 40, dragging IN to 50 sets it to 39.7 (0.3
            // gap). Setting InPointPosition here runs this handler again, and that second pass
            // passes the check. The handler also runs when RaiseInOutPointNotifications raises the
            // property, after fields were set directly.
            this.WhenAnyValue(vm => vm.InPointPosition) //keep in point visible when IN stopwatch point adjusts
                  .Subscribe(position => {
                      if (IsOutPointVisible && OutPointPosition < position) {
                          //if stopwatch visible and user moved IN point after OUT point, keep IN point before OUT point
                          InPointPosition = OutPointPosition - _spaceBetweenPoints;
                      }

                      // Persisting only while a point is visible keeps hidden default values out
                      // of the per-clip store.
                      this.RaisePropertyChanged(nameof(StopwatchVideoDuration));

                      if (IsInPointVisible || IsOutPointVisible) //save only if set
                          PersistStopwatchValues();
                  }).DisposeWith(_lifetimeDisposables);

            // The mirror case: with IN visible at 60, dragging OUT to 50 sets it to 60.3. On macOS
            // the gap is 0.8, which gives 60.8.
            this.WhenAnyValue(vm => vm.OutPointPosition) //keep out point visible when OUT stopwatch point adjusts
                .Subscribe(position => {
                    if (IsInPointVisible && InPointPosition > position) {
                        //if stopwatch visible and user moved OUT point before IN point, keep OUT point after IN point
                        OutPointPosition = InPointPosition + _spaceBetweenPoints;
                    }

                    this.RaisePropertyChanged(nameof(StopwatchVideoDuration));

                    if (IsInPointVisible || IsOutPointVisible) //save only if set
                        PersistStopwatchValues();
                }).DisposeWith(_lifetimeDisposables);

            // The first time a point is shown while still at its default position, no position
            // change fires, so these two handlers persist the state themselves.
            this.WhenAnyValue(vm => vm.IsInPointVisible) //save once when user shows stopwatch the 1st time
                .Where(a => a && Math.Abs(InPointPosition - _defaultInPoint) < FloatingPointPrecision)
                .Subscribe(a => PersistStopwatchValues()).DisposeWith(_lifetimeDisposables);

            this.WhenAnyValue(vm => vm.IsOutPointVisible) //save once when user shows stopwatch the 1st time
                .Where(a => a && Math.Abs(OutPointPosition - _defaultOutPoint) < FloatingPointPrecision)
                .Subscribe(a => PersistStopwatchValues()).DisposeWith(_lifetimeDisposables);

            // A zero duration means no clip is loaded. The stopwatch is hidden, but the stored
            // values stay so they can come back when a clip with a duration opens.
            this.WhenAnyValue(@_ => @_.Duration)
                .Where(d => IsStopwatchVisible && d == TimeSpan.Zero)
                .Subscribe(a => ResetStopwatch(false)).DisposeWith(_lifetimeDisposables);

            // Track full-screen toggles. Skip the initial value (bool defaults false).
            this.WhenAnyValue(@_ => @_.IsFullScreen)
                .Skip(1)
                .Subscribe(isFullScreen => TrackPlayerAction(
                    "app.videoFullscreen",
                    "User toggled video fullscreen",
                    isFullScreen ? "full" : "window"))
                .DisposeWith(_lifetimeDisposables);

            // Track screen-mode changes; the None layout is ignored.
            this.WhenAnyValue(@_ => @_.VideoScreenMode)
                .DistinctUntilChanged()
                .Where(layout => layout != PlayersLayout.None)
                .Subscribe(layout => {
                    // Also runs for the first non-None layout, so the bridge knows the visible
                    // layout before any change is reported. The selected-angles context is
                    // refreshed with it because the active panes depend on the layout.
                    VideoPlayerTelemetryBridge.UpdateVisibleAnglesContext(MapScreenMode(layout));
                    RefreshSelectedAnglesTelemetryContext();
                })
                .DisposeWith(_lifetimeDisposables);

            // Skip(1) drops the value present when subscribing, so only later layout changes are
            // reported. The bridge can also suppress a change.
            this.WhenAnyValue(@_ => @_.VideoScreenMode)
                .DistinctUntilChanged()
                .Skip(1)
                .Where(layout => layout != PlayersLayout.None)
                .Subscribe(layout => {
                    if (VideoPlayerTelemetryBridge.ShouldSuppressLayoutChangeTelemetry()) return;
                    TrackPlayerAction(
                        "app.videoScreenMode",
                        "User changed multi-angle view layout",
                        MapScreenMode(layout));
                })
                .DisposeWith(_lifetimeDisposables);
        }

        /// <summary>
        /// Exposes the mutable static probe to subclasses; its value changes after
        /// UpdateLocalizedTerms.
        /// </summary>
        protected static string FormatAsLoggedWithAngleProbe => _formatAsLoggedWithAngleProbe;

        internal static string AsLoggedAngleName => _asLoggedAngleName;

        public System.Windows.Input.ICommand PlayByPlayerCommand { get; }
        public System.Windows.Input.ICommand PauseByPlayerCommand { get; }
        public System.Windows.Input.ICommand FramesBackwardByPlayerCommand { get; }
        public System.Windows.Input.ICommand FramesForwardByPlayerCommand { get; }

        /// <summary>
        /// Gets the video players.
        /// </summary>
        /// <value>
        /// The video players.
        /// </value>
        public IList<IChildVideoPlayer> VideoPlayers { get { return _videoPlayers; } }

        /// <summary>
        /// Zero while both points are hidden. Otherwise it is the distance between them in clip
        /// time: for a 200 s clip, IN 10 and OUT 35 give 20 s and 70 s, so 50 s. With only IN
        /// shown, OUT stays at 100 and the length runs to the end of the clip.
        /// </summary>
        public TimeSpan StopwatchVideoDuration
            => !IsInPointVisible && !IsOutPointVisible ? TimeSpan.Zero : (FromPositionToTimeSpan(OutPointPosition) - FromPositionToTimeSpan(InPointPosition)).Duration();

        public ICommand ExitFullScreenCommand { get; }
        public ICommand EnterFullScreenCommand { get; }
        public ICommand FramesBackwardCommand { get; }
        public ICommand FramesForwardCommand { get; }
        public ICommand SecondsBackwardCommand { get; }
        public ICommand SecondsForwardCommand { get; }
        public ICommand ReplayCommand { get; }
        public ICommand SeekToEndOrNextCommand { get; }
        public ICommand PlayCommand { get; }
        public ICommand PlayPauseCommand { get; }

        public ICommand PauseCommand { get; }
        public VideoAsset SelectedAsset => _selectedAsset;

        public string ViewCaption => LocalizationService.View;
        public string VideoPlayerViewOptionShowHeaderCaption => LocalizationService.VideoPlayerViewOptionShowHeader;
        public string VideoPlayerViewOptionShowFooterCaption => LocalizationService.VideoPlayerViewOptionShowFooter;

        /// <summary>
        /// These pass through to the player, with defaults when there is none. IsSeeking and
        /// IsLoading are raised from player subscriptions in InitVideoPlayer.
        /// </summary>
        public bool IsSeeking => _player?.IsSeeking ?? false;
        public bool IsLoading => _player?.IsOpening ?? false;
        public TimeSpan FrameStepDuration => _player?.FrameStepDuration ?? TimeSpan.Zero;

        public virtual ICommand PlayPauseByPlayerCommand {
            get { return _playPauseByPlayerCommand; }
            set { this.RaiseAndSetIfChanged(ref _playPauseByPlayerCommand, value); }
        }

        public virtual ICommand SetSyncPointCommand {
            get { return _setSyncPointCommand; }
            set { this.RaiseAndSetIfChanged(ref _setSyncPointCommand, value); }
        }

        public virtual ICommand GotoSyncPointCommand {
            get { return _gotoSyncPointCommand; }
            set { this.RaiseAndSetIfChanged(ref _gotoSyncPointCommand, value); }
        }

        public virtual ICommand VideoPlayerSetAutoplayCommand {
            get { return _videoPlayerSetAutoplayCommand; }
            set { this.RaiseAndSetIfChanged(ref _videoPlayerSetAutoplayCommand, value); }
        }

        public virtual ICommand VideoPlayerSetLockTimeCommand {
            get { return _videoPlayerSetLockTimeCommand; }
            set { this.RaiseAndSetIfChanged(ref _videoPlayerSetLockTimeCommand, value); }
        }

        public bool IsEnabled {
            get { return _isEnabled; }
            set { this.RaiseAndSetIfChanged(ref _isEnabled, value); }
        }

        public string AngleSelectedFromDataFilter {
            get { return _angleSelectedFromDataFilter; }
            set { this.RaiseAndSetIfChanged(ref _angleSelectedFromDataFilter, value); }
        }

        public string[] DataFilterSelectedAngles {
            get { return _dataFilterSelectedAngles; }
            set { this.RaiseAndSetIfChanged(ref _dataFilterSelectedAngles, value); }
        }

        public bool IsInPointVisible {
            get => _isInPointVisible;
            set { this.RaiseAndSetIfChanged(ref _isInPointVisible, value); }
        }
        public bool IsOutPointVisible {
            get => _isOutPointVisible;
            set { this.RaiseAndSetIfChanged(ref _isOutPointVisible, value); }
        }
        public double InPointPosition {
            get => _inPointPosition;
            set { this.RaiseAndSetIfChanged(ref _inPointPosition, value); }
        }
        public double OutPointPosition {
            get => _outPointPosition;
            set { this.RaiseAndSetIfChanged(ref _outPointPosition, value); }
        }

        public ICommand ResetStopwatchCommand {
            get => _resetStopwatchVideoCommand;
            set { this.RaiseAndSetIfChanged(ref _resetStopwatchVideoCommand, value); }
        }
        public ICommand SetInPointStopwatchCommand {
            get => _setInPointStopwatchCommand;
            set { this.RaiseAndSetIfChanged(ref _setInPointStopwatchCommand, value); }
        }
        public ICommand SetOutPointStopwatchCommand {
            get => _setOutPointStopwatchCommand;
            set { this.RaiseAndSetIfChanged(ref _setOutPointStopwatchCommand, value); }
        }
        public ICommand SetInPointStopwatchHotkeyCommand {
            get => _setInPointStopwatchHotkeyCommand;
            set { this.RaiseAndSetIfChanged(ref _setInPointStopwatchHotkeyCommand, value); }
        }
        public ICommand SetOutPointStopwatchHotkeyCommand {
            get => _setOutPointStopwatchHotkeyCommand;
            set { this.RaiseAndSetIfChanged(ref _setOutPointStopwatchHotkeyCommand, value); }
        }

        public bool AreVideoControlsEnabled {
            get => _areVideoControlsEnabled;
            set { this.RaiseAndSetIfChanged(ref _areVideoControlsEnabled, value); }
        }
        public bool IsAutoplay {
            get => _isAutoplay;
            set { this.RaiseAndSetIfChanged(ref _isAutoplay, value); }
        }
        public bool IsLockTime {
            get => _islockTime;
            set { this.RaiseAndSetIfChanged(ref _islockTime, value); }
        }

        public ICommand PreviousVideoCommand {
            get { return _previousVideoCommand; }
            set { this.RaiseAndSetIfChanged(ref _previousVideoCommand, value); }
        }

        public ICommand NextVideoCommand {
            get { return _nextVideoCommand; }
            set { this.RaiseAndSetIfChanged(ref _nextVideoCommand, value); }
        }

        public ICommand SendToNetEditorCommand {
            get { return _sendToNetEditorCommand; }
            set { this.RaiseAndSetIfChanged(ref _sendToNetEditorCommand, value); }
        }

        public ICommand SendToNetEditorFromPlayerCommand {
            get { return _sendToNetEditorFromPlayerCommand; }
            set { this.RaiseAndSetIfChanged(ref _sendToNetEditorFromPlayerCommand, value); }
        }

        public ICommand OpenEditsSlideOutCommand {
            get { return _openEditsSlideOutCommand; }
            set { this.RaiseAndSetIfChanged(ref _openEditsSlideOutCommand, value); }
        }

        public ICommand VideoPlayerViewOptionShowHeaderCommand {
            get { return _videoPlayerViewOptionShowHeaderCommand; }
            set { this.RaiseAndSetIfChanged(ref _videoPlayerViewOptionShowHeaderCommand, value); }
        }

        public ICommand VideoPlayerViewOptionShowFooterCommand {
            get { return _videoPlayerViewOptionShowFooterCommand; }
            set { this.RaiseAndSetIfChanged(ref _videoPlayerViewOptionShowFooterCommand, value); }
        }

        public bool ShowAngleControls {
            get => _showAngleControls;
            protected set { this.RaiseAndSetIfChanged(ref _showAngleControls, value); }
        }

        public ImageRawData CacheProgressBitmapArray {
            get => _cacheProgressBitmapArray;
            private set { this.RaiseAndSetIfChanged(ref _cacheProgressBitmapArray, value); }
        }

        public bool AddEditEnabled {
            get => _addEditEnabled;
            set { this.RaiseAndSetIfChanged(ref _addEditEnabled, value); }
        }

        public bool EditSlideOutIsChecked {
            get => _editSlideOutIsChecked;
            set { this.RaiseAndSetIfChanged(ref _editSlideOutIsChecked, value); }
        }

        public PlayersLayout VideoScreenMode {
            get => _videoScreenMode;
            set { this.RaiseAndSetIfChanged(ref _videoScreenMode, value); }
        }

        public string SelectedVideoAssetType {
            get => _selectedVideoAssetType;
            set { this.RaiseAndSetIfChanged(ref _selectedVideoAssetType, value); }
        }

        public string SelectedPreroll {
            get => _selectedPreroll;
            set { this.RaiseAndSetIfChanged(ref _selectedPreroll, value); }
        }

        /// <summary>
        /// Until something sets it, the container follows ShowAngleControls. Once ClearState sets a
        /// value, that value wins.
        /// </summary>
        public bool IsPlayerContainerVisible {
            get => _isPlayerContainerVisible ?? ShowAngleControls;
            set => this.RaiseAndSetIfChanged(ref _isPlayerContainerVisible, value);
        }

        public bool ShouldDisplayEventInfo {
            get => _shouldDisplayEventInfo;
            set { this.RaiseAndSetIfChanged(ref _shouldDisplayEventInfo, value); }
        }

        public string EventInfo { get; private set; }

        public int SelectedLeftPlaylistIndex {
            get => _selectedLeftPlaylistIndex;
            set { this.RaiseAndSetIfChanged(ref _selectedLeftPlaylistIndex, value); }
        }

        public int SelectedRightPlaylistIndex {
            get => _selectedRightPlaylistIndex;
            set { this.RaiseAndSetIfChanged(ref _selectedRightPlaylistIndex, value); }
        }

        //player state
        public TimeSpan Position {
            // The field is updated even when no change is raised. A change is raised only when the
            // value differs from the previous one and from the last raised value, and it also
            // updates PlaybackProgress.
            get => _position;
            private set {
                TimeSpan prevPos = _position;
                _position = value;
                bool doRaiseUpdate = prevPos != value && (_lastPositionRaisedUpdate - _position).Duration() > MinPosRaiseUpdate;
                if (doRaiseUpdate) {
                    _lastPositionRaisedUpdate = _position;
                    this.RaisePropertyChanged();
                    UpdatePlaybackProgress(_duration, _position);
                }
            }
        }

        public int FramesPerSecond {
            get => _framesPerSecond;
            private set { this.RaiseAndSetIfChanged(ref _framesPerSecond, value); }
        }

        /// <summary>
        /// Every duration change recomputes the progress. A non-zero duration means a clip is open,
        /// so its stored stopwatch points are brought back.
        /// </summary>
        public TimeSpan Duration {
            get => _duration;
            private set {
                this.RaiseAndSetIfChanged(ref _duration, value);
                UpdatePlaybackProgress(_duration, _position);
                if (value != TimeSpan.Zero)
                    UpdateStopwatchInOutPoints();
            }
        }

        public TimeSpan InitialPosition { get; private set; }

        public double PlaybackProgress {
            get => _playbackProgress;
            private set { this.RaiseAndSetIfChanged(ref _playbackProgress, value); }
        }

        public VideoQuality VideoQuality {
            get => _videoQuality;
            set { this.RaiseAndSetIfChanged(ref _videoQuality, value); }
        }

        /// <summary>
        /// Reads the rate from the player, or 0 without one. Setting it also copies it into every
        /// playlist item's InitialPlaybackRate, so items loaded later start at the same rate.
        /// </summary>
        public double PlaybackRate {
            get => _player?.PlaybackRate ?? 0.0;
            set {
                if (_player == null) return;
                _player.PlaybackRate = value;
                UpdatePlaylistItemsPlaybackRate();
            }
        }

        public bool IsPlaying {
            get => _isPlaying;
            private set { this.RaiseAndSetIfChanged(ref _isPlaying, value); }
        }

        public bool IsBuffering {
            get {
                return _isBuffering;
            }

            private set {
                this.RaiseAndSetIfChanged(ref _isBuffering, value);
            }
        }

        public bool IsPlaybackProgressChanging {
            get => _isChangePlaybackProgress;
            private set { this.RaiseAndSetIfChanged(ref _isChangePlaybackProgress, value); }
        }

        /// <summary>
        /// Assigns the player even when the value has not changed. The player subscriptions in
        /// InitVideoPlayer write these values back, so the view model's value wins.
        /// </summary>
        public bool IsMuted {
            get => _isMuted;
            set {
                this.RaiseAndSetIfChanged(ref _isMuted, value);
                if (_player == null) return;
                _player.IsMuted = value;
            }
        }

        public double Volume {
            get => _volume;
            set {
                this.RaiseAndSetIfChanged(ref _volume, value);
                if (_player == null) return;
                _player.Volume = value;
            }
        }

        public double ActualVolume {
            get => _actualVolume;
            set { this.RaiseAndSetIfChanged(ref _actualVolume, value); }
        }

        /// <summary>
        /// The setter raises nothing itself. The ClipMode subscription in InitVideoPlayer raises
        /// IsClipMode when the player reports the change.
        /// </summary>
        public bool IsClipMode {
            get => _player?.ClipMode ?? false;
            set {
                if (_player == null) return;
                if (_player.ClipMode == value) return;
                _player.ClipMode = value;
            }
        }

        public bool IsFullScreen {
            get => _isFullScreen;
            set { this.RaiseAndSetIfChanged(ref _isFullScreen, value); }
        }

        public bool IsBusyIndicatorVisible {
            get => _isBusyIndicatorVisible;
            protected set { this.RaiseAndSetIfChanged(ref _isBusyIndicatorVisible, value); }
        }

        /// <summary>
        /// Setting the angle from the view goes through SetCurrentAngle, which raises only on a
        /// real change.
        /// </summary>
        public string CurrentAngle {
            get => _currentAngle;
            set => SetCurrentAngle(value, tryPreserveState: true);
        }

        public bool LimitPrefetchingToClipEnd {
            get => _player?.HLSCache.LimitPrefetchingToClipEnd ?? false;
            set {
                if (_player == null) return;
                _player.HLSCache.LimitPrefetchingToClipEnd = value;
            }
        }

        /// <summary>
        /// Set by UpdateAngleSelectedFromDataFilter when state is cleared. While true, the
        /// data-filter angle goes into the second pane, and UpdateAnglesCore clears it once that
        /// angle has been applied.
        /// </summary>
        internal bool ForceSetCameraAngleFilterAngles { get; set; }

        /// <summary>
        /// Returns false when either list is null, even when both are null, and otherwise compares
        /// element by element with Equals. Comparing an empty cache state with the initial null
        /// state therefore counts as a change.
        /// </summary>
        protected static bool IsEquals<T>(IReadOnlyList<T> first, IReadOnlyList<T> second) {
            if (first == null || second == null) return false;
            if (first.Count != second.Count) return false;
            for (int i = 0; i < first.Count; i++)
                if (!first[i].Equals(second[i])) return false;
            return true;
        }

        /// <summary>
        /// Percentage of the player's duration: 30 s into a 120 s clip gives 25. A zero duration
        /// gives 0 rather than dividing by zero.
        /// </summary>
        protected static double ConvertTimeSpanToPosition(Pelberia.Baseball.Video.IVideoPlayer player, TimeSpan positionTime) {
            return player.Duration > TimeSpan.Zero ? positionTime.TotalMilliseconds / player.Duration.TotalMilliseconds * 100d : 0d;
        }

        /// <summary>
        /// Gathers the angles of all given assets, keeps those with a real start asset, localizes
        /// them, drops duplicates and sorts them with VideoAngles.Order. A clip whose id lookup
        /// throws InvalidVideoClipException is logged and skipped, so one bad cached clip does not
        /// stop the whole list.
        /// </summary>
        protected static string[] GetAngleNames(params VideoAsset[] videoAssetsList) {
            List<string> angleNames = VideoAngles.Order(videoAssetsList
                .SelectMany(v => v.AngleVideos)
                .Where(v => {
                    try {
                        return v.StartAssetId != VideoAsset.NoVideoAssetId;
                    } catch (InvalidVideoClipException e) {
                        //If initial local cache was bad this method used to crash forever
                        SynergyLogger.Error("PelberiaData", "Invalid video component.", e);
                        return false;
                    }
                })
                .Select(v => VideoAngles.Localize(v.Angle.Name))
                .Distinct(), 0)
                .ToList();

            // No usable angle gives an empty array rather than null, and callers index the result
            // safely.
            if (angleNames.IsEmpty())
                return Array.Empty<string>();

            // Try fixing the first video asset which is 'VideoCameraAngle.AsLogged'
            var parentAngle = videoAssetsList.FirstOrDefault()?.Parent?.Assets.AsLoggedCameraAngle;
            // When the first angle is the plain as-logged name and the first asset's parent says
            // which camera that was, the name becomes the combined form, for example the as-logged
            // name followed by the angle in parentheses.
            if (angleNames[0] == AsLoggedAngleName && parentAngle.HasValue) {
                angleNames[0] = string.Format(FormatAsLoggedWithAngle, AsLoggedAngleName, VideoAngles.Localize(parentAngle.Value));
            }

            return angleNames.ToArray();
        }

        /// <summary>
        /// A null name means as-logged. A combined name is split by removing the probe prefix and
        /// the closing parenthesis, then both parts are localized again, so it still reads
        /// correctly after a language change.
        /// </summary>
        internal static string GetDisplayAngleName(string angleName) {
            angleName = angleName ?? AsLoggedAngleName;
            if (angleName.StartsWith(FormatAsLoggedWithAngleProbe)) {
                angleName = angleName.Replace(FormatAsLoggedWithAngleProbe, "").Replace(")", "").Trim();

                return string.Format(FormatAsLoggedWithAngle, VideoAngles.Localize(AsLoggedAngleName), VideoAngles.Localize(angleName));
            } else {
                return VideoAngles.Localize(angleName);
            }
        }

        /// <summary>
        /// Frames per second from the frame interval, rounded up: 33 ms gives ceil(1000 / 33) = 31.
        /// Zero or negative input gives 0.
        /// </summary>
        private static int GetFramesPerSecond(int milliseconds) {
            return milliseconds > 0 ? (int)Math.Ceiling(new TimeSpan(0, 0, 1).TotalMilliseconds / milliseconds) : 0;
        }

        /// <summary>
        /// Overridden by the side-by-side player. When true, telemetry is tagged per pane and the
        /// busy-indicator logic in the constructor is skipped.
        /// </summary>
        public virtual bool IsSideBySideMode => false;

        /// <summary>
        /// Index -1 addresses the main player and also clears markers first. Whether to pause or
        /// play depends on the whole player's playing state, not the pane's.
        /// </summary>
        public virtual Task TogglePlayPauseByPlayer(int playerIndex) {
            if (playerIndex == -1) ResetMarkersAndPlaybackRate();
            if (_player != null && _player.IsPlaying) {
                return PauseByPlayer(playerIndex);
            }
            return PlayByPlayer(playerIndex);
        }

        /// <summary>
        /// The names are static, so this updates them for every instance. The as-logged name must
        /// be set before the probe, which is built from it. State.LocalizeChanged then lets angle
        /// lists redraw.
        /// </summary>
        public virtual void UpdateLocalizedTerms() {
            _asLoggedAngleName = VideoAngles.Localize(VideoCameraAngle.AsLogged);
            _formatAsLoggedWithAngleProbe = string.Format(FormatAsLoggedWithAngle.Replace("{1})", ""), AsLoggedAngleName);
            VideoAngles.UpdateLocalizedAngles();
            State.LocalizeChanged.OnNext(Unit.Default);
        }

        /// <summary>
        /// First stores the current saved angles under the previous chart. clearState starts a
        /// fresh set of four and forces the data-filter angle into the second pane. Otherwise a
        /// known chart gets its angles back and an unknown one gets four empty slots.
        /// </summary>
        public virtual void UpdateAngleSelectedFromDataFilter(int? chartHash, string angle, bool clearState, int playerId = -1) {
            //save angles associated with clicked chart
            if (_lastSelectedChart > 0)
                _savedAnglesPerChart[_lastSelectedChart] = State.SavedAngles;

            //bring back what was associated with new chart
            if (chartHash.HasValue)
                _lastSelectedChart = chartHash.Value;

            if (clearState) {
                ForceSetCameraAngleFilterAngles = true;
                State.SavedAngles = new string[4];
            } else if (chartHash.HasValue) {
                ForceSetCameraAngleFilterAngles = false;
                if (_savedAnglesPerChart.TryGetValue(chartHash.Value, out string[] savedAngles)) {
                    State.SavedAngles = savedAngles;
                } else {
                    State.SavedAngles = new string[4];
                }
            }

            // Set last, so its change handler sees the SavedAngles array and the force flag chosen
            // above.
            AngleSelectedFromDataFilter = angle;

            return;
        }

        /// <summary>
        /// Wraps around: with 5 items, index 5 selects 0 and -1 selects 4. The index is assigned
        /// before loading, so SetSelectedAsset finds it already set.
        /// </summary>
        public async Task SelectVideoByIndex(int nextVideoIndex) {
            if (_playList.Count == 0) {
                SelectedPlaylistIndex = 0; //make sure it changes
                return;
            }

            if (!(nextVideoIndex < _playList.Count))
                nextVideoIndex = 0;
            if (nextVideoIndex < 0)
                nextVideoIndex = _playList.Count - 1;

            SelectedPlaylistIndex = nextVideoIndex; //do NOT change it before loading playlist or it will jump forth-back even if it fails!

            var asset = _playList[nextVideoIndex];
            await SetSelectedAsset(asset);
        }

        /// <summary>
        /// A delegate with a Target is an instance method or a lambda that captures state. Such
        /// comparators are rejected with an exception, so the comparator holds no object.
        /// </summary>
        public void SetAssetComparator(Func<VideoAsset, VideoAsset, bool> assetComparator) {
            if (assetComparator.Target != null)
                throw new Exception("Comparator should be static method");
            AssetComparator = assetComparator;
        }

        public void Dispose() {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Releases the player and then the constructor subscriptions, once only. After this,
        /// _lifetimeDisposables is null.
        /// </summary>
        protected virtual void Dispose(bool disposing) {
            if (_disposed) return;

            if (disposing) {
                DisposeVideoPlayer();
                _lifetimeDisposables.Dispose();
                _lifetimeDisposables = null;
            }

            _disposed = true;
        }

        /// <summary>
        /// Goes through the full-screen commands so that the same command path runs as when the
        /// view triggers it.
        /// </summary>
        public void ToggleFullScreen() {
            var command = IsFullScreen ? ExitFullScreenCommand : EnterFullScreenCommand;
            command.Execute(null);
        }

        /// <summary>
        /// Index -1 addresses the main player and clears markers first. A play event is reported
        /// only in side-by-side mode and only when no internal action has suppressed it.
        /// </summary>
        public Task PauseByPlayer(int playerIndex) {
            if (playerIndex == -1) ResetMarkersAndPlaybackRate();
            if (!_suppressTransportTelemetry && IsSideBySideMode) {
                TrackPlayerAction(
                    "app.videoPlayback",
                    "User paused video",
                    "pause",
                    playerIndex);
            }
            _player.PauseByPlayer(playerIndex);
            return Task.CompletedTask;
        }

        /// <summary>
        /// For the main player (-1) this records whether a recording has started. If a recording
        /// starts at a non-zero position while not seeking, that position becomes InitialPosition.
        /// </summary>
        public Task PlayByPlayer(int playerIndex, bool recordingStarted = false) {
            if (playerIndex == -1) {
                _recordingInProgress = recordingStarted;
                ResetMarkersAndPlaybackRate();
            }

            if (_player != null
                && playerIndex == -1
                && recordingStarted
                && !IsSeeking
            ) {
                if (_player.Position != TimeSpan.Zero) {
                    InitialPosition = _player.Position;
                }
            }

            if (!_suppressTransportTelemetry && IsSideBySideMode) {
                TrackPlayerAction(
                    "app.videoPlayback",
                    "User played video",
                    "play",
                    playerIndex);
            }

            _player?.PlayByPlayer(playerIndex);
            return Task.CompletedTask;
        }

        /// <summary>
        /// In side-by-side mode a pane seek is reported as a rounded percentage: 45 s of 180 s
        /// gives "25". The return value says whether the player's position equals the target right
        /// after the call, and a seek that has not finished returns false.
        /// </summary>
        public bool SeekToByPlayer(int playerIndex, TimeSpan time, bool needsPause = false) {
            if (_player == null) return false;
            if (playerIndex == -1) ResetMarkersAndPlaybackRate();
            if (needsPause) _player.PauseByPlayer(playerIndex);
            if (IsSideBySideMode
                && playerIndex >= 0
                && !_suppressTransportTelemetry
                && _player.Duration > TimeSpan.Zero) {
                double percentage = time.TotalMilliseconds / _player.Duration.TotalMilliseconds * 100d;
                TrackPlayerAction(
                    "app.videoSeekPosition",
                    "User seeked video position with scrollbar",
                    string.Format(System.Globalization.CultureInfo.InvariantCulture, "{0:F0}", percentage),
                    playerIndex);
            }
            _player.SeekToByPlayer(playerIndex, time);
            return _player.Position - time == TimeSpan.Zero;
        }

        public Task SkipFramesBackwardByPlayer(int playerIndex) {
            return SkipFramesByPlayer(playerIndex, -1);
        }

        public Task SkipFramesForwardByPlayer(int playerIndex) {
            return SkipFramesByPlayer(playerIndex, 1);
        }

        /// <summary>
        /// Reports only the direction, "-1" or "+1", whatever the count. Index -1 also clears
        /// markers before the step.
        /// </summary>
        public Task SkipFramesByPlayer(int playerIndex, int count) {
            if (_player == null) return Task.CompletedTask;
            TrackPlayerAction(
                "app.videoFrameStep",
                "User stepped video frame",
                count < 0 ? "-1" : "+1",
                playerIndex);
            if (playerIndex == -1) ResetMarkersAndPlaybackRate();
            _player.SkipFramesByPlayer(playerIndex, count);
            return Task.CompletedTask;
        }

        /// <summary>
        /// The container visibility is fixed from the layout being cleared: one pane hides it and
        /// any multi-pane layout shows it. With no layout, the previous value is kept. Saved angles
        /// and the sync point for two panes are then reset.
        /// </summary>
        public void ClearState() {
            if (VideoScreenMode != PlayersLayout.None)
                IsPlayerContainerVisible = VideoScreenMode != PlayersLayout.One;
            VideoScreenMode = PlayersLayout.None;
            State.SavedAngles = new string[4];
            State.CurrentSyncPoint = SyncPoint.Create(2);
            IsBusyIndicatorVisible = false;
        }

        public string GetAngleNameForEditor(string localizedExtendedAngleName) {
            return VideoAngles.GetAngleName(localizedExtendedAngleName);
        }

        public void SetSyncPoint(double seek) {
        }

        /// <summary>
        /// The player's asset Tag is read as a string id, which is null when the tag is not a
        /// string.
        /// </summary>
        public (string assetId, TimeSpan assetPosition, TimeSpan totalDuration) GetAssetAndPosition(TimeSpan position) {
            var (asset, start, stop) = _player.GetAssetAndPosition(position);
            return (asset?.Tag as string, start, stop);
        }

        /// <summary>
        /// Sets whether each item of the loaded playlist starts playing when it is reached, as the
        /// single player does.
        /// </summary>
        public bool AutoPlayAllAssets {
            // Writes AutoPlay on every item currently in the player's playlist. Items built later
            // get the autoPlay value passed to LoadPlayList.
            set {
                foreach (var item in _player.Playlist) {
                    item.AutoPlay = value;
                }
            }
        }

        /// <summary>
        /// Loads the one asset that the editor works on, without starting it, at the given quality.
        /// </summary>
        public Task LoadPlaylistForEditMode(VideoAsset videoAsset, VideoQuality videoQuality) =>
            LoadPlayList(new[] { videoAsset }, autoPlay: false, reload: true, videoQuality: videoQuality, selected: videoAsset);

        #region events
        public event EventHandler<AssetEndedEventArgs> AssetEnded;
        #endregion

        /// <summary>
        /// Rebuilds the player in a new cache folder and loads the same playlist again with
        /// autoplay and reload, so playback moves over to the new cache.
        /// </summary>
        protected virtual async void SetVideoCacheFolder(string cacheFolder) {
            DisposeVideoPlayer();
            CreateVideoPlayer(cacheFolder);
            await LoadPlayList(_playList, autoPlay: true, reload: true, videoQuality: VideoQuality);
        }

        /// <summary>
        /// The subscriptions go first: they include the handlers that detach the player's events,
        /// so Close does not call back into this view model. An error while disposing the player is
        /// logged and _player is still cleared.
        /// </summary>
        protected internal virtual void DisposeVideoPlayer() {
            _playerDisposables?.Dispose();
            _playerDisposables = null;
            VideoPlayers.DoNow(p => p.Dispose());
            if (_player != null) {
                _player.Close(true);
                try {
                    _player.Dispose();
                } catch (Exception ex) {
                    this.LogError("VideoPlayer", ex, "failed Dispose Player.");
                }
                _player = null;
            }
        }

        /// <summary>
        /// Turns the chosen layout into active panes: One uses pane 0, Two uses panes 0 and 1,
        /// OnePlusTwo uses panes 0 to 2, and both four-pane layouts use all four. None leaves the
        /// panes as they are.
        /// </summary>
        protected virtual void UpdateLayout() {
            switch (VideoScreenMode) {
                case PlayersLayout.One:
                    SetPlayersActive(true, 0);
                    SetPlayersActive(false, 1, 2, 3);
                    break;
                case PlayersLayout.Two:
                    SetPlayersActive(true, 0, 1);
                    SetPlayersActive(false, 2, 3);
                    break;
                case PlayersLayout.OnePlusTwo:
                    SetPlayersActive(true, 0, 1, 2);
                    SetPlayersActive(false, 3);
                    break;
                case PlayersLayout.OnePlusThree:
                    SetPlayersActive(true, 0, 1, 2, 3);
                    break;
                case PlayersLayout.TwoByTwo:
                    SetPlayersActive(true, 0, 1, 2, 3);
                    break;
            }
        }

        private void SetPlayersActive(bool activate, params int[] indexes) {
            // A layout names up to four panes; the side-by-side player has two, and the panes it
            // lacks are left out.
            foreach (int index in indexes.Where(i => i < State.PlayerStates.Length)) {
                AnglePlayerState playerState = State.PlayerStates.ElementAt(index);
                playerState.IsActive = activate;
                RawSetActive(index, activate);
                // A pane that is switched off also leaves full screen and its popout window, so a
                // hidden pane holds no window state.
                if (!activate) {
                    playerState.IsFullScreen = false;
                    playerState.IsInPopoutWindow = false;
                }
            }
        }

        /// <summary>
        /// Pane 0 also sets CurrentAngle. The angle is located in AllAngles by simplified name and
        /// passed to the player as its index text; an unknown angle passes "-1". Only an angle of
        /// the current asset is remembered in SavedAngles.
        /// </summary>
        protected virtual void LoadAngle(int controlId, string angle) {
            if (controlId < 0 || string.IsNullOrEmpty(angle)) return;

            if (controlId == 0) CurrentAngle = angle;
            int angleIndex = State.AllAngles.Select(a => VideoAngles.SimplifyAngleName(a)).IndexOf(VideoAngles.SimplifyAngleName(angle));
            RawSetAngle(controlId, angleIndex.ToString());

            if (!string.IsNullOrEmpty(angle) && State.CurrentAngles.Contains(angle)) {
                State.SavedAngles[controlId] = angle;
            }
        }

        /// <summary>
        /// Wraps each player pane in a ChildVideoPlayer numbered in order, 0, 1 and so on.
        /// State.Init must run before the AngleChanged and PlayerStates subscriptions below.
        /// </summary>
        protected void InitVideoPlayer() {
            int playerIndex = 0;

            _videoPlayers = _player
                .Players
                .Select(p => new ChildVideoPlayer(VideoConfigurationProvider,
                    AuthenticationService, this, p, playerIndex++))
                .Cast<IChildVideoPlayer>()
                .ToList();

            State.Init(this, GetPlayerControls(), LocalizationService);

            _player.StateChanged += OnStateChanged;
            _player.MediaOpened += OnMediaOpened;
            _player.MediaEnded += OnMediaEnded;

            // media navigation by playlist is not being used...we have internal management here
            _player.AutoLoadNextItem = false;

            {
                // Everything tied to this one player instance. DisposeVideoPlayer releases it
                // before the player is closed.
                _playerDisposables = new CompositeDisposable();

                // Two handlers for each angle change: one loads the angle into the player, the
                // other reports it unless UpdateAngles is setting angles itself.
                _playerDisposables.Add(State.AngleChanged.Subscribe(v => LoadAngle(v.PlayerId, v.SelectedAngle)));
                _playerDisposables.Add(State.AngleChanged.Subscribe(ps => {
                    RefreshSelectedAnglesTelemetryContext();
                    if (!_suppressAngleChangeTelemetry) {
                        TrackPlayerAction(
                            "app.videoAngleSelected",
                            "User changed video angle",
                            FormatAngleSelectionActionContext(ps));
                    }
                }));
                _playerDisposables.Add(Disposable.Create(() => _player.StateChanged -= OnStateChanged));
                _playerDisposables.Add(Disposable.Create(() => _player.MediaOpened -= OnMediaOpened));
                _playerDisposables.Add(Disposable.Create(() => _player.MediaEnded -= OnMediaEnded));

                // Negative requested positions are ignored, and positions past the end are clamped
                // to the duration, so the slider does not jump. Updates from other threads are
                // posted to the UI thread.
                _playerDisposables.Add(
                    _player.WhenAnyValue(@_ => @_.RequestedPosition)
                        .Where(position => position >= TimeSpan.Zero) //don't assume zero on IVideoPlayer
                        .Subscribe(position => //so UI doesn't jump
                            EnsureOnUI(nameof(Position), () =>
                                Position = position <= _player.Duration ? position : _player.Duration))
                );

                _playerDisposables.Add(
                    _player.WhenAnyValue(@_ => @_.Duration)
                        .Subscribe(duration => EnsureOnUI(nameof(Duration), () => Duration = duration)));

                // A new duration means a different clip, so the cache strip is rebuilt at once
                // instead of waiting for the timer.
                _playerDisposables.Add(
                _player.WhenAnyValue(@_ => @_.Duration)
                    .Subscribe(a => EnsureOnUI(nameof(Duration), UpdateCacheProgress)));

                _playerDisposables.Add(
                    _player.WhenAnyValue(@_ => @_.ClipMode)
                        .Subscribe(a => EnsureOnUI(nameof(_player.ClipMode), () => this.RaisePropertyChanged(nameof(IsClipMode)))));

                _playerDisposables.Add(
                    _player.WhenAnyValue(@_ => @_.IsSeeking)
                        .Subscribe(a => EnsureOnUI(nameof(IsSeeking), () => this.RaisePropertyChanged(nameof(IsSeeking)))));

                // When the player changes its mute or volume itself, the view model's values are
                // written back, so they always win.
                _playerDisposables.Add(_player.WhenAnyValue(@_ => @_.IsMuted)
                    .Subscribe(a => EnsureOnUI(nameof(IsMuted), () => _player.IsMuted = IsMuted)));
                _playerDisposables.Add(_player.WhenAnyValue(@_ => @_.Volume)
                    .Subscribe(a => EnsureOnUI(nameof(Volume), () => _player.Volume = Volume)));

                _playerDisposables.Add(_player.WhenAnyValue(@_ => @_.IsBuffering)
                    .Subscribe(a => IsBuffering = a));

                _playerDisposables.Add(
                    _player.WhenAnyValue(p => p.IsOpening)
                        .Subscribe(a => this.RaisePropertyChanged(nameof(IsLoading))));

                // Cache progress changes without events, so it is polled twice a second on the UI
                // thread. UpdateCacheProgress skips the work when nothing has changed.
                _playerDisposables.Add(
                    Observable.Timer(TimeSpan.FromSeconds(0.5), TimeSpan.FromSeconds(0.5))
                        .ObserveOnUI()
                        .Subscribe(a => UpdateCacheProgress()));

                // Any pane's angle change, or a change of the current angle set, updates the
                // selected-angles context that telemetry carries.
                foreach (var state in State.PlayerStates) {
                    _playerDisposables.Add(
                        state.WhenAnyValue(ps => ps.SelectedAngle)
                            .Subscribe(a => RefreshSelectedAnglesTelemetryContext())
                    );
                }
                _playerDisposables.Add(
                    State.WhenAnyValue(s => s.CurrentAngles)
                        .Subscribe(a => RefreshSelectedAnglesTelemetryContext())
                );
            }
        }

        /// <summary>
        /// Clears time markers, which drops the pause marker from SetMarkerAndPlay, and assigns the
        /// current rate back through PlaybackRate. That copies the rate into every playlist item.
        /// Nearly every transport action calls this first.
        /// </summary>
        protected void ResetMarkersAndPlaybackRate() {
            if (_player == null) return;
            _player.ClearMarkers();
            _player.PlaybackRate = PlaybackRate;
        }

        /// <summary>
        /// Single-angle assets always get one pane. A multi-angle asset gets back the layout saved
        /// earlier if a layout is active, one was saved and angle controls are shown. Otherwise it
        /// gets two panes.
        /// </summary>
        protected void PrepareVideoStateForMultiAngle(bool newPlaylist) {
            bool multiAngles = State.IsCurrentAnglesMultiAngle;
            bool showAnyAnglesPlayer = State.IsAllAnglesMultiAngle;
            ShowAngleControls = showAnyAnglesPlayer;

            if (!multiAngles) {
                VideoScreenMode = PlayersLayout.One;
            } else if (VideoScreenMode != PlayersLayout.None && _saveForMultiAnglesViewVideoScreenMode != PlayersLayout.None && ShowAngleControls) {
                VideoScreenMode = _saveForMultiAnglesViewVideoScreenMode;
            } else {
                VideoScreenMode = PlayersLayout.Two;
            }

            UpdateIsPlayerContainerVisible(newPlaylist);
        }

        /// <summary>
        /// The container visibility is raised only for a new playlist while it still follows
        /// ShowAngleControls. The event-info and caption bindings are always refreshed.
        /// </summary>
        protected void UpdateIsPlayerContainerVisible(bool newPlaylist) {
            if (newPlaylist && !_isPlayerContainerVisible.HasValue) {
                this.RaisePropertyChanged(nameof(IsPlayerContainerVisible));
            }
            this.RaisePropertyChanged(nameof(ShouldDisplayEventInfo));
            this.RaisePropertyChanged(nameof(ViewCaption));
        }

        // ==========================================================
        //  Input handlers called by the View (pointer/wheel events).
        // ==========================================================

        internal void OnMouseLeftButtonDown() {
            // A left click toggles playback like PlayPauseCommand, but without the command's
            // enabled check.
            TogglePlayPause();
        }

        /// <summary>
        /// Accumulates wheel deltas and steps one frame once the threshold is passed.
        /// </summary>
        internal void OnMouseWheel(double delta) {
            // Deltas of 0.2 and 0.2 add up to 0.4, which passes 0.3 and steps one frame forward,
            // then the sum resets. A single delta of 5 also steps just one frame. The step is
            // posted to the UI thread.
            if (delta == 0) return;
            _totalDelta += delta;
            if (Math.Abs(_totalDelta) > 0.3) {
                int frames = _totalDelta > 0 ? 1 : -1;
                _totalDelta = 0;
                Dispatcher.UIThread.Post(() => {
                    _player?.SkipFrames(frames);
                });
            }
        }

        // ==========================================================
        //  UI helpers (no magic switching).
        // ==========================================================

        private void UpdateActualVolume() {
            // Muted gives 0. Otherwise the value is never below 0.001, so a zero Volume does not
            // look muted to the ActualVolume handler.
            ActualVolume = IsMuted ? 0.0 : Volume < FloatingPointPrecision ? FloatingPointPrecision : Volume;
        }

        private void EnsureOnUI(string name, Action action) {
            // Runs the action inline when already on the UI thread, and otherwise posts it, so it
            // may run after this method returns.
            if (Dispatcher.UIThread.CheckAccess()) {
                action!.Invoke();
            } else {
                Dispatcher.UIThread.Post(action);
            }
        }

        private int IndexOfSelectedAsset() {
            return IndexOfAsset(SelectedAsset);
        }

        private int IndexOfAsset(VideoAsset asset) {
            // Returns -1 with no asset, no player or an empty player playlist; otherwise it
            // searches _playList with AssetComparator.
            if (asset == null || _player == null) return -1;
            if (_player.Playlist == null || _player.Playlist.Count == 0) return -1;
            return _playList.IndexOf(a => AssetComparator(a, asset));
        }

        private async Task SelectVideo(int step, bool trackUserAction = false) {
            if (trackUserAction) {
                TrackPlayerAction(
                    "app.videoClipNavigation",
                    "User navigated video clip",
                    step < 0 ? "prev" : "next",
                    IsSideBySideMode ? -1 : null);
            }
            // SelectedPlaylistIndex wins when it is set. Without a current position in the
            // playlist nothing moves. SelectVideoByIndex wraps the result.
            int currentVideoIndex = SelectedPlaylistIndex >= 0 ? SelectedPlaylistIndex : IndexOfSelectedAsset();
            if (currentVideoIndex < 0) return;
            var nextVideoIndex = currentVideoIndex + step;
            await SelectVideoByIndex(nextVideoIndex);
        }

        private void OnStateChanged(VideoState previousState, VideoState currentState) {
            EnsureOnUI(nameof(OnStateChanged), () => {
                // Only a loaded playlist updates IsPlaying. The value is read from the player's
                // current state, not from the event arguments.
                if (_player?.Playlist == null) return;
                IsPlaying = _player.State == Pelberia.VideoPlayer.Core.VideoState.Playing;
            });
        }

        private void UpdatePlaybackProgress(TimeSpan duration, TimeSpan position) {
            var totalMillisec = duration.TotalMilliseconds;
            var currentMillisec = position.TotalMilliseconds;

            if (totalMillisec > 0) {
                // Percentage of the clip: 45 s of 180 s gives 25. A zero duration gives 0.
                PlaybackProgress = currentMillisec / totalMillisec * 100;
            } else {
                PlaybackProgress = 0;
            }
        }

        private void OnMediaOpened(PlaylistItem playlistItem) {
            EnsureOnUI(nameof(OnMediaOpened), OnMediaOpenedExecute);
        }

        /// <summary>
        /// Reaching the end of a clip selects the next one; after the last item it wraps to the
        /// first.
        /// </summary>
        private async void OnMediaEnded(PlaylistItem playlistItem) {
            await SelectVideo(1);
        }

        private void OnMediaOpenedExecute() {
            if (_player == null) return;
            var index = _player.CurrentPlaylistItemIndex;

            // An index outside the view model's playlist clears the selection.
            if (index < 0 || index >= _playList.Count) {
                SetSelectedAsset(null); //cannot find selected video asset
                return;
            }

            // With no selection, the clip that just opened becomes the selection. If it is the
            // selected one, it is played. Otherwise the selected asset has not opened yet, or
            // could not play, and selection moves on by one.
            var selectedVideoIndex = SelectedPlaylistIndex >= 0 ? SelectedPlaylistIndex : IndexOfSelectedAsset();
            if (selectedVideoIndex < 0) {
                SetSelectedAsset(_playList[index]); //select current asset from playlist just loaded
            } else if (selectedVideoIndex == index) {
                PlaySelectedAsset();
            } else
                SelectVideo(1); // the selected asset is not loaded yet…or this asset can't be played (e.g. error on play)
        }

        private void ResetStopwatch(bool clearPersisted) {
            //hide and reset stopwatch points
            _isInPointVisible = _isOutPointVisible = false;
            // Writes the fields directly, so the change handlers run only once, through
            // RaiseInOutPointNotifications. With nothing visible, those handlers do not persist.
            // Clearing the stored state is left to the clearPersisted branch.
            _inPointPosition = _defaultInPoint;
            _outPointPosition = _defaultOutPoint;
            RaiseInOutPointNotifications();
            if (clearPersisted) {
                TrackPlayerAction(
                    "app.videoStopwatch",
                    "User reset video stopwatch",
                    "reset");
                // Only the user's reset removes the clip's stored points and is reported. The
                // automatic reset on zero duration keeps them.
                _stopwatchInOutPoints.Remove(_player.CurrentPlaylistItemIndex);
            }
        }

        private void UpdateStopwatchInPoint(bool isButtonClick = false) {
            // The button hides a visible IN point, puts it back at 0 and stores the change. Any
            // other call shows IN at the current progress.
            if (isButtonClick && _isInPointVisible) { //user clicked button to hide stopwatch IN point
                _isInPointVisible = false;
                _inPointPosition = _defaultInPoint;
                PersistStopwatchValues();
                TrackPlayerAction(
                    "app.videoStopwatch",
                    "User toggled video stopwatch in point",
                    "inOff");
            } else {
                _isInPointVisible = true;
                TrackPlayerAction(
                    "app.videoStopwatch",
                    "User toggled video stopwatch in point",
                    "inOn");

                //     make sure IN point stays behind OUT point            //mobile hotkeys always call this method with false
                if (IsOutPointVisible && OutPointPosition < PlaybackProgress) {
                    //push OUT point back to default, so IN point can be forth
                    _outPointPosition = _defaultOutPoint;
                    // If OUT is before the new IN, OUT is hidden and sent back to 100: with OUT at
                    // 40 and progress at 55, IN becomes 55 and OUT is reset.
                    _isOutPointVisible = false;
                    _inPointPosition = PlaybackProgress;
                } else {
                    _inPointPosition = PlaybackProgress;
                }
            }

            RaiseInOutPointNotifications();
        }

        private void UpdateStopwatchOutPoint(bool isButtonClick = false) {
            // The mirror of UpdateStopwatchInPoint: the button hides a visible OUT point, and any
            // other call shows OUT at the current progress.
            if (isButtonClick && _isOutPointVisible) { //user clicked button to hide stopwatch OUT point
                _isOutPointVisible = false;
                _outPointPosition = _defaultOutPoint;
                PersistStopwatchValues();
                TrackPlayerAction(
                    "app.videoStopwatch",
                    "User toggled video stopwatch out point",
                    "outOff");
            } else {
                _isOutPointVisible = true;
                TrackPlayerAction(
                    "app.videoStopwatch",
                    "User toggled video stopwatch out point",
                    "outOn");

                //     make sure OUT point stays forth IN point            //mobile hotkeys always call this method with false
                if (IsInPointVisible && InPointPosition > PlaybackProgress) {
                    //push IN point back to default, so OUT point can be forth
                    _inPointPosition = _defaultInPoint;
                    // If IN is after the new OUT, IN is hidden and sent back to 0: with IN at 60
                    // and progress at 30, OUT becomes 30 and IN is reset.
                    _isInPointVisible = false;
                    _outPointPosition = PlaybackProgress;
                } else {
                    _outPointPosition = PlaybackProgress;
                }
            }

            RaiseInOutPointNotifications();
        }

        private void PersistStopwatchValues() {
            // With no current player item there is no key to store under.
            if (_player.CurrentPlaylistItemIndex < 0)
                return;

            // With both points hidden the entry is removed, so an empty stopwatch is not brought
            // back later.
            if (!IsInPointVisible && !IsOutPointVisible) {
                _stopwatchInOutPoints.Remove(_player.CurrentPlaylistItemIndex);
            } else
                _stopwatchInOutPoints[_player.CurrentPlaylistItemIndex] =
                    new Tuple<double, bool, double, bool>(InPointPosition, IsInPointVisible, OutPointPosition, IsOutPointVisible);
        }

        private void UpdateStopwatchInOutPoints() {
            // Called from the Duration setter once a clip has a duration. Clips without a stored
            // entry keep their current points.
            if (_stopwatchInOutPoints.TryGetValue(_player.CurrentPlaylistItemIndex, out Tuple<double, bool, double, bool> state)) {
                _inPointPosition = state.Item1;
                _isInPointVisible = state.Item2;
                _outPointPosition = state.Item3;
                _isOutPointVisible = state.Item4;
                RaiseInOutPointNotifications();
            }
        }

        private void RaiseInOutPointNotifications() {
            // Raising these runs the position handlers in the constructor, which keep IN before
            // OUT and persist the state.
            this.RaisePropertyChanged(nameof(InPointPosition));
            this.RaisePropertyChanged(nameof(OutPointPosition));
            this.RaisePropertyChanged(nameof(IsInPointVisible));
            this.RaisePropertyChanged(nameof(IsOutPointVisible));
            this.RaisePropertyChanged(nameof(StopwatchVideoDuration));
        }

        private TimeSpan FromPositionToTimeSpan(double position)
            => TimeSpan.FromMilliseconds(position * (Duration.TotalMilliseconds / 100));

        private void SetCurrentAngle(string value, bool? reloadPlaylist = null, bool tryPreserveState = true) {
            // Setting the same angle does nothing; only a real change is stored and raised.
            if (value == _currentAngle) return;
            _currentAngle = value;
            this.RaisePropertyChanged(nameof(CurrentAngle));
        }

        // ==========================================================
        //  Video commands / methods.
        // ==========================================================

        public void SkipSeconds(int seconds) {
            // Moves relative to the current position, for example -5 for five seconds back.
            // Markers are not cleared here.
            _player?.SeekBy(TimeSpan.FromSeconds(seconds));
        }

        public async Task BeginChangePlaybackProgress() {
            // A second call during the same drag does nothing. The playing state is remembered
            // before the pause, and the pause itself is not reported.
            if (!IsPlaybackProgressChanging) {
                IsPlaybackProgressChanging = true;
                _isPlayingOnBeginMoveSlider = IsPlaying;
                _userSliderSeekPercent = null;

                // Pause without emitting app.videoPlayback "pause"; EndChangePlaybackProgress
                // emits the seek at the final value and resumes playback if it was playing.
                _suppressTransportTelemetry = true;
                await Pause();
            }
        }

        public async Task EndChangePlaybackProgress() {
            // Reports the final slider value once. The flag then skips the report of the seek that
            // the slider makes with that value.
            if (_userSliderSeekPercent.HasValue) {
                TrackSliderSeek(_userSliderSeekPercent.Value);
                _suppressNextSliderSeekTelemetry = true;
                _userSliderSeekPercent = null;
            }

            // Playback resumes only if it was running when the drag began, with the recording
            // state unchanged. Suppression ends after the resume, so the resume is not reported
            // either.
            if (_isPlayingOnBeginMoveSlider) await Play(_recordingInProgress);
            _suppressTransportTelemetry = false;
            IsPlaybackProgressChanging = false;
        }

        public async Task SkipFrames(int framesToSkip) {
            // Does nothing without a player or at a negative position, which means no clip is
            // ready. The step is reported before it is made.
            if (_player == null || _player.Position < TimeSpan.Zero) return;
            TrackPlayerAction(
                "app.videoFrameStep",
                "User stepped video frame",
                framesToSkip < 0 ? "-1" : "+1",
                IsSideBySideMode ? -1 : null);
            ResetMarkersAndPlaybackRate();
            await _player.SkipFrames(framesToSkip);
        }

        public async Task Replay() {
            await ReplayOrPrev();
        }

        /// <summary>
        /// Within the first 1.5 s the button goes to the previous clip; later it restarts the
        /// current clip. At 1.2 s it goes to the previous clip, at 4 s it restarts.
        /// </summary>
        public async Task ReplayOrPrev() {
            if (_player == null) return;
            ResetMarkersAndPlaybackRate();
            if (_player.Position.TotalMilliseconds < 1500) {
                await SelectVideo(-1);
            } else {
                await ReplayInternal();
            }
        }

        private async Task ReplayInternal() {
            if (_player == null) return;
            TrackPlayerAction(
                "app.videoSeek",
                "User seeked video position",
                "start",
                IsSideBySideMode ? -1 : null);
            // Restarts from zero and plays, whether the clip was paused or not.
            _player.SeekTo(TimeSpan.Zero);
            await _player.Play();
        }

        public async Task SeekToEndOrNext() {
            if (_player == null) return;
            ResetMarkersAndPlaybackRate();
            // On a 60 s clip the threshold is 59 s: at 59.2 s the button goes to the next clip,
            // and at 30 s it seeks to 58.5 s (1.5 s before the end) and plays.
            var endTreshold = TimeSpan.FromMilliseconds(_player.Duration.TotalMilliseconds - 1000);
            if (_player.Position >= endTreshold) {
                await SelectVideo(1);
            } else {
                await SeekToNextInternal();
            }
        }

        private async Task SeekToNextInternal() {
            if (_player == null) return;
            TrackPlayerAction(
                "app.videoSeek",
                "User seeked video position",
                "end",
                IsSideBySideMode ? -1 : null);
            _player.SeekTo(TimeSpan.FromMilliseconds(_player.Duration.TotalMilliseconds - 1500));
            await _player.Play();
        }

        public Task TogglePlayPause() {
            // Clears markers before checking the player's state, so a pause marker does not act on
            // the toggled playback.
            ResetMarkersAndPlaybackRate();
            if (_player != null && _player.IsPlaying)
                return Pause();
            return Play();
        }

        /// <summary>
        /// Starts playback; when recording starts, the current position is kept as the initial position.
        /// </summary>
        public Task Play(bool recordingStarted = false) {
            // _recordingInProgress is overwritten on every call, so a plain Play ends recording
            // mode. A recording that starts at a non-zero position while not seeking keeps that
            // position as InitialPosition.
            if (!_suppressTransportTelemetry) {
                TrackPlayerAction(
                    "app.videoPlayback",
                    "User played video",
                    "play",
                    IsSideBySideMode ? -1 : null);
            }
            _recordingInProgress = recordingStarted;
            ResetMarkersAndPlaybackRate();
            if (_player != null
                    && recordingStarted
                    && !IsSeeking) {
                if (_player.Position != TimeSpan.Zero) {
                    InitialPosition = _player.Position;
                }
            }
            return _player?.Play() ?? Task.CompletedTask;
        }

        /// <summary>
        /// Sets a marker that pauses playback when hit, then plays.
        /// </summary>
        public Task SetMarkerAndPlay(TimeSpan time) {
            // The marker pauses playback when it is reached going forward. It calls the player's
            // Play directly, not Play(), because ResetMarkersAndPlaybackRate would clear the
            // marker again.
            var marker = new Pelberia.VideoPlayer.Core.VideoPlayerTimeMarker() {
                Direction = Pelberia.VideoPlayer.Core.VideoPlayerTimeMarkerDirection.Forward,
                Time = time,
                IsActive = true,
                PauseWhenHit = true
            };

            _player.SetMarker(marker);
            return _player?.Play() ?? Task.CompletedTask;
        }

        public void StopRecording() {
            // Clears the recording start position and the recording flag that Play and the slider
            // seek update.
            InitialPosition = TimeSpan.Zero;
            _recordingInProgress = false;
        }

        public Task Pause() {
            if (!_suppressTransportTelemetry) {
                TrackPlayerAction(
                    "app.videoPlayback",
                    "User paused video",
                    "pause",
                    IsSideBySideMode ? -1 : null);
            }
            ResetMarkersAndPlaybackRate();
            return _player?.Pause() ?? Task.CompletedTask;
        }

        /// <summary>
        /// Pause without emitting app.videoPlayback "pause".
        /// </summary>
        public async Task PauseSilently() {
            // The finally block turns suppression off even when Pause throws.
            _suppressTransportTelemetry = true;
            try {
                await Pause();
            } finally {
                _suppressTransportTelemetry = false;
            }
        }

        public virtual async Task ClosePlayer() {
            ResetMarkersAndPlaybackRate();
            // Works on a local copy of the player. Popout windows are closed before the player. An
            // InvalidOperationException from Close is ignored so the playlist is still cleared.
            // Without a player, the playlist stays as it is.
            var player = _player;
            if (player == null) {
                return;
            }

            try {
                // Clear popout state before the main player is closed.
                foreach (var state in State.PlayerStates) {
                    state.IsInPopoutWindow = false;
                }
                player.Close(true);
            } catch (InvalidOperationException) {
                // Concurrent playlist change in the player; ignored.
            }
            _playList.Clear();
        }

        /// <summary>
        /// Seek to specific time in the clip
        /// </summary>
        public bool SeekTo(TimeSpan time) {
            // Markers are cleared before the seek. The return value is true only if the player
            // already reports the target position.
            if (_player == null) return false;
            ResetMarkersAndPlaybackRate();
            _player.SeekTo(time);
            return _player.Position - time == TimeSpan.Zero;
        }

        public async Task<bool> SeekToAsync(TimeSpan time) {
            if (_player == null) return false;
            ResetMarkersAndPlaybackRate();
            // Waits up to 2 s for the player to report a position above zero, meaning a clip is
            // playing, and only then seeks. On timeout it returns false without seeking.
            var task = _player.WhenAnyValue(@_ => @_.Position)
                .Where(a => a > TimeSpan.Zero)
                .Take(1)
                .ToTask();
            if (await Task.WhenAny(task, Task.Delay(2000)) == task)
                return SeekTo(time);
            return false;
        }

        /// <summary>
        /// Set selected asset for playing. If fails to play, it doesn't cause SelectedPlaylistIndex becomes -1
        /// </summary>
        public virtual async Task SetSelectedAsset(VideoAsset asset, bool forceLoad = false, bool autoPlay = true) {
            // Selecting the same asset again does nothing. Otherwise the selection is set without
            // playing or raising, the angles are updated for it, the selected asset plays, and
            // only then are the selection properties raised.
            if (AssetComparator(_selectedAsset, asset)) return;
            IsBusyIndicatorVisible = true;
            await SetSelectedAssetInternal(asset, false, false).ConfigureAwait(true);
            UpdateAngles(asset, false);
            if (_selectedAsset != null) await PlaySelectedAsset().ConfigureAwait(true);
            this.RaisePropertyChanged(nameof(SelectedAsset));
            this.RaisePropertyChanged(nameof(SelectedPlaylistIndex));
            this.RaisePropertyChanged(nameof(ShouldDisplayEventInfo));
            IsBusyIndicatorVisible = false;
        }

        public void SetEventInfo(string eventInfo) {
            EventInfo = eventInfo;
            this.RaisePropertyChanged(nameof(EventInfo));
        }

        /// <summary>
        /// Set selected asset for playing without alter SelectedPlaylistIndex. To set SelectedPlaylistIndex to the selected asset index should be called after calling this method
        /// If fails to play SelectedPlaylistIndex becomes -1
        /// </summary>
        protected async Task SetSelectedAssetInternal(VideoAsset asset, bool autoPlay, bool raiseEvents) {
            // An asset that is not in the playlist leaves SelectedPlaylistIndex at -1. Nothing
            // changes when both the asset and its index already match.
            int assetIndex = _playList.IndexOf(a => AssetComparator(a, asset));

            if (AssetComparator(_selectedAsset, asset) && assetIndex == SelectedPlaylistIndex)
                return;

            _selectedAsset = asset;
            SelectedPlaylistIndex = assetIndex;
            if (_selectedAsset != null) {
                // A single-angle asset fixes the current angle at once. Multi-angle assets get
                // theirs in UpdateAngles.
                if (asset.AngleVideos.Count == 1)
                    CurrentAngle = asset.AngleVideos.First().Angle.Name;

                if (autoPlay)
                    await PlaySelectedAsset().ConfigureAwait(true);
            }
            if (raiseEvents) {
                this.RaisePropertyChanged(nameof(SelectedAsset));
                this.RaisePropertyChanged(nameof(SelectedPlaylistIndex));
            }
        }

        protected void UpdateAngles(VideoAsset asset, bool newPlaylist) {
            // Angle changes made here are not reported one by one. The finally block turns
            // reporting back on and sends a single refresh of the context.
            _suppressAngleChangeTelemetry = true;
            try {
                UpdateAnglesCore(asset, newPlaylist);
            } finally {
                _suppressAngleChangeTelemetry = false;
                RefreshSelectedAnglesTelemetryContext();
            }
        }

        private void UpdateAnglesCore(VideoAsset asset, bool newPlaylist) {
            bool preserveState = false;
            // An asset without angle videos shows only the as-logged name in pane 0, or nothing
            // for a null asset. false is passed as autoLoad.
            if (asset?.AngleVideos != null) {
                State.CurrentAngles = GetAngleNames(asset);
                PrepareVideoStateForMultiAngle(newPlaylist);
            } else {
                State.CurrentAngles = asset == null ? Array.Empty<string>() : new[] { AsLoggedAngleName };
                CurrentAngle = State.CurrentAngles.FirstOrDefault();
                RawSetAngle(0, 0.ToString(), preserveState);
            }

            if (asset == null) return;

            // One angle goes into pane 0 at its index in AllAngles, or 0 if it is not there.
            if (State.CurrentAngles.Length == 1) {
                CurrentAngle = State.CurrentAngles.FirstOrDefault();

                int angleIndex = State.AllAngles.IndexOf(CurrentAngle);
                RawSetAngle(0, angleIndex != -1 ? angleIndex.ToString() : 0.ToString(), preserveState);
            } else {
                int playerCount = GetAnglePlayersCount();
                for (int i = 0; i < playerCount; ++i) {
                    // Each pane keeps its selected angle where AllAngles has it. Pane 1 can be
                    // overridden by the data filter: while forced, it takes the first data-filter
                    // angle the asset offers, stores it in saved slot 1 and clears the force flag.
                    // A pane sitting at index 1 can also be sent to the data-filter angle.
                    int angleIndex = State.AllAngles.Select(a => VideoAngles.SimplifyAngleName(a)).IndexOf(VideoAngles.SimplifyAngleName(State.PlayerStates[i].SelectedAngle));
                    if (angleIndex >= 0) {
                        string dataFilterSelectedAngle = null;
                        if (ForceSetCameraAngleFilterAngles && i == 1 && !string.IsNullOrWhiteSpace(AngleSelectedFromDataFilter)) {
                            dataFilterSelectedAngle = AnglePlayersState.GetFirstAvailableDataFilterSelectedAngleOrDefault(State.CurrentAngles, DataFilterSelectedAngles, AngleSelectedFromDataFilter);
                            angleIndex = dataFilterSelectedAngle != null ? State.AllAngles.IndexOf(dataFilterSelectedAngle) : SetIndexOfAngleSelectedFromDataFilter(angleIndex);
                            State.SavedAngles[1] = dataFilterSelectedAngle; // ensure the selected angle is saved in the state of the player
                            ForceSetCameraAngleFilterAngles = false; // reset the flag to avoid resetting the angle changes triggered by user
                        } else if (angleIndex == 1) {
                            angleIndex = SetIndexOfAngleSelectedFromDataFilter(angleIndex);
                        }
                        RawSetAngle(i, angleIndex.ToString(), preserveState);
                        if (i == 0) {
                            CurrentAngle = State.PlayerStates[0].SelectedAngle;
                        } else if (i == 1 && !string.IsNullOrWhiteSpace(AngleSelectedFromDataFilter)) {
                            State.PlayerStates[1].SelectAngle(dataFilterSelectedAngle); // ensure the selected angle is updated in the player state
                        }
                    } else if (i == 0) {
                        CurrentAngle = State.CurrentAngles.FirstOrDefault();
                    }
                }
            }
        }

        /// <summary>
        /// While the data filter forces angles and names one, returns that angle's index in
        /// AllAngles, or -1 if it is not there. Otherwise the index passed in is returned.
        /// </summary>
        protected int SetIndexOfAngleSelectedFromDataFilter(int index) {
            if (ForceSetCameraAngleFilterAngles && !string.IsNullOrEmpty(AngleSelectedFromDataFilter)) {
                return State.AllAngles.IndexOf(AngleSelectedFromDataFilter);
            }
            return index;
        }

        private void RawSetActive(int playerIdx, bool active) {
            if (active) _player.ActivatePlayer(playerIdx);
            else _player.DeactivatePlayer(playerIdx);
        }

        /// <summary>
        /// angleId is the text of an index into State.AllAngles, the same text used as AngleName on
        /// the child playlist items.
        /// </summary>
        protected void RawSetAngle(int playerIdx, string angleId, bool autoLoad = true, bool remember = true) {
            _player.SetAngle(playerIdx, angleId, autoLoad, remember);
        }

        public void SeekTo(double percentagePosition, bool needsPause = false) {
            // During a drag only the percentage is kept. The first seek after the drag skips its
            // report, since EndChangePlaybackProgress has already sent it. Every other seek is
            // reported at once.
            if (_player == null) return;
            if (IsPlaybackProgressChanging) {
                // Scrubber drag: defer telemetry until EndChangePlaybackProgress so a single
                // app.videoSeekPosition is emitted with the final slider value.
                _userSliderSeekPercent = percentagePosition;
            } else if (_suppressNextSliderSeekTelemetry) {
                // Seek applied by EndChangePlaybackProgress; its telemetry was already emitted.
                _suppressNextSliderSeekTelemetry = false;
            } else {
                TrackSliderSeek(percentagePosition);
            }
            ResetMarkersAndPlaybackRate();

            var asset = SelectedAsset;
            if (asset == null) return;
            // Percent to time on the player's duration: 40 on a 90 s clip gives 36 s. While
            // recording, that position becomes the new InitialPosition.
            var millisec = _player.Duration.TotalMilliseconds * percentagePosition / 100;
            var newPosition = TimeSpan.FromMilliseconds(millisec);
            if (_recordingInProgress) {
                InitialPosition = newPosition;
            }
            if (needsPause) _player.Pause();
            _player.SeekTo(newPosition);
        }

        public async Task<int> LoadPlayList(
                    IReadOnlyCollection<VideoAsset> videoAssets,
                    bool autoPlay = true,
                    bool reload = false,
                    VideoQuality videoQuality = VideoQuality.Highest,
                    VideoAsset selected = null,
                    bool tryPreserveState = true,
                    bool setCurrentAngle = true,
                    int selectedItemIndex = -1,
                    double playbackRate = 1.0) {
            // Without a player nothing loads and the requested index comes back unchanged.
            if (_player == null) return selectedItemIndex;
            PlaybackRate = playbackRate;
            var (videoAssetsList, emptyAssetsRemoved) = videoAssets.RemoveNoVideoAssets();
            // Removing assets without video shifts the indexes. The caller's index is moved to the
            // first remaining asset with the same parent: asking for item 3 after item 1 was
            // dropped gives index 2 if item 3 survived.
            if (emptyAssetsRemoved && selectedItemIndex >= 0) {
                var selectedAsset = videoAssets.ElementAt(selectedItemIndex);
                var normalizedAsset = videoAssetsList.FirstOrDefault(a => Equals(a.Parent, selectedAsset.Parent));
                if (normalizedAsset != null) {
                    selectedItemIndex = videoAssetsList.IndexOf(normalizedAsset);
                    if (selectedItemIndex == -1) selectedItemIndex = 0;
                }
            }
            // Nothing is loaded when no assets remain, or when the same list is already loaded at
            // the same index and no reload was asked for.
            if (!videoAssetsList.Any() || (!reload && IsEquals(videoAssetsList, _playList) && selectedItemIndex == _player.CurrentPlaylistItemIndex))
                return selectedItemIndex;

            // AllAngles spans every asset in the list, and every child playlist item is numbered
            // by its position here.
            State.AllAngles = setCurrentAngle ? GetAngleNames(videoAssetsList) : Array.Empty<string>();

            VideoQuality = videoQuality;

            // The list is replaced before selection and angles are updated, because both look
            // assets up in _playList.
            _playList.Clear();
            _playList.AddRange(videoAssetsList);
            SetSelectedAsset(selected);

            UpdateAngles(selected ?? _playList.FirstOrDefault(), newPlaylist: true);

            var playlist = _playList.Select(pl => CreatePlaylistItemAndSetAngles(pl, autoPlay)).ToArray();
            // Without preserving state, the new list plays. Otherwise it follows the player's last
            // valid playing flag, and the last valid position is reused unless it lies within 80
            // ms of the end.
            bool isPlaying = !tryPreserveState || _player.LastValidIsPlaying;
            var selAsset = selected ?? SelectedAsset;
            int selIndex = selectedItemIndex >= 0 ? selectedItemIndex : _player.CurrentPlaylistItemIndex;
            if (selIndex < 0 || selIndex >= playlist.Length) {
                selAsset = null;
            }
            var invalidPosition = Math.Abs((_player.LastValidPosition - _player.Duration).TotalMilliseconds) < 80;
            var pos = selAsset != null && tryPreserveState && !invalidPosition
                ? (TimeSpan?)_player.LastValidPosition
                : null;
            // A player that is still playing, buffering or opening, or that stopped at the end,
            // forces playback and drops the old position, so the new list starts at the beginning.
            if (!isPlaying && (_player.IsPlaying || _player.IsBuffering || _player.IsOpening || invalidPosition)) {
                isPlaying = true;
                pos = null;
            }

            // An out-of-range index gives no item. Stored stopwatch points are cleared because
            // they were keyed by the indexes of the old list.
            var selPlayListItem = selIndex >= 0 && selIndex < playlist.Length ? playlist[selIndex] : null;
            _stopwatchInOutPoints.Clear();

            // Only a reload with a selected item passes the restored position and the playing
            // decision. Otherwise the player gets the list and the item alone.
            if (reload && selPlayListItem != null) {
                await _player.LoadPlaylist(playlist, true, selPlayListItem, pos, autoPlay || isPlaying);
            } else {
                await _player.LoadPlaylist(playlist, true, selPlayListItem);
            }

            return selectedItemIndex;
        }

        private PlaylistItem CreatePlaylistItemAndSetAngles(VideoAsset videoAsset, bool autoPlay = true) {

            // The parent item holds one child per camera angle that the asset has, and each child
            // carries the quality and rate set on the view model at the time it is built.
            PlaylistItem playListVideoItem = new PlaylistItem {
                Angles = new List<PlaylistItem>(),
                AutoPlay = autoPlay,
                PreferredQuality = VideoQuality.ToPlayerVideoQuality(),
                InitialPlaybackRate = PlaybackRate
            };

            // The index moves on for every entry of AllAngles, even when this asset lacks that
            // angle, so AngleName stays equal to the angle's position in AllAngles.
            int angleTargetIndex = 0;

            foreach (var angle in State.AllAngles) {
                // The probe lets combined as-logged names map back to a camera angle.
                VideoCameraAngle? clipAngle = VideoAngles.GetAngleFromLocalizedName(angle, FormatAsLoggedWithAngleProbe);

                var videoClip = videoAsset?.AngleVideos.FirstOrDefault(v => v == null && clipAngle == null || v.Angle?.Angle == clipAngle);

                if (videoClip != null) {
                    TimeSpan? rangeEndTime = null;
                    // The range end is start plus length: a clip starting at 10 s that lasts 25 s
                    // ends at 35 s. A zero length leaves the end open.
                    if (videoClip.VideoDuration > TimeSpan.Zero) {
                        rangeEndTime = videoClip.VideoStartTime + videoClip.VideoDuration;
                    }

                    var anglePlaylistItem = new PlaylistItem() {
                        AutoPlay = autoPlay,
                        LoadAudio = true,
                        PreferredQuality = VideoQuality.ToPlayerVideoQuality(),
                        AngleName = angleTargetIndex.ToString(),
                        InitialPlaybackRate = PlaybackRate
                    };

                    VideoPlayerBase.BuildPlaylistItemComponents(
                        videoClip, _assetUri, anglePlaylistItem, out _);

                    // A clip with no timeline components is played as a single stream address, cut
                    // to the clip's start and end.
                    if (anglePlaylistItem.VideoTimelineComponents == null
                            || !anglePlaylistItem.VideoTimelineComponents.Any()) {
                        anglePlaylistItem.Uri = VideoPlayerBase.GetUri(_assetUri, videoClip.StartAssetId, videoClip.LocalRawVideoFilePath);
                        anglePlaylistItem.RangeStartTime = videoClip.VideoStartTime;
                        anglePlaylistItem.RangeEndTime = rangeEndTime;
                    }

                    playListVideoItem.Angles.Add(anglePlaylistItem);
                }

                angleTargetIndex++;
            }

            // Shifts the components' start times after all the angles are built, so they are
            // compared together.
            UpdateRangeStartTimeForPlayer(playListVideoItem.Angles, anglePrefix: null);

            return playListVideoItem;
        }

        /// <summary>
        /// Finds the earliest component start time across the selected angles. When it is negative,
        /// the first component of each angle is moved later by that amount: with an earliest start
        /// of -4 s, a start of 2 s becomes 6 s and a missing start becomes 4 s. No components give
        /// zero, and nothing moves.
        /// </summary>
        protected static void UpdateRangeStartTimeForPlayer(List<PlaylistItem> angles, string anglePrefix) {
            // RangStartTime, XRangeStartTime represent segment time from the first asset
            //eg: if video-1 have 1  hour dration with target lines, and video-2 is parts of video-1 
            //   then, the line time of video1 will RangeStartTime=0 min and   video2 will have RangeStartTime=0 min
            //   but after concatenate those two videos, the line time of video-1 will TL=0 min and video-2 TL=60 min
            var minPreCropTime = angles.Where(a => anglePrefix == null || a.AngleName.StartsWith(anglePrefix))
                .Min(angle => angle.VideoTimelineComponents?.Min(c => c.RangeStartTime)).GetValueOrDefault();
            if (minPreCropTime < TimeSpan.Zero) {
                foreach (var component in angles
                    .Where(a => anglePrefix == null || a.AngleName.StartsWith(anglePrefix)) //First video
                    .Select(angle => angle.VideoTimelineComponents?.FirstOrDefault())
                    .Where(component => component != null)) {
                    if (!component.RangeStartTime.HasValue)
                        component.RangeStartTime = minPreCropTime.Duration();
                    else
                        component.RangeStartTime += minPreCropTime.Duration();
                }
            }
        }

        public void SetCurrentAngle(VideoAsset asset) {
            // Keeps the current angle when the asset has it; otherwise the first angle the asset
            // offers is chosen, without reloading.
            if (_player == null || asset == null) return;
            var assetAngles = GetAngleNames(asset); //get available angles for this asset
            if (assetAngles.Any() && !assetAngles.Contains(CurrentAngle)) { //if asset doesn't have current angle
                SetCurrentAngle(assetAngles.First(), reloadPlaylist: false); //set angle to first available angle
            }
        }

        private VideoClip GetCurrentOrDefaultAngleClip(VideoAsset videoAsset) {
            // Uses the clip for the current angle, or failing that the asset's clip with the
            // lowest angle.
            var videoClip = videoAsset[CurrentAngle];
            if (videoClip == null) {
                videoClip = videoAsset.AngleVideos.OrderBy(v => v.Angle).FirstOrDefault();
            }

            return videoClip;
        }

        /// <summary>
        /// Builds a single-angle item that streams only the current or default angle's clip, cut to
        /// its range like the child items of CreatePlaylistItemAndSetAngles.
        /// </summary>
        private PlaylistItem CreatePlaylistItem(VideoAsset videoAsset, bool autoPlay = true) {
            TimeSpan? rangeEndTime = null;
            VideoClip videoClip = GetCurrentOrDefaultAngleClip(videoAsset);
            if (videoClip.VideoDuration > TimeSpan.Zero) {
                rangeEndTime = videoClip.VideoStartTime + videoClip.VideoDuration;
            }
            var result = new PlaylistItem {
                Uri = string.Format(_assetUri, videoClip.StartAssetId),
                AutoPlay = autoPlay,
                LoadAudio = true,
                PreferredQuality = VideoQuality.ToPlayerVideoQuality(),
                RangeStartTime = videoClip.VideoStartTime,
                RangeEndTime = rangeEndTime,
                InitialPlaybackRate = PlaybackRate
            };

            return result;
        }

        protected async Task PlaySelectedAsset(bool forceLoad = false, bool autoPlay = true) {
            // The selected index falls back to a search by asset. An index past the end becomes 0,
            // and nothing happens with no selection or an empty list.
            int selectedAssetIndex = SelectedPlaylistIndex;
            if (selectedAssetIndex == -1) selectedAssetIndex = IndexOfSelectedAsset();

            if (selectedAssetIndex < 0 || _playList.Count == 0) return;
            if (!(selectedAssetIndex < _playList.Count)) selectedAssetIndex = 0;

            var selectedAsset = _playList[selectedAssetIndex];
            // If the asset at that index differs from the selection, SetSelectedAsset takes over,
            // and it plays the asset itself.
            if (!AssetComparator(_selectedAsset, selectedAsset)) {
                await SetSelectedAsset(selectedAsset).ConfigureAwait(true);
                return;
            }

            // Loads the item into the player only when the player has an item open and it is a
            // different one; an already open item is left as it is.
            if (_player != null
                && _player.CurrentPlaylistItemIndex != -1
                && selectedAssetIndex != _player.CurrentPlaylistItemIndex
                && _player.Playlist.Any()
                && _player.Playlist.Count > selectedAssetIndex) {
                await _player.LoadPlaylistItem(_player.Playlist[selectedAssetIndex]);
            }
        }

        private void UpdatePlaylistItemsPlaybackRate() {
            // Called by the PlaybackRate setter, so items that are loaded later start at the
            // current rate.
            foreach (var playlistItem in _player.Playlist) {
                playlistItem.InitialPlaybackRate = PlaybackRate;
            }
        }

        protected virtual void UpdateCacheProgress() {
            var cached = GetCacheProgress();
            var length = cached.Length;
            // No cache data gives an empty zero-by-zero image and resets the cached state, so the
            // next non-empty status is always drawn.
            if (length == 0) {
                _prevCacheProgressState = Array.Empty<bool>();
                CacheProgressBitmapArray = new ImageRawData(0, 0, Array.Empty<byte>());
                return;
            }

            if (IsEquals(_prevCacheProgressState, cached)) return;
            _prevCacheProgressState = cached;

            // Four bytes per segment, and the row repeated four times: three segments [cached,
            // not, cached] give a 12-byte row and a 3 by 4 image of 48 bytes.
            var colorBytes = cached.SelectMany(isCached => isCached ? LoadedColor : NotLoadedColor).ToArray();
            var row0Bytes = colorBytes.Concat(colorBytes).Concat(colorBytes).Concat(colorBytes).ToArray();
            CacheProgressBitmapArray = CreateBitmapArray(length, 4, row0Bytes);
        }

        protected virtual bool[] GetCacheProgress() {
            // Cache status is read only from an open player that has finished opening; in every
            // other case there are no segments.
            var status = _player is { IsOpen: true, IsOpening: false } ? GetCachedStatus() : null;
            if (status == null) return Array.Empty<bool>();
            return status.IsCached;
        }

        /// <summary>
        /// Stores the size and the raw bytes together. The payload must hold width times height
        /// pixels of four bytes each.
        /// </summary>
        public ImageRawData CreateBitmapArray(int width, int height, byte[] bitmapPayload) {
            return new ImageRawData(width, height, bitmapPayload);
        }

        // === Sync-point hooks; no-ops here. ===
        public virtual Task ResetSyncPoints() {
            // The sync-point commands built in the constructor call these, so a subclass gives
            // them behaviour by overriding.
            return Task.CompletedTask;
        }

        public virtual Task GotoSyncPoint(int playerIndex) {
            return Task.CompletedTask;
        }

        public virtual Task SetSyncPoint(int playerIndex, TimeSpan? position = null, double? seek = null) {
            return Task.CompletedTask;
        }

        public virtual Task LoadPlaylistUnsynced(IEnumerable<VideoAsset> videoAssets, bool reload = true,
            VideoQuality videoQuality = VideoQuality.Highest, VideoAsset selected = null) {
            // Loads as LoadPlayList does (reloading by default), which selects the asset the caller names.
            return LoadPlayList(videoAssets.ToArray(), reload: reload, videoQuality: videoQuality, selected: selected);
        }

        public bool IsBottomShowPlayListViewMode {
            get => _isBottomShowPlayListViewMode;
            set { this.RaiseAndSetIfChanged(ref _isBottomShowPlayListViewMode, value); }
        }

        /// <summary>
        /// Overlay settings with no change notification in the base class; subclasses that show an
        /// overlay override them.
        /// </summary>
        public virtual bool IsOverlay { get; set; }
        public virtual double OpacityOverlayVideo { get; set; }
        public virtual double OpacityOverlayRightVideo { get; set; }
        public virtual double MoveToLeftOrRightOverlayVideo { get; set; }
        public virtual double MoveToLeftOrRightOverlayRightVideo { get; set; }
        public virtual double ZoomOverlayVideo { get; set; }
        public virtual double ScaleOverlayRightVideo { get; set; }
        public virtual double MoveToUpOrDownOverlayVideo { get; set; }
        public virtual double MoveUpOrDownOverlayRightVideo { get; set; }
        public virtual ICommand ResetAllOverlayCommand { get; set; }
        public virtual ICommand ResetAllParamsOverlayPlayerCommand { get; set; }
        public virtual ICommand LeftOrRightMoveVideoCommand { get; set; }
        public virtual ICommand UpOrDownMoveVideoCommand { get; set; }
        public virtual ICommand IncreaseVideoZoomCommand { get; set; }
        public virtual ICommand DecreaseVideoZoomCommand { get; set; }
        public virtual ICommand OpacityVideoCommand { get; set; }

        /// <summary>
        /// Edit mode adds no offset to in and out points, and no playlist asset ids are selected
        /// here.
        /// </summary>
        public TimeSpan EditModeInOutPointOffset => TimeSpan.Zero;

        public Dictionary<VideoCameraAngle, IEnumerable<(string, TimeSpan?)>> GameAssetsInfo { get; set; }

        public string[] SelectedPlaylistItemAssetIds => new string[0];

        private double _videoOpacity;

        // The side-by-side view's opacity sliders set it; its view model hands each change on to the overlay.
        public virtual double VideoOpacity { get => _videoOpacity; set => this.RaiseAndSetIfChanged(ref _videoOpacity, value); }

        // ==========================================================
        //  Telemetry helpers.
        // ==========================================================

        protected void TrackPlayerAction(string activityName, string description, string actionContext, int? playerIndex = null)
            => VideoPlayerTelemetryBridge.TrackUserAction(activityName, description, FormatPlayerActionContext(actionContext, playerIndex));

        /// <summary>
        /// A pane index is attached only in side-by-side mode; elsewhere the context is sent as it
        /// is.
        /// </summary>
        private string FormatPlayerActionContext(string actionContext, int? playerIndex = null) {
            if (!IsSideBySideMode || !playerIndex.HasValue) {
                return actionContext;
            }
            return FormatSideBySideActionContext(playerIndex.Value, actionContext);
        }

        /// <summary>
        /// Names the pane in front of the context: 1 and "play" give "right:play", -1 and "pause"
        /// give "main:pause", and 2 gives "2:...".
        /// </summary>
        private static string FormatSideBySideActionContext(int playerIndex, string actionContext) {
            string playerName;
            switch (playerIndex) {
                case 0:
                    playerName = "left";
                    break;
                case 1:
                    playerName = "right";
                    break;
                case -1:
                    playerName = "main";
                    break;
                default:
                    playerName = playerIndex.ToString();
                    break;
            }
            return playerName + ":" + actionContext;
        }

        /// <summary>
        /// Joins the two panes' angles with ";" and writes "-" for an empty side, for example "High
        /// Home;-".
        /// </summary>
        private static string FormatCompareValue(string left, string right) => FormatComparePart(left) + ";" + FormatComparePart(right);

        private static string FormatComparePart(string value) => string.IsNullOrWhiteSpace(value) ? "-" : value.Trim();

        /// <summary>
        /// Reports the percentage rounded to a whole number with the invariant culture: 37.6
        /// becomes "38".
        /// </summary>
        private void TrackSliderSeek(double percentagePosition) {
            TrackPlayerAction(
                "app.videoSeekPosition",
                "User seeked video position with scrollbar",
                string.Format(System.Globalization.CultureInfo.InvariantCulture, "{0:F0}", percentagePosition),
                IsSideBySideMode ? -1 : null);
        }

        /// <summary>
        /// Gives the layout name used in telemetry. None gives null, and values not listed here
        /// fall back to the enum's own name.
        /// </summary>
        private static string MapScreenMode(PlayersLayout layout) {
            switch (layout) {
                case PlayersLayout.None:
                    return null;
                case PlayersLayout.One:
                    return "OneAngle";
                case PlayersLayout.Two:
                    return "TwoAngles";
                case PlayersLayout.OnePlusTwo:
                    return "ThreeAngles";
                case PlayersLayout.OnePlusThree:
                    return "FourAngles";
                case PlayersLayout.TwoByTwo:
                    return "FourAnglesEqual";
                default:
                    return layout.ToString();
            }
        }

        public void RefreshSelectedAnglesTelemetryContext()
            => VideoPlayerTelemetryBridge.UpdateSelectedAnglesContext(BuildSelectedAnglesContext());

        public string BuildSelectedAnglesContextForTelemetry() => BuildSelectedAnglesContext();

        /// <summary>
        /// Side-by-side gives "left;right". A single-angle asset gives pane 0's angle or the
        /// current angle. A multi-angle asset gives the active panes' angles joined with ";". There
        /// is no context without panes, without a layout, or when no angle is set.
        /// </summary>
        private string BuildSelectedAnglesContext() {
            if (State?.PlayerStates == null || State.PlayerStates.Length == 0) {
                return null;
            }
            if (IsSideBySideMode) {
                return FormatCompareValue(
                    FormatAngleForTelemetry(State.PlayerStates[0].SelectedAngle),
                    FormatAngleForTelemetry(State.PlayerStates[1].SelectedAngle));
            }
            if (!State.IsCurrentAnglesMultiAngle) {
                return FormatAngleForTelemetry(State.PlayerStates[0].SelectedAngle ?? CurrentAngle);
            }
            if (VideoScreenMode == PlayersLayout.None) {
                return null;
            }

            var angles = GetActivePlayerIndexes(VideoScreenMode)
                .Where(index => index < State.PlayerStates.Length)
                .Select(index => FormatAngleForTelemetry(State.PlayerStates[index].SelectedAngle))
                .Where(angle => !string.IsNullOrWhiteSpace(angle))
                .ToArray();
            return angles.Length == 0 ? null : string.Join(";", angles);
        }

        /// <summary>
        /// Must list the same panes that UpdateLayout turns on for each layout, so the reported
        /// angles match what is shown.
        /// </summary>
        private static int[] GetActivePlayerIndexes(PlayersLayout layout) {
            switch (layout) {
                case PlayersLayout.One:
                    return new[] { 0 };
                case PlayersLayout.Two:
                    return new[] { 0, 1 };
                case PlayersLayout.OnePlusTwo:
                    return new[] { 0, 1, 2 };
                case PlayersLayout.OnePlusThree:
                case PlayersLayout.TwoByTwo:
                    return new[] { 0, 1, 2, 3 };
                default:
                    return Array.Empty<int>();
            }
        }

        /// <summary>
        /// Blank angles give null, and the others are reported with their display names, so
        /// combined as-logged names are localized again.
        /// </summary>
        private static string FormatAngleForTelemetry(string angle)
            => string.IsNullOrWhiteSpace(angle) ? null : GetDisplayAngleName(angle);

        /// <summary>
        /// Pane ids start at 0 but are reported from 1: pane 0 showing an angle gives "player1: "
        /// followed by the angle.
        /// </summary>
        private static string FormatAngleSelectionActionContext(AnglePlayerState playerState) {
            string angle = FormatAngleForTelemetry(playerState.SelectedAngle);
            return string.Format(System.Globalization.CultureInfo.InvariantCulture, "player{0}: {1}", playerState.PlayerId + 1, angle);
        }
    }
}
