/*
 * Wraps an abstract video player in a ReactiveUI view model: the player is built by the subclass's
 * CreateVideoPlayer when the configured cache and encode folders are first read and again each
 * time they change, loaded with playlist items built from video assets, and its position,
 * duration, state, buffering, clip mode and cache status are mirrored into observable properties
 * for the UI. Commands for play, pause, frame and second steps, replay and playlist navigation are
 * enabled only while IsEnabled holds and either an asset is selected or the playlist has more than
 * one entry. Selection is kept both as _selectedAsset and as _selectedPlaylistIndex, and
 * SetSelectedAsset, SelectVideoByIndex and OnMediaOpened keep these in line with the player's
 * current item. Most playback actions first call ResetMarkersAndPlaybackRate. A playlist item
 * covers either one range of one asset or timeline components that can reach into the previous or
 * next asset to cover pre-roll or post-roll.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reactive.Concurrency;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Reactive.Threading.Tasks;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Windows.Input;
using Avalonia.Threading;
using ReactiveUI;
using Pelberia.Baseball.Model.Games.Video;
using Pelberia.Baseball.Model.Games;
using Pelberia.Baseball.Video;
using Pelberia.Baseball.Video.Configuration;
using Pelberia.Common;
using Pelberia.Common.Security;
using Pelberia.VideoPlayer.Core;
using VideoQuality = Pelberia.Baseball.Video.VideoQuality;
using VideoState = Pelberia.VideoPlayer.Core.VideoState;
using IVideoPlayer = Pelberia.VideoPlayer.Core.IVideoPlayer;

namespace Pelberia.Baseball.VideoPlayer.Avalonia
{
    public abstract class VideoPlayerBase : ViewModelBase
    {
        /// <summary>
        /// Normal speed. LoadPlaylistForEditMode always uses it, and LoadPlayList uses it when no
        /// rate is passed.
        /// </summary>
        private const int DefaultPlaybackRate = 1;

        /// <summary>
        /// Format string with one placeholder that GetUri fills with an asset id when no local file
        /// is used. The constructor replaces it with the configured AssetUri when that is
        /// non-empty.
        /// </summary>
        private readonly string _assetUri = "https://asset.video.example/{0}/hls/master.m3u8";

        public VideoQuality VideoQuality { get; set; } = VideoQuality.High;
        /// <summary>
        /// Decides whether two assets count as the same in IndexOfAsset. SetAssetComparator
        /// replaces it, but only with a delegate that has no target.
        /// </summary>
        private Func<VideoAsset, VideoAsset, bool> _assetComparator = VideoAssetEqualityComparers.Default;

        protected readonly IAuthenticationService AuthenticationService;

        /// <summary>
        /// Holds the event unhooks and property subscriptions bound to the current _player, so
        /// DisposeVideoPlayer can release them all before the player itself is closed.
        /// </summary>
        protected CompositeDisposable _playerDisposables;

        protected IVideoPlayer _player;

        private ICommand _previousVideoCommand;
        private ICommand _nextVideoCommand;
        private ImageRawData _cacheProgressBitmapArray;
        private VideoAsset _selectedAsset;
        private TimeSpan _position;
        /// <summary>
        /// With a zero threshold, any position that differs from the last raised one raises a
        /// notification. _lastPositionRaisedUpdate holds that last raised value.
        /// </summary>
        private static readonly TimeSpan MinPosRaiseUpdate = TimeSpan.FromMilliseconds(0);
        private TimeSpan _lastPositionRaisedUpdate;
        private int _framesPerSecond;
        private TimeSpan _duration;
        /// <summary>
        /// Start point recorded while recording is in progress. PreparePlay and the percentage
        /// SeekTo set it, and StopRecording returns it to zero.
        /// </summary>
        protected TimeSpan _initialPosition;
        private double _playbackProgress;
        private bool _isPlaying;
        private bool _isChangePlaybackProgress;
        private bool _isBuffering;
        private bool _isMuted;
        private double _volume;
        private double _ActualVolume;
        private bool _isFullScreen;
        private bool _isBusyIndicatorVisible;
        /// <summary>
        /// View-model copy of the assets. LoadPlayList builds the player's playlist from it in the
        /// same order, so an index into one is read as an index into the other. Its Count drives
        /// the previous and next commands.
        /// </summary>
        private readonly ReactiveList<VideoAsset> _playList = new ReactiveList<VideoAsset>() { ChangeTrackingEnabled = true };
        /// <summary>
        /// Sum of wheel deltas since the last frame step; OnMouseWheel resets it after each step.
        /// </summary>
        private double _totalDelta = 0;
        private string _currentAngle;
        private string _selectedVideoAssetType;
        private string _selectedPreroll;
        /// <summary>
        /// -1 means no index is known. Callers then fall back to searching _playList with
        /// IndexOfSelectedAsset.
        /// </summary>
        private int _selectedPlaylistIndex = -1;

        protected bool _recordingInProgress = false;
        private TimeSpan _selectedStartVideoBeforeInPoint = TimeSpan.MinValue;
        /// <summary>
        /// Whether playback was running when a slider drag began, so that EndChangePlaybackProgress
        /// resumes only in that case.
        /// </summary>
        private bool _isPlayingOnBeginMoveSlider;

        /// <summary>
        /// Four-byte pixel written for each cached segment in the cache progress bitmap.
        /// NotLoadedColor is the four-byte pixel for a segment that is not cached.
        /// </summary>
        private byte[] LoadedColor { get; } = new byte[] { 0x84, 0x81, 0x84, 0xFF };

        private byte[] NotLoadedColor { get; } = new byte[4];
        private bool[] _prevCacheProgressState;

        private bool _isEnabled = true;
        
        /// <summary>
        /// SetVideoCacheFolder calls this after the old player is disposed and then loads _playList
        /// into _player. LoadPlayList does nothing while _player is still null, and InitVideoPlayer
        /// wires an assigned _player to this view model.
        /// </summary>
        protected abstract void CreateVideoPlayer(string cacheFolder, string downloadFolder);

        public virtual bool IsStopwatchVisible { get; protected set; } = false;

        /// <summary>
        /// CreatePlaylistItem resets this to zero. BuildPlaylistItemFromVideoComponents then sets
        /// it to the length of pre-roll taken from the previous asset, or leaves it at zero.
        /// </summary>
        public TimeSpan EditModeInOutPointOffset { get; private set; } = TimeSpan.Zero;

        public VideoPlayerBase(IVideoConfigurationProvider configuration, IAuthenticationService authenticationService)
        {
            // Only the authentication service is checked here. The configuration is read with
            // null-conditional access for AssetUri, but it is subscribed to directly further down.
            System.CommonContract.RequiresArgumentNotNull(authenticationService != null, nameof(authenticationService));

            AuthenticationService = authenticationService;
            if (!string.IsNullOrEmpty(configuration?.AssetUri))
            {
                _assetUri = configuration.AssetUri;
            }

            var isEnabledObserver = this.WhenAnyValue(@_ => @_.IsEnabled);

            EnterFullScreenCommand = ReactiveCommand.Create(() => IsFullScreen = true, isEnabledObserver);
            ExitFullScreenCommand = ReactiveCommand.Create(() => IsFullScreen = false, isEnabledObserver);

            // True only while an asset is selected and the view model is enabled. SelectedAsset
            // has no setter, so this observable updates through the RaisePropertyChanged call in
            // SetSelectedAsset.
            var canUsePlayerObserver =
                this.WhenAnyValue(@_ => @_.SelectedAsset, selector: (sel) => sel != null)
                    .CombineLatest(
                        isEnabledObserver,
                        (b1, b2) => b1 & b2);

            FramesBackwardCommand = ReactiveCommand.CreateFromTask<int>((count) => SkipFrames(-count), canUsePlayerObserver);
            FramesForwardCommand = ReactiveCommand.CreateFromTask<int>((count) => SkipFrames(count), canUsePlayerObserver);
            SecondsBackwardCommand = ReactiveCommand.Create<int>((count) => SkipSeconds(-count), canUsePlayerObserver);
            SecondsForwardCommand = ReactiveCommand.Create<int>((count) => SkipSeconds(count), canUsePlayerObserver);
            ReplayCommand = ReactiveCommand.CreateFromTask(ReplayOrPrev, canUsePlayerObserver);
            PlayCommand = ReactiveCommand.CreateFromTask(() => Play(), canUsePlayerObserver);
            PauseCommand = ReactiveCommand.CreateFromTask(Pause, canUsePlayerObserver);

            PlayPauseCommand = ReactiveCommand.CreateFromTask(TogglePlayPause, canUsePlayerObserver);

            // The previous and next buttons need at least two playlist entries. With a single
            // entry both would land on the same asset again.
            var showPleyListVideoButtonConditionObserver = _playList.WhenAnyValue(_ => _.Count)
                .Select(count => count > 1)
                .CombineLatest(
                        isEnabledObserver,
                        (b1,b2) => b1 & b2);


            PreviousVideoCommand = ReactiveCommand.CreateFromTask(() => SelectVideo(-1), showPleyListVideoButtonConditionObserver);
            NextVideoCommand = ReactiveCommand.CreateFromTask(() => SelectVideo(1), showPleyListVideoButtonConditionObserver);

            IsBusyIndicatorVisible = false;

            // Shows the busy indicator only when a newly selected asset has not started playing
            // within 300 ms and the player is not stopped, in error or closed. Disposing the
            // earlier timer on each selection means only the latest selection can show it.
            IDisposable busyIndicatorVisibleDelayDisposable = default;
            this.WhenAnyValue(_ => _.SelectedAsset).Subscribe((a) =>
            {
                busyIndicatorVisibleDelayDisposable?.Dispose();
                if (a == null)
                {
                    IsBusyIndicatorVisible = false;
                }
                else
                {
                    busyIndicatorVisibleDelayDisposable = Observable.Timer(TimeSpan.FromMilliseconds(300))
                        .Take(1)
                        .Where((b) => !IsPlaying && !(_player == null) &&
                        _player.State != VideoState.Stopped &&
                        _player.State != VideoState.Error && 
                        _player.State != VideoState.Closed)
                        .ObserveOnUI()
                        .Subscribe(c => IsBusyIndicatorVisible = true);
                }
            });

            // Hides the indicator as soon as playback starts, whether or not the delayed timer has
            // already fired.
            this.WhenAnyValue(_ => _.IsPlaying)
                .Where((a) => a)
                .Subscribe((a) => IsBusyIndicatorVisible = false);

            // The first emission creates the initial player. Each later change of either folder
            // disposes that player, builds a new one and reloads the current playlist on the main
            // thread scheduler.
            configuration.WhenAnyValue(c => c.VideoCacheFolder, c => c.EncodeFolder)
                .SubscribeAsync(values => SetVideoCacheFolder(values.Item1, values.Item2), RxApp.MainThreadScheduler)
                .DisposeWith(this);

            // Volume and IsMuted feed ActualVolume, and ActualVolume feeds them back.
            // RaiseAndSetIfChanged stops the loop once values settle. For example, Volume 0
            // unmuted gives ActualVolume 0.001, which leaves IsMuted false and sets Volume to
            // 0.001. Setting ActualVolume below 0.001 mutes without changing Volume.
            this.WhenAnyValue(_ => _.IsMuted).Subscribe((v) => UpdateActualVolume());
            this.WhenAnyValue(_ => _.Volume).Subscribe((v) => UpdateActualVolume());
            this.WhenAnyValue(_ => _.ActualVolume).Subscribe((v) =>
            {
                if (v < 0.001)
                {
                    IsMuted = true;
                }
                else
                {
                    IsMuted = false;
                    Volume = v;
                }
            });
        }

        /// <summary>
        /// Muted gives 0. Otherwise Volume is floored at 0.001, so an unmuted player is never
        /// reported as silent, which would re-mute it through the ActualVolume subscription.
        /// </summary>
        private void UpdateActualVolume()
        {
            ActualVolume = IsMuted ? 0 : (Volume < 0.001 ? 0.001 : Volume);
        }

        /// <summary>
        /// Turns small wheel deltas into single frame steps. For example, deltas 0.2 and then 0.2
        /// sum to 0.4, which is above 0.3, so one frame forward is posted and the sum resets.
        /// Direction comes from the sign of the sum, and any size beyond 0.3 still steps only one
        /// frame.
        /// </summary>
        internal void OnMouseWheel(double delta)
        {
            if (delta == 0)
            {
                return;
            }
            _totalDelta += delta;
            if (Math.Abs(_totalDelta) > 0.3)
            {
                int frames = _totalDelta > 0 ? 1 : -1;

                _totalDelta = 0;

                // The step is posted to the UI thread, and _player is read again there, because
                // the player may have been replaced or disposed by the time the post runs.
                Dispatcher.UIThread.Post(() =>
                {
                    _player?.SkipFrames(frames);
                });
            }
        }

        #region Commands
        public virtual ICommand ExitFullScreenCommand { get; }

        public virtual ICommand EnterFullScreenCommand { get; }

        public virtual ICommand FramesBackwardCommand { get; }

        public virtual ICommand FramesForwardCommand { get; }

        public virtual ICommand SecondsBackwardCommand { get; }

        public virtual ICommand SecondsForwardCommand { get; }

        public virtual ICommand ReplayCommand { get; }

        public virtual ICommand PlayCommand { get; }

        public virtual ICommand PlayPauseCommand { get; }

        public virtual ICommand PauseCommand { get; }

        /// <summary>
        /// Unlike the other commands this one has a setter that raises change notification, so a
        /// derived class or the view can replace it.
        /// </summary>
        public ICommand PreviousVideoCommand
        {
            get
            {
                return _previousVideoCommand;
            }
            set
            {
                this.RaiseAndSetIfChanged(ref _previousVideoCommand, value);
            }
        }

        public ICommand NextVideoCommand
        {
            get
            {
                return _nextVideoCommand;
            }
            set
            {
                this.RaiseAndSetIfChanged(ref _nextVideoCommand, value);
            }
        }
        #endregion

        /// <summary>
        /// Bitmap one pixel wide per cache segment and four rows high, rebuilt by
        /// UpdateCacheProgress only when the cached-state pattern changes.
        /// </summary>
        public ImageRawData CacheProgressBitmapArray
        {
            get
            {
                return _cacheProgressBitmapArray;
            }
            private set
            {
                this.RaiseAndSetIfChanged(ref _cacheProgressBitmapArray, value);
            }
        }

        /// <summary>
        /// Read-only here. SetSelectedAsset changes the backing field and raises the notification
        /// after playback has been started.
        /// </summary>
        public VideoAsset SelectedAsset
        {
            get
            {
                return _selectedAsset;
            }
        }

        public int SelectedPlaylistIndex => _selectedPlaylistIndex;

        public TimeSpan Position
        {
            get
            {
                return _position;
            }
            // The field is stored on every set. The notification and the PlaybackProgress update
            // happen only when the value changed and differs from the last raised position by more
            // than MinPosRaiseUpdate.
            private set
            {
                var previousPosition = _position;
                _position = value;
                var raisePositionChanged = previousPosition != value && (_lastPositionRaisedUpdate - _position).Duration() > MinPosRaiseUpdate;
                if (raisePositionChanged)
                {
                    _lastPositionRaisedUpdate = _position;
                    this.RaisePropertyChanged(nameof(Position));
                    UpdatePlaybackProgress(_duration, _position);
                }
            }
        }

        public int FramesPerSecond
        {
            get
            {
                return _framesPerSecond;
            }
            private set
            {
                this.RaiseAndSetIfChanged(ref _framesPerSecond, value);
            }
        }

        public TimeSpan Duration
        {
            get
            {
                return _duration;
            }
            // Recomputes PlaybackProgress on every set, even when RaiseAndSetIfChanged found the
            // value unchanged.
            private set
            {
                this.RaiseAndSetIfChanged(ref _duration, value);
                UpdatePlaybackProgress(_duration, _position);
            }
        }

        public TimeSpan InitialPosition => _initialPosition;

        /// <summary>
        /// Percentage in the range 0 to 100 of Position over Duration, computed by
        /// UpdatePlaybackProgress.
        /// </summary>
        public double PlaybackProgress
        {
            get
            {
                return _playbackProgress;
            }
            private set
            {
                this.RaiseAndSetIfChanged(ref _playbackProgress, value);
            }
        }

        /// <summary>
        /// Reads and writes the player's own rate, reading 0.0 when there is no player. A set also
        /// copies the rate to every playlist item's InitialPlaybackRate, so items opened later
        /// start at the same speed.
        /// </summary>
        public double PlaybackRate
        {
            get => _player?.PlaybackRate ?? 0.0;
            set
            {
                if (_player == null) return;

                _player.PlaybackRate = value;
                UpdatePlaylistItemsPlaybackRate();
            }
        }

        public bool IsPlaying
        {
            get
            {
                return _isPlaying;
            }
            private set
            {
                this.RaiseAndSetIfChanged(ref _isPlaying, value);
            }
        }

        public bool IsPlaybackProgressChanging
        {
            get
            {
                return _isChangePlaybackProgress;
            }
            private set
            {
                this.RaiseAndSetIfChanged(ref _isChangePlaybackProgress, value);
            }
        }

        /// <summary>
        /// Computed from the player. Their change notifications are raised by the IsSeeking and
        /// IsOpening subscriptions set up in InitVideoPlayer.
        /// </summary>
        public bool IsSeeking => _player?.IsSeeking ?? false;

        public bool IsLoading => _player?.IsOpening ?? false;

        public bool IsBuffering
        {
            get
            {
                return _isBuffering;
            }
            private set
            {
                this.RaiseAndSetIfChanged(ref _isBuffering, value);
            }
        }

        public bool IsMuted
        {
            get
            {
                return _isMuted;
            }
            // The view-model value is stored even without a player. InitVideoPlayer's subscription
            // pushes it onto each new player.
            set
            {
                this.RaiseAndSetIfChanged(ref _isMuted, value);
                if (_player == null) return;

                _player.IsMuted = value;
            }
        }

        public double Volume
        {
            get
            {
                return _volume;
            }
            set
            {
                this.RaiseAndSetIfChanged(ref _volume, value);
                if (_player == null) return;

                _player.Volume = value;
            }
        }

        public double ActualVolume
        {
            get
            {
                return _ActualVolume;
            }
            set
            {
                this.RaiseAndSetIfChanged(ref _ActualVolume, value);
            }
        }

        /// <summary>
        /// Backed by the player, so it reads false with no player. The InitVideoPlayer subscription
        /// raises the notification when the player changes it.
        /// </summary>
        public bool IsClipMode
        {
            get => _player?.ClipMode ?? false;
            set
            {
                if (_player == null) return;
                if (_player.ClipMode == value) return;

                _player.ClipMode = value;
            }
        }

        public bool IsFullScreen
        {
            get
            {
                return _isFullScreen;
            }
            private set
            {
                this.RaiseAndSetIfChanged(ref _isFullScreen, value);
            }
        }

        public bool IsBusyIndicatorVisible
        {
            get
            {
                return _isBusyIndicatorVisible;
            }
            private set
            {
                this.RaiseAndSetIfChanged(ref _isBusyIndicatorVisible, value);
            }
        }

        public string CurrentAngle
        {
            get => _currentAngle;
            set => SetCurrentAngle(value);
        }

        public string SelectedVideoAssetType
        {
            get => _selectedVideoAssetType;
            set => this.RaiseAndSetIfChanged(ref _selectedVideoAssetType, value);
        }

        public string SelectedPreroll
        {
            get => _selectedPreroll;
            set => this.RaiseAndSetIfChanged(ref _selectedPreroll, value);
        }

        public TimeSpan FrameStepDuration => _player?.FrameStepDuration ?? TimeSpan.Zero;

        /// <summary>
        /// reloadPlaylist true always reloads and false never reloads. null reloads only when the
        /// new angle is non-empty. LoadPlayList and SetCurrentAngle(VideoAsset) pass false, so the
        /// angle changes without starting a nested reload.
        /// </summary>
        private void SetCurrentAngle(string value, bool? reloadPlaylist = null, bool tryPreserveState = true)
        {
            if (value == _currentAngle)
            {
                return;
            }

            _currentAngle = value;
            this.RaisePropertyChanged(nameof(CurrentAngle));

            if (reloadPlaylist == true || (reloadPlaylist == null && !string.IsNullOrEmpty(_currentAngle)))
            {
                UpdateAngle(tryPreserveState);

            }
        }

        public bool LimitPrefetchingToClipEnd
        {
            get => _player != null && _player.HLSCache.LimitPrefetchingToClipEnd;
            set
            {
                if (_player == null) return;
                _player.HLSCache.LimitPrefetchingToClipEnd = value;
            }
        }

        /// <summary>
        /// Write-only. It sets AutoPlay on every item already in the player's playlist and needs
        /// _player to exist.
        /// </summary>
        public bool AutoPlayAllAssets
        {
            set
            {
                foreach (var item in _player.Playlist)
                {
                    item.AutoPlay = value;
                }
            }
        }

        /// <summary>
        /// Order matters: the old player and its subscriptions go first, then the subclass builds
        /// the new one, then the current assets are reloaded with reload true so an identical list
        /// is not skipped.
        /// </summary>
        private async Task SetVideoCacheFolder(string cacheFolder, string downloadFolder) 
        {
            DisposeVideoPlayer();
            CreateVideoPlayer(cacheFolder, downloadFolder);
            
            // Passing _playList itself works because LoadPlayList copies it with ToList before
            // clearing _playList.
            await LoadPlayList(_playList, true, true, VideoQuality);
        }

        /// <summary>
        /// Call only after _player is assigned. Every hook and subscription added here goes into
        /// _playerDisposables, so DisposeVideoPlayer can undo all of them.
        /// </summary>
        protected void InitVideoPlayer()
        {
            _player.StateChanged += OnStateChanged;
            _player.MediaOpened += OnMediaOpened;
            _player.MediaEnded += OnMediaEnded;

            // Negative player positions are ignored, and positions past the duration are clamped
            // to it unless the duration is still TimeSpan.MinValue. The mute and volume
            // subscriptions write the view-model values back, so the player always follows IsMuted
            // and Volume. The half-second timer keeps the cache bitmap current during playback.
            _playerDisposables = new CompositeDisposable
            {
                Disposable.Create(() => _player.StateChanged -= OnStateChanged),
                Disposable.Create(() => _player.MediaOpened -= OnMediaOpened),
                Disposable.Create(() => _player.MediaEnded -= OnMediaEnded),
                _player?.WhenAnyValue(@_ => @_.Position).Where((position) => position >= TimeSpan.Zero)
                    .Subscribe(position =>  Position = position <= _player.Duration || _player.Duration == TimeSpan.MinValue ? position : _player.Duration),
                _player.WhenAnyValue(@_ => @_.Duration).Subscribe(duration => Duration = duration),
                _player.WhenAnyValue(@_ => @_.Duration).Subscribe((a) => UpdateCacheProgress()),
                _player.WhenAnyValue(@_ => @_.ClipMode).Subscribe(a => this.RaisePropertyChanged(nameof(IsClipMode))),
                _player.WhenAnyValue(@_ => @_.IsSeeking).Subscribe(a => this.RaisePropertyChanged(nameof(IsSeeking))),
                _player.WhenAnyValue(@_ => @_.IsMuted).Subscribe(a => _player.IsMuted = IsMuted),
                _player.WhenAnyValue(@_ => @_.Volume).Subscribe(a => _player.Volume = Volume),
                _player.WhenAnyValue(@_ => @_.IsBuffering).Subscribe((a) => IsBuffering = a),
                _player.WhenAnyValue(@_ => @_.FrameStepDuration).Subscribe((a) => FramesPerSecond = GetFramesPerSecond(a.Milliseconds)),
                _player.WhenAnyValue(p => p.IsOpening).Subscribe(a => this.RaisePropertyChanged(nameof(IsLoading))),
                Observable.Timer(TimeSpan.FromSeconds(0.5), TimeSpan.FromSeconds(0.5)).ObserveOnUI().Subscribe(a => UpdateCacheProgress()),
           };
        }

        /// <summary>
        /// Raised when an item ends near its end. Handlers may change AutoPlayNextAsset, and that
        /// value is then written to the next playlist item.
        /// </summary>
        public event EventHandler<AssetEndedEventArgs> AssetEnded;

        private void OnMediaEnded(PlaylistItem playlistItem)
        {
            // block restart of finished video after short pause
            if (Math.Abs((Duration - Position).TotalSeconds) >= 1)
            {
                return;
            }

            Position = _player.Position;
            
            // The last item, or an item not found in the playlist, has no next item, so
            // AutoPlayNextAsset starts as false and nothing is written back afterwards.
            var playlistItemIndex = _player.Playlist.IndexOf(playlistItem);
            PlaylistItem nextPlaylistItem = null;
            if (playlistItemIndex >= 0 && playlistItemIndex < _player.Playlist.Count - 1)
            {
                nextPlaylistItem = _player.Playlist[playlistItemIndex + 1];
            }

            var eventArgs = new AssetEndedEventArgs
            {
                AutoPlayNextAsset = nextPlaylistItem?.AutoPlay == true
            };
            AssetEnded?.Invoke(this, eventArgs);

            if (nextPlaylistItem != null)
            {
                nextPlaylistItem.AutoPlay = eventArgs.AutoPlayNextAsset;
            }
        }

        /// <summary>
        /// Subscriptions are disposed before the player is closed, so no callback runs against a
        /// closed player. _player is set to null so the null guards throughout the class treat the
        /// view model as having no player.
        /// </summary>
        private void DisposeVideoPlayer()
        {
            _playerDisposables?.Dispose();
            _playerDisposables = null;


            if (_player != null)
            {
                _player.Close(true);
                _player.Dispose();
                _player = null;
            }
        }

        private int IndexOfSelectedAsset()
        {
            return IndexOfAsset(SelectedAsset);
        }

        /// <summary>
        /// Returns -1 when there is no asset, no player or an empty player playlist. Otherwise it
        /// searches _playList, not the player's playlist, using _assetComparator.
        /// </summary>
        private int IndexOfAsset(VideoAsset asset)
        {
            if (asset == null || _player == null)
                return -1;

            if (_player.Playlist == null || _player.Playlist.Count == 0)
                return -1;

            return _playList.IndexOf((a) => _assetComparator.Invoke(a, asset));
        }

        /// <summary>
        /// Moves relative to the known index, or the looked-up one when the index is -1. When
        /// neither is available it does nothing. Wrapping is done by SelectVideoByIndex.
        /// </summary>
        private async Task SelectVideo(int step)
        {
            var currentVideoIndex = _selectedPlaylistIndex >= 0 ? _selectedPlaylistIndex : IndexOfSelectedAsset();
            if (currentVideoIndex < 0)
                return;

            var nextVideoIndex = currentVideoIndex + step;

            await SelectVideoByIndex(nextVideoIndex);
        }

        /// <summary>
        /// Any index past the end becomes 0, and any negative index becomes the last one. With 3
        /// items, 3 and 5 both give 0, and -1 and -4 both give 2. The index is stored before
        /// SetSelectedAsset runs, so PlaySelectedAsset uses it.
        /// </summary>
        public async Task SelectVideoByIndex(int nextVideoIndex)
        {
            if (_playList.Count == 0)
            {
                // An empty playlist resets the index to -1, with no asset selected.
                _selectedPlaylistIndex = -1;
                return;
            }

            if (nextVideoIndex >= _playList.Count)
                nextVideoIndex = 0;

            if (nextVideoIndex < 0)
                nextVideoIndex = _playList.Count - 1;

            _selectedPlaylistIndex = nextVideoIndex;
            await SetSelectedAsset(_playList[nextVideoIndex], false, true);
        }

        /// <summary>
        /// IsPlaying is read from the player's current State rather than from the event arguments.
        /// Nothing is updated while the player has no playlist.
        /// </summary>
        private void OnStateChanged(VideoState previousState, VideoState currentState)
        {
            if (_player?.Playlist == null)
                return;

            IsPlaying = _player.State == VideoState.Playing;
        }

        /// <summary>
        /// For example, position 30 s over duration 120 s gives 25. A zero or negative duration,
        /// such as TimeSpan.MinValue before media is known, gives 0.
        /// </summary>
        private void UpdatePlaybackProgress(TimeSpan duration, TimeSpan position)
        {
            var durationMs = duration.TotalMilliseconds;
            var positiomMs = position.TotalMilliseconds;

            if (durationMs > 0)
            {
                PlaybackProgress = positiomMs / durationMs * 100;
            }
            else
            {
                PlaybackProgress = 0;
            }
        }

        /// <summary>
        /// Keeps selection in line with the item the player actually opened. An index outside
        /// _playList clears the selection. With no prior selection, the opened item is selected.
        /// </summary>
        private void OnMediaOpened(PlaylistItem playlistItem)
        {
            if (_player == null)
                return;

            // Assigns false to ClipMode again only when it is already false. A player in clip mode
            // is left as it is.
            ReapplyFullVideoMode();

            var currentItemIndex = _player.CurrentPlaylistItemIndex;

            if (currentItemIndex < 0 || currentItemIndex >= _playList.Count)
            {
                SetSelectedAsset(null);
                return;
            }

            var prevVideoIndex = _selectedPlaylistIndex >= 0 ? _selectedPlaylistIndex : IndexOfSelectedAsset();
            if (prevVideoIndex < 0)
            {
                SetSelectedAsset(_playList[currentItemIndex]);
                return;
            }

            // If the opened item is the selected one, it is played. Otherwise selection moves to
            // the opened item.
            if (prevVideoIndex == currentItemIndex)
            {
                PlaySelectedAsset();
            }
            else
                SetSelectedAsset(_playList[currentItemIndex]);
        }

        private void ReapplyFullVideoMode()
        {
            if (!_player.ClipMode) _player.ClipMode = false;
        }

        /// <summary>
        /// Seeks relative to the current position. Unlike SkipFrames, it does not reset markers or
        /// the playback rate.
        /// </summary>
        public void SkipSeconds(int seconds)
        {
            _player?.SeekBy(TimeSpan.FromSeconds(seconds));
        }

        /// <summary>
        /// Ignored while the player is seeking. A repeated call during the same drag does not
        /// overwrite the remembered playing state, because IsPlaybackProgressChanging is already
        /// true.
        /// </summary>
        public virtual async Task BeginChangePlaybackProgress()
        {
            if (_player?.IsSeeking ?? false) return;

            if (!IsPlaybackProgressChanging)
            {
                IsPlaybackProgressChanging = true;

                _isPlayingOnBeginMoveSlider = IsPlaying;

                await Pause();
            }
        }

        /// <summary>
        /// Resumes only if playback was running when the drag began, and keeps the recording flag
        /// so PreparePlay treats the resume the same way.
        /// </summary>
        public virtual async Task EndChangePlaybackProgress()
        {
            if (_isPlayingOnBeginMoveSlider)
                await Play(_recordingInProgress);

            IsPlaybackProgressChanging = false;
        }

        public virtual async Task SkipFrames(int framesToSkip)
        {
            // A negative position means the player has no valid position yet, so no frame step is
            // attempted.
            if (_player == null || _player.Position < TimeSpan.Zero) return;

            ResetMarkersAndPlaybackRate();
            await _player.SkipFrames(framesToSkip);
        }

        public async Task Replay()
        {
            await ReplayOrPrev();
        }

        /// <summary>
        /// For example, at 1.2 s it moves to the previous video, wrapping to the last one from the
        /// first; at 4 s it restarts the current one. With a single item the wrap gives index 0,
        /// and SetSelectedAsset returns early because the asset is unchanged.
        /// </summary>
        public async Task ReplayOrPrev()
        {
            if (_player == null)
                return;

            ResetMarkersAndPlaybackRate();
            if (_player.Position.TotalMilliseconds < 1500)
            {
                await SelectVideo(-1);
            }
            else
            {
                await ReplayInternal();
            }

        }

        private async Task ReplayInternal()
        {
            if (_player == null)
                return;

            _player.SeekTo(TimeSpan.Zero);
            await _player.Play();
        }

        /// <summary>
        /// Chooses by the player's own IsPlaying, not the view-model flag, which only follows state
        /// change events.
        /// </summary>
        public virtual Task TogglePlayPause()
        {
            ResetMarkersAndPlaybackRate();

            if (_player != null && _player.IsPlaying)
            {
                return Pause();
            }
            else
                return Play();

        }

        /// <summary>
        /// When recording starts and no seek is running, the start point is the current position if
        /// it is non-zero, otherwise the current angle clip's VideoInitialPosition if that is
        /// non-zero. Otherwise the previous _initialPosition stays.
        /// </summary>
        protected void PreparePlay(bool recordingStarted)
        {
            _recordingInProgress = recordingStarted;
            ResetMarkersAndPlaybackRate();

            if (_player != null && recordingStarted && !IsSeeking)
            {

                if (_player.Position != TimeSpan.Zero)
                {
                    _initialPosition = _player.Position;
                }
                else if (_selectedAsset != null)
                {
                    var firstClip = GetCurrentOrDefaultAngleClip(_selectedAsset);
                    if (firstClip != null && firstClip.VideoInitialPosition != TimeSpan.Zero)
                    {
                        _initialPosition = firstClip.VideoInitialPosition;
                    }
                }
            }
        }

        public virtual Task Play(bool recordingStarted = false)
        {
            PreparePlay(recordingStarted);

            return _player?.Play() ?? Task.CompletedTask;
        }

        /// <summary>
        /// Adds a forward marker that pauses playback when reached. This method does not call
        /// ResetMarkersAndPlaybackRate, so the marker is not cleared before playback starts.
        /// </summary>
        public Task SetMarkerAndPlay(TimeSpan time)
        {
            VideoPlayerTimeMarker marker = new VideoPlayerTimeMarker()
            {
                Direction = VideoPlayerTimeMarkerDirection.Forward,
                Time = time,
                IsActive = true,
                PauseWhenHit = true
            };

            _player.SetMarker(marker);

            return _player?.Play() ?? Task.CompletedTask;
        }

        public void StopRecording()
        {
            _initialPosition = TimeSpan.Zero;
            _recordingInProgress = false;
        }

        public virtual Task Pause()
        {
            ResetMarkersAndPlaybackRate();
            return _player?.Pause() ?? Task.CompletedTask;
        }

        public virtual Task PauseSilently() => Pause();

        /// <summary>
        /// Keeps the player but closes its media and empties _playList. An
        /// InvalidOperationException from Close is swallowed, and the list is still cleared.
        /// </summary>
        public virtual async Task ClosePlayer()
        {
            ResetMarkersAndPlaybackRate();
            var player = _player;
            if (player == null)
            {
                return;
            }
            try
            {
                await player.Close(true);
            }
            catch (InvalidOperationException)
            {
            }
            _playList.Clear();
        }

        /// <summary>
        /// Returns whether the player's position equals the target right after the seek call, so a
        /// seek that completes later reports false.
        /// </summary>
        public virtual bool SeekTo(TimeSpan time)
        {
            if (_player == null) return false;
            ResetMarkersAndPlaybackRate();
            _player.SeekTo(time);

            return _player.Position - time == TimeSpan.Zero;
        }

        /// <summary>
        /// Waits up to 2 seconds for the player to report a position above zero, then seeks
        /// synchronously. If no position arrives in time it returns false without seeking.
        /// </summary>
        public async Task<bool> SeekToAsync(TimeSpan time)
        {
            if (_player == null) return false;

            ResetMarkersAndPlaybackRate();

            var waitForStartPosition = _player.WhenAnyValue(_ => _.Position)
                .Where(a => a > TimeSpan.Zero)
                .Take(1)
                .ToTask();

            var firstCompleted = await Task.WhenAny(waitForStartPosition, Task.Delay(2000));

            if (firstCompleted == waitForStartPosition)
                return SeekTo(time);

            return false;
        }

        /// <summary>
        /// Re-selecting the same asset does nothing unless forceLoad is set. The index uses the
        /// list's own IndexOf, not _assetComparator. A null asset gives -1 and starts no playback.
        /// Notifications are raised only after playback has been started.
        /// </summary>
        public async Task SetSelectedAsset(VideoAsset asset, bool forceLoad = false, bool autoPlay = true)
        {
            if (_selectedAsset == asset && !forceLoad)
                return;

            _selectedAsset = asset;

            _selectedPlaylistIndex = _playList.IndexOf(asset);

            if (_selectedAsset != null)
            {
                await PlaySelectedAsset(forceLoad, autoPlay);
            }

            this.RaisePropertyChanged(nameof(SelectedAsset));
            this.RaisePropertyChanged(nameof(SelectedPlaylistIndex));
        }

        /// <summary>
        /// For example, 25 percent of a 120 s duration gives 30 s. While recording, that target
        /// also becomes the recorded start point.
        /// </summary>
        public virtual void SeekTo(double percentagePosition, bool needsPause = false)
        {
            if (_player == null) return;
            ResetMarkersAndPlaybackRate();
            var currentAsset = SelectedAsset;
            if (currentAsset == null)
                return;


            double mSecs = (_player.Duration.TotalMilliseconds  * percentagePosition) / 100;
            var time = TimeSpan.FromMilliseconds(mSecs);
            
            if (_recordingInProgress)
            {
                _initialPosition = time;
            }

            if (needsPause) _player.Pause();
            _player.SeekTo(time);
        }

        /// <summary>
        /// Returns selectedItemIndex unchanged on every path. It does nothing without a player,
        /// with an empty list, or when the list equals _playList element by element and reload is
        /// false.
        /// </summary>
        public async Task<int> LoadPlayList(
            IReadOnlyCollection<VideoAsset> videoAssets, 
            bool autoPlay = true, 
            bool reload = false,
            VideoQuality videoQuality = VideoQuality.High,
            VideoAsset selected = null,
            bool tryPreserveState = true,
            bool setCurrentAngle = true,
            int selectedItemIndex = -1,
            double playbackRate = DefaultPlaybackRate) 
        {
            if (_player == null)
                return selectedItemIndex;

            PlaybackRate = playbackRate;

            // The copy is taken before _playList is cleared, so callers may pass _playList itself.
            var videoAssetsList = videoAssets.ToList();
            if (!videoAssetsList.Any() ||
                !reload && IsEquals(videoAssetsList, _playList))
                return selectedItemIndex;

            // Collects the distinct angle names that have a real start asset, ordered by
            // VideoAngles.Order. The first of them replaces CurrentAngle when the current angle is
            // not among them.
            string[] availableAngles = null;
            if (setCurrentAngle)
                availableAngles = VideoAngles.Order(videoAssetsList
                    .SelectMany(v => v.AngleVideos)
                    .Where(v => v.StartAssetId != VideoAsset.NoVideoAssetId)
                    .Select(v => v.Angle.Name)
                    .Distinct(), 0)
                    .ToArray();


            VideoQuality = videoQuality;
            _playList.Clear();

            // The angle is fixed before the items are built, because CreatePlaylistItem picks each
            // asset's clip by CurrentAngle.
            if (setCurrentAngle && availableAngles.Any() && !availableAngles.Contains(CurrentAngle))
            {
                SetCurrentAngle(availableAngles.First(), false);
            }
            _playList.AddRange(videoAssetsList);

            PlaylistItem itemToPlay = null;
            // The item to open first is the one built from the same asset reference as selected.
            // If none matches, itemToPlay stays null.
            var playlist = _playList.Select(videoAsset =>
            {
                var item = CreatePlaylistItem(videoAsset, autoPlay);
                item.InitialPlaybackRate = playbackRate;

                if (selected == videoAsset)
                    itemToPlay = item;

                return item;
            }).ToArray();

            await _player.LoadPlaylist(playlist, true, itemToPlay);

            return selectedItemIndex;
        }

        /// <summary>
        /// Loads a single-item playlist for editing. It uses GameAssetsInfo when building the
        /// components, so pre-roll or post-roll can extend into neighbouring assets.
        /// </summary>
        public Task LoadPlaylistForEditMode(VideoAsset videoAsset, VideoQuality videoQuality)
        {
            if (_player == null)
                return Task.CompletedTask;

            PlaybackRate = DefaultPlaybackRate;

            if (videoAsset == null || videoAsset.AngleVideos.IsEmpty()) { return Task.CompletedTask; }

            var videoAssets = new List<VideoAsset>() { videoAsset };

            VideoQuality = videoQuality;
            _playList.Clear();
            _playList.AddRange(videoAssets);

            var item = CreatePlaylistItem(videoAsset, true, GameAssetsInfo);
            item.InitialPlaybackRate = DefaultPlaybackRate;
            var playlist = new List<PlaylistItem> { item };

            return _player.LoadPlaylist(playlist, true);

        }

        /// <summary>
        /// Like the angle choice in LoadPlayList, but it keeps only angles whose clip is available
        /// according to GameAssetsInfo, and it never reloads.
        /// </summary>
        public void SetCurrentAngle(VideoAsset asset)
        {
            if (_player == null || asset == null) return;

            var availableAngles = VideoAngles.Order(asset.AngleVideos
                .Where(v => v.StartAssetId != VideoAsset.NoVideoAssetId && v.IsVideoClipAvailable(GameAssetsInfo))
                .Select(v => v.Angle.Name)
                .Distinct(), 0)
                .ToArray();

            if (availableAngles.Any() && !availableAngles.Contains(CurrentAngle))
            {
                SetCurrentAngle(availableAngles.First(), false);
            }
        }

        /// <summary>
        /// Uses the clip for CurrentAngle, otherwise the first clip in angle order. It returns null
        /// when the asset has no angle videos.
        /// </summary>
        private VideoClip GetCurrentOrDefaultAngleClip(VideoAsset videoAsset)
        {
            var videoClip = videoAsset[CurrentAngle];
            if (videoClip == null)
            {
                videoClip = videoAsset.AngleVideos.OrderBy(v => v.Angle).FirstOrDefault();
            }
            
            return videoClip;
        }

        /// <summary>
        /// Clips with one or two components are built by BuildPlaylistItemFromVideoComponents.
        /// Other clips get a single component over the clip's range. For example, start 10 s with
        /// duration 20 s gives the range 10 to 30 s, and a duration that is not positive leaves the
        /// end open.
        /// </summary>
        private PlaylistItem CreatePlaylistItem(VideoAsset videoAsset, bool autoPlay = true, Dictionary<VideoCameraAngle, IEnumerable<(string, TimeSpan?)>> assetsInfo = null)
        {
            EditModeInOutPointOffset = System.TimeSpan.Zero;

            TimeSpan? videoPositionEnd = null;
            var videoClip = GetCurrentOrDefaultAngleClip(videoAsset);
            if (videoClip.VideoDuration > System.TimeSpan.Zero)
            {
                videoPositionEnd = videoClip.VideoStartTime + videoClip.VideoDuration;
            }

            PlaylistItem item = null;

            if (videoClip.VideoComponents != null && videoClip.VideoComponents.Any())
            {
                switch (videoClip.VideoComponents.Count)
                {
                    case 1:
                    case 2:
                        item = BuildPlaylistItemFromVideoComponents(videoClip);
                        break;
                    default:
                        break;
                }
            }

            if (item == null)
            {
                string uri = GetUri(_assetUri, videoClip.StartAssetId, videoClip.LocalRawVideoFilePath);


                item = 
                    new PlaylistItem()
                    {
                        AutoPlay = autoPlay,
                        LoadAudio = true,
                        PreferredQuality = VideoQuality.ToPlayerVideoQuality(),
                        InitialPosition = videoClip.VideoInitialPosition,
                        VideoTimelineComponents = new List<VideoTimelineComponent>() {
                            new VideoTimelineComponent()
                            {
                                Uri = uri,
                                Tag = videoClip.StartAssetId,
                                RangeStartTime = videoClip.VideoStartTime,
                                RangeEndTime = videoPositionEnd,
                            }
                        }
                    };

            }

            return item;
        }

        

        /// <summary>
        /// AutoPlay is always true here whatever the caller asked for. Offsets are not set on the
        /// components, and the borrowed pre-roll length is kept in EditModeInOutPointOffset.
        /// </summary>
        private PlaylistItem BuildPlaylistItemFromVideoComponents(VideoClip clip)
        {
            var item =
                new PlaylistItem()
                {
                    AutoPlay = true,
                    LoadAudio = true,
                    PreferredQuality = VideoQuality.ToPlayerVideoQuality(),
                    InitialPosition = clip.VideoInitialPosition,
                };


            BuildPlaylistItemComponents(clip, _assetUri, item, out TimeSpan inOutPointsOffset, GameAssetsInfo, false);

            EditModeInOutPointOffset = inOutPointsOffset;

            return item;
        }

        /// <summary>
        /// startTime is PositionStart minus pre-roll and endTime is PositionEnd plus post-roll.
        /// When assetsInfo is given, a negative start borrows the tail of the previous asset, and
        /// an end past AssetDuration borrows the head of the next asset. A clip with two or more
        /// components uses only its first and last.
        /// </summary>
        internal static void BuildPlaylistItemComponents(VideoClip clip, string assetUri, PlaylistItem item, out TimeSpan inOutPointsOffset, 
            Dictionary<VideoCameraAngle, IEnumerable<(string, TimeSpan?)>> assetsInfo = null, bool setOffset = true)
        {
            inOutPointsOffset = System.TimeSpan.Zero;

            var firstComponent = clip.VideoComponents.FirstOrDefault();
            if (firstComponent == null)
                return;

            IReadOnlyDictionary<string, string> localRawFiles = null;
            if (clip.Asset.Parent is IAtBatVideoEvent at)
                localRawFiles = at.AtBat.InningHalf.Inning.Game.LocalRawVideoFiles;

            if (clip.VideoComponents.Count == 1)
            {
                var uri = GetUri(assetUri, firstComponent.AssetId, firstComponent.LocalRawVideoFilePath);


                var startTime = firstComponent.PositionStart - clip.PreRollTime;
                var endTime = firstComponent.PositionEnd + clip.PostRollTime;

                item.VideoTimelineComponents = new List<VideoTimelineComponent>();

                TimeSpan? offset = null;

                if (assetsInfo != null && assetsInfo.Any())
                {
                    // For example, PositionStart 3 s with 5 s pre-roll gives -2 s. If the previous
                    // entry's TimeSpan is 600 s, a component from 598 s of that asset is added
                    // first and the offset becomes 2 s.
                    if (startTime < TimeSpan.Zero)
                    {
                        var prevAsset = GetPrevAssetInfo(firstComponent.AssetId, assetsInfo);

                        var prevAssetAdded = false;
                        if (!string.IsNullOrWhiteSpace(prevAsset.Item1) && prevAsset.Item2 != null && prevAsset.Item2 != TimeSpan.Zero)
                        {
                            inOutPointsOffset = startTime.Value.Duration();
                            var prevAssetLocalRawFileToUse = GetLocalRawVideoFileForAsset(localRawFiles, prevAsset.Item1);
                            var prevUri = GetUri(assetUri, prevAsset.Item1, prevAssetLocalRawFileToUse);

                            prevAssetAdded = true;
                            item.VideoTimelineComponents.Add(new VideoTimelineComponent()
                            {
                                Uri = prevUri,
                                Tag = prevAsset.Item1,
                                RangeStartTime = prevAsset.Item2 + startTime,
                            });
                        }

                        if (setOffset)
                        {
                            offset = firstComponent.Offset == null ? null : firstComponent.Offset + clip.PreRollTime;
                        }

                        item.VideoTimelineComponents.Add(new VideoTimelineComponent()
                        {
                            Uri = uri,
                            Tag = firstComponent.AssetId,
                            RangeStartTime = prevAssetAdded ? null : ((startTime < TimeSpan.Zero) ? null : startTime),
                            RangeEndTime = endTime,
                            Offset = offset
                        });
                        // When the previous asset was added, the clip's own component starts at
                        // its beginning and is marked as the initial component.
                        if (prevAssetAdded) item.InitialComponent = item.VideoTimelineComponents.Last();
                    }
                    else if (endTime > firstComponent.AssetDuration)
                    {
                        var nextAsset = GetNextAssetInfo(firstComponent.AssetId, assetsInfo);

                        var nextAssetIsAvailable = !string.IsNullOrWhiteSpace(nextAsset.Item1);

                        if (setOffset)
                        {
                            offset = firstComponent.Offset == null ? null : firstComponent.Offset + clip.PreRollTime;
                        }

                        item.VideoTimelineComponents.Add(new VideoTimelineComponent()
                        {
                            Uri = uri,
                            Tag = firstComponent.AssetId,
                            RangeStartTime = startTime < TimeSpan.Zero ? null : startTime,
                            RangeEndTime = nextAssetIsAvailable ? null : endTime,
                            Offset = offset
                        });

                        if (nextAssetIsAvailable)
                        {
                            var nextAssetLocalRawFileToUse = GetLocalRawVideoFileForAsset(localRawFiles, nextAsset.Item1);
                            var nextUri = GetUri(assetUri, nextAsset.Item1, nextAssetLocalRawFileToUse);

                            if (setOffset)
                            {
                                offset = firstComponent.Offset == null ? null : firstComponent.Offset + clip.PreRollTime;
                            }

                            item.VideoTimelineComponents.Add(new VideoTimelineComponent()
                            {
                                Uri = nextUri,
                                Tag = nextAsset.Item1,
                                RangeStartTime = null,
                                RangeEndTime = endTime - firstComponent.AssetDuration,
                                Offset = offset
                            });
                        }
                    }
                }


                // Reached when assetsInfo is missing or empty, or when the clip fits inside its
                // asset. The single component then takes the plain pre-roll and post-roll range.
                if (item.VideoTimelineComponents.IsEmpty())
                {
                    if (setOffset)
                    {
                        offset = firstComponent.Offset == null ? null : firstComponent.Offset + clip.PreRollTime;
                    }

                    item.VideoTimelineComponents.Add(new VideoTimelineComponent()
                    {
                        Uri = uri,
                        Tag = firstComponent.AssetId,
                        RangeStartTime = firstComponent.PositionStart - clip.PreRollTime,
                        RangeEndTime = firstComponent.PositionEnd + clip.PostRollTime,
                        Offset = offset
                    });
                }
            }
            else
            {
                var lastComponent = clip.VideoComponents.Last();

                var firstCompUri = GetUri(assetUri, firstComponent.AssetId, firstComponent.LocalRawVideoFilePath);
                var lastCompUri = GetUri(assetUri, lastComponent.AssetId, lastComponent.LocalRawVideoFilePath);

                // A negative start is clamped to zero, because this branch never borrows from a
                // previous asset. The first component runs to its end and the last starts at its
                // beginning.
                var startTime = firstComponent.PositionStart - clip.PreRollTime;
                if (startTime < TimeSpan.Zero)
                    startTime = TimeSpan.Zero;

                item.VideoTimelineComponents = new List<VideoTimelineComponent>
                {
                    new VideoTimelineComponent()
                    {
                        Uri = firstCompUri,
                        Tag = firstComponent.AssetId,
                        RangeStartTime = startTime,
                        Offset = !setOffset || firstComponent.Offset == null ? null : firstComponent.Offset + clip.PreRollTime
                    },
                    new VideoTimelineComponent()
                    {
                        Uri = lastCompUri,
                        Tag = lastComponent.AssetId,
                        RangeEndTime = lastComponent.PositionEnd + clip.PostRollTime,
                        Offset = !setOffset || lastComponent.Offset == null ? null : lastComponent.Offset + clip.PreRollTime
                    }
                };
            }
        }

        private static string GetLocalRawVideoFileForAsset(
            IReadOnlyDictionary<string, string> localRawVideoFiles,
            string assetId)
        {
            // Null when there is no map, the id is blank or the id is not in the map. GetUri then
            // falls back to the streaming URI.
            if (localRawVideoFiles == null || string.IsNullOrWhiteSpace(assetId))
                return null;

            return localRawVideoFiles.TryGetValue(assetId, out var rawFile) ? rawFile : null;
        }

        /// <summary>
        /// Uses the first angle whose asset list contains the id and returns the entry before it.
        /// It returns (null, Zero) when the id is first in its list or not found.
        /// </summary>
        private static (string, TimeSpan?) GetPrevAssetInfo(string currentAssetId, IReadOnlyDictionary<VideoCameraAngle, IEnumerable<(string, TimeSpan?)>> assetsInfo)
        {
            var assetInfos = assetsInfo.FirstOrDefault(ai => ai.Value.Any(v => v.Item1 == currentAssetId)).Value?.ToArray();
            
            if (assetInfos == null || assetInfos.IsEmpty())
                return (null, TimeSpan.Zero);

            var prevAssetIndex = Helpers.IndexOf(assetInfos, a => a.Item1 == currentAssetId) - 1;
            return prevAssetIndex >= 0 ? assetInfos[prevAssetIndex] : (null, TimeSpan.Zero);
        }

        /// <summary>
        /// Mirrors GetPrevAssetInfo with the following entry, returning (null, Zero) after the last
        /// one.
        /// </summary>
        private static (string, TimeSpan?) GetNextAssetInfo(string currentAssetId, IReadOnlyDictionary<VideoCameraAngle, IEnumerable<(string, TimeSpan?)>> assetsInfo)
        {
            var assetInfos = assetsInfo.FirstOrDefault(ai => ai.Value.Any(v => v.Item1 == currentAssetId)).Value?.ToArray();
            
            if (assetInfos == null || assetInfos.IsEmpty())
                return (null, TimeSpan.Zero);

            var nextAssetIndex = Helpers.IndexOf(assetInfos, a => a.Item1 == currentAssetId) + 1;
            return nextAssetIndex < assetInfos.Length  ? assetInfos[nextAssetIndex] : (null, TimeSpan.Zero);
        }

        /// <summary>
        /// A local file wins only when its path is given and the file exists on disk. Otherwise the
        /// asset id is formatted into the URI template.
        /// </summary>
        internal static string GetUri(string assetUri, string assetId, string localRawVideoFilePath)
        {
            if (!string.IsNullOrWhiteSpace(localRawVideoFilePath) && File.Exists(localRawVideoFilePath))
                return localRawVideoFilePath;

            return string.Format(assetUri, assetId);
        }

        private void UpdatePlaylistItemsPlaybackRate()
        {
            foreach (var item in _player.Playlist)
            {
                item.InitialPlaybackRate = PlaybackRate;
            }
        }
        /// <summary>
        /// Rebuilds every item with reload true, so the new CurrentAngle applies even though the
        /// asset list is unchanged.
        /// </summary>
        private async void UpdateAngle(bool tryPreserveState)
        {
            await LoadPlayList(
                _playList,
                true,
                true,
                VideoQuality,
                null,
                tryPreserveState);
        }
        /// <summary>
        /// If the asset at the index differs from SelectedAsset, selection is routed through
        /// SetSelectedAsset, which calls back here. Otherwise the matching player item is loaded,
        /// unless it is already current and forceLoad is off.
        /// </summary>
        private async Task PlaySelectedAsset(bool forceLoad = false, bool autoPlay = true)
        {
            var selectedAssetIndex = _selectedPlaylistIndex;
            if (selectedAssetIndex == -1)
                selectedAssetIndex = IndexOfSelectedAsset();

            if (selectedAssetIndex < 0 || _playList.Count == 0) return;

            if (selectedAssetIndex >= _playList.Count)
                selectedAssetIndex = 0;

            var selectedAsset = _playList[selectedAssetIndex];

            if (selectedAsset != SelectedAsset)
            {
                await SetSelectedAsset(selectedAsset);
                return;
            }

            if (_player != null && _player.Playlist.Count > 0)
            {
                if (selectedAssetIndex == _player.CurrentPlaylistItemIndex && !forceLoad)
                    return;

                if (selectedAssetIndex >= _player.Playlist.Count)
                    selectedAssetIndex = 0;

                var playlistItem = _player.Playlist[selectedAssetIndex];

                // The start position comes from the asset's first angle clip, not the current
                // angle's clip. It is used only when it is above zero.
                var clipToPlay = SelectedAsset.AngleVideos.FirstOrDefault();
                if (clipToPlay != null && clipToPlay.VideoInitialPosition > TimeSpan.Zero)
                    await _player.LoadPlaylistItem(playlistItem, clipToPlay.VideoInitialPosition, autoPlay);
                else
                {
                    await _player.LoadPlaylistItem(playlistItem, autoPlay: autoPlay);
                }
            }
        }

        /// <summary>
        /// Throws unless the delegate has no target, as with a static method, so the comparator
        /// cannot hold on to an instance.
        /// </summary>
        public void SetAssetComparator(Func<VideoAsset, VideoAsset, bool> assetComparator)
        {
            if (assetComparator.Target != null)
                throw new Exception("Comparator should be static method");

            _assetComparator = assetComparator;
        }

        /// <summary>
        /// For example, segments [true, false, true] give a 12-byte row. The row is repeated four
        /// times, giving 48 bytes for a 3 by 4 image. An unchanged pattern skips the rebuild.
        /// </summary>
        private void UpdateCacheProgress() {
            var cacheProgress = GetCacheProgress();
            var cacheProgressCount = cacheProgress.Length;

            if (cacheProgressCount == 0)
            {
                _prevCacheProgressState = Array.Empty<bool>();
                CacheProgressBitmapArray = new ImageRawData(0, 0, Array.Empty<byte>());
            }
            else
            {
                if (IsEquals(_prevCacheProgressState, cacheProgress))
                    return;

                _prevCacheProgressState = cacheProgress;

                var resultColors = cacheProgress.SelectMany((isCached) => isCached ? LoadedColor : NotLoadedColor).ToArray();
                var resultMap = resultColors.Concat(resultColors).Concat(resultColors).Concat(resultColors).ToArray();

                CacheProgressBitmapArray = CreateBitmapArray(cacheProgressCount, 4, resultMap);
            }
        }

        /// <summary>
        /// Empty while no media is open or the media is still opening. Outside clip mode every
        /// segment is reported.
        /// </summary>
        private bool[] GetCacheProgress()
        {
            var hasSegmentData = _player?.IsOpen == true && !_player.IsOpening;

            var cachedSegmentsStatus = hasSegmentData ? GetCachedStatus() : null;
            if (cachedSegmentsStatus == null) return Array.Empty<bool>();

            if (!_player.ClipMode) return cachedSegmentsStatus.IsCached;

            var iscached = new List<bool>();
            var playerDuration = this._player.Duration.TotalMilliseconds;
            var cachedTime = 0.0;

            // In clip mode only segments that start at or before the player duration are kept. For
            // example, with 4000 ms segments and a 10000 ms duration, segments starting at 0, 4000
            // and 8000 are kept and the one at 12000 is dropped.
            for (int i = 0; i < cachedSegmentsStatus.IsCached.Length; i++)
            {
                var segmentDuration = cachedSegmentsStatus.DurationMs[i];
                // part of segment is inside current media timespan
                if (cachedTime + segmentDuration >= 0 && cachedTime <= playerDuration)
                {
                    iscached.Add(cachedSegmentsStatus.IsCached[i]);
                }

                cachedTime += segmentDuration;
            }

            return iscached.ToArray();
        }

        protected virtual CachedSegmentsStatus GetCachedStatus()
        {
            return _player.HLSCache?.GetCachedStatus();
        }
        public ImageRawData CreateBitmapArray(int width, int height, byte[] bitmapPayload) {
            return new ImageRawData(width, height, bitmapPayload);
        }



        /// <summary>
        /// A null list on either side counts as different, even when both are null. Elements are
        /// compared with Equals.
        /// </summary>
        private static bool IsEquals<T>(IReadOnlyList<T> first, IReadOnlyList<T> second)
        {
            if (first == null || second == null) return false;

            if (first.Count != second.Count) return false;

            for (int i = 0; i < first.Count; ++i)
                if (!first[i].Equals(second[i])) return false;

            return true;
        }

        /// <summary>
        /// Uses the Milliseconds component of the frame step. For example, 40 ms gives 25 and 33 ms
        /// gives ceil(30.3), which is 31. Zero gives 0.
        /// </summary>
        private static int GetFramesPerSecond(int milliseconds)
        {
            return milliseconds > 0 ? (int)Math.Ceiling(new TimeSpan(0, 0, 1).TotalMilliseconds / milliseconds) : 0;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                DisposeVideoPlayer();
            }
            base.Dispose(disposing);
        }

        public bool IsEnabled
        {
            get => _isEnabled;
            set => this.RaiseAndSetIfChanged(ref _isEnabled, value);
        }

        /// <summary>
        /// Clears all markers and writes the rate read back from the player, so playback continues
        /// at the user's chosen speed.
        /// </summary>
        protected void ResetMarkersAndPlaybackRate()
        {
            if (_player == null) return;

            _player.ClearMarkers();
            _player.PlaybackRate = PlaybackRate;
        }

        /// <summary>
        /// Stores the start offset, then sets the angle. That triggers a playlist reload whenever
        /// the angle changes to a non-empty name.
        /// </summary>
        public void SetCurrentAngleAndStartVideoBeforeInPoint(string angleName, TimeSpan selectedStartVideoBeforeInPoint)
        {
            _selectedStartVideoBeforeInPoint = selectedStartVideoBeforeInPoint;
            CurrentAngle = angleName;
        }

        public Dictionary<VideoCameraAngle, IEnumerable<(string, TimeSpan?)>> GameAssetsInfo { get; set; }

        /// <summary>
        /// Tags of the current item's components that are strings. It is null when the player has
        /// no current item.
        /// </summary>
        public string[] SelectedPlaylistItemAssetIds
            => _player.CurrentPlaylistItem?.VideoTimelineComponents
                .Select(c => c.Tag)
                .OfType<string>()
                .ToArray();

        public virtual void SetSyncPoint(double seek)
        {
        }

        /// <summary>
        /// Maps a timeline position to the component's asset id, the position within that component
        /// and the component's start time.
        /// </summary>
        public (string assetId, TimeSpan assetPosition, TimeSpan totalDuration) GetAssetAndPosition(TimeSpan position)
        {
            var (component, compPosition, componentStartTime) = _player.GetAssetAndPosition(position);
            return (component?.Tag as string, compPosition, componentStartTime);
        }
    }
}
