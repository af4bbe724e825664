/*
 * A view model for one angle of a multi-angle player. It wraps an IVideoPlayer passed in by the
 * caller and hands play, pause, seek, frame-skip and sync-point requests to the parent player
 * along with its PlayerIndex, so the parent drives the playback. Its playback commands are enabled
 * only while the parent has a selected asset and this angle is enabled. In side-by-side mode it
 * also tracks the layout rectangle the player reports and the overlay adjustments (horizontal and
 * vertical offset, zoom, opacity), and publishes them as tuples through ChangedPlayerWindow and
 * ChangedPlayerTopHeight. Outside side-by-side mode ChangedPlayerWindow and the overlay commands
 * stay null.
 */
using System;
using System.Reactive.Disposables;
using System.Reactive.Subjects;
using System.Reactive.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using ReactiveUI;
using Pelberia.Baseball.Video;
using Pelberia.Baseball.Video.Configuration;
using Pelberia.Common.Security;
using Pelberia.VideoPlayer.Core;
using IVideoPlayer = Pelberia.VideoPlayer.Core.IVideoPlayer;
using VideoQuality = Pelberia.Baseball.Video.VideoQuality;

#pragma warning disable CS0169
#pragma warning disable CS0414


namespace Pelberia.Baseball.VideoPlayer.Avalonia
{
    public class ChildVideoPlayer : VideoPlayerBase, IChildVideoPlayer
    {
        /// <summary>
        /// The parent coordinates playback for every angle; each playback method here forwards to
        /// it with PlayerIndex so the parent knows which angle asked.
        /// </summary>
        private readonly MultiAnglesVideoPlayerBase _parentPlayer;

        public int PlayerIndex { get; } = 0;

        private bool _isBusyIndicatorPlayerVisible;
        private double _videoLayoutLeft;
        private double _videoLayoutTop;
        private double _videoLayoutWidth;
        private double _videoLayoutHeight;


        /// <summary>
        /// Tuple order is left, top, width, height, horizontal offset, vertical offset; it is
        /// created only in side-by-side mode.
        /// </summary>
        public BehaviorSubject<Tuple<double, double, double, double, double, double>> ChangedPlayerWindow;
        /// <summary>
        /// Carries (top, height) of the video layout and starts at (0, 0), so a new subscriber gets
        /// a value at once.
        /// </summary>
        public BehaviorSubject<Tuple<double, double>> ChangedPlayerTopHeight;


        public ChildVideoPlayer(IVideoConfigurationProvider configuration, IAuthenticationService authenticationService,
            MultiAnglesVideoPlayerBase parentPlayer, IVideoPlayer player, int playerIndex) : base(configuration, authenticationService)
        {
            _player = player;
            // The lambda reads AccessToken each time it is called, so the player gets the token
            // current at that moment, not the one at construction.
            _player.RetrieveAuthenticationToken = () => AuthenticationService.AccessToken;
            _parentPlayer = parentPlayer;

            PlayerIndex = playerIndex;

            ChangedPlayerTopHeight = new BehaviorSubject<Tuple<double, double>>(Tuple.Create(0d, 0d));

            var isEnabled = this.WhenAnyValue(_ => _.IsEnabled);
            // CombineLatest emits only after both sources have produced a value, and the result is
            // true only when the parent has a selected asset and this angle is enabled.
            var isReadyToPlay = _parentPlayer
                .WhenAnyValue(_ => _.SelectedAsset, selector: sel => sel != null)
                .CombineLatest(isEnabled, (b1, b2) => b1 && b2);

            // The backward command negates the count, so a parameter of 5 becomes SkipFrames(-5).
            FramesBackwardCommand = ReactiveCommand.CreateFromTask<int>(count => SkipFrames(-count), isReadyToPlay);
            FramesForwardCommand = ReactiveCommand.CreateFromTask<int>(count => SkipFrames(count), isReadyToPlay);
            PlayCommand = ReactiveCommand.CreateFromTask(() => Play(), isReadyToPlay);
            PauseCommand = ReactiveCommand.CreateFromTask(Pause, isReadyToPlay);
            PlayPauseCommand = ReactiveCommand.CreateFromTask(TogglePlayPause, isReadyToPlay);

            InitVideoPlayer();

            // The stopwatch is computed once here: it shows only when the parent shows it and the
            // parent is not in side-by-side mode.
            IsStopwatchVisible = _parentPlayer.IsStopwatchVisible && !_parentPlayer.IsSideBySideMode;

            if (_parentPlayer.IsSideBySideMode)
            {
                // The layout values start as NaN until the player reports its first layout, and
                // both offsets start at 0.
                ChangedPlayerWindow = new BehaviorSubject<Tuple<double, double, double, double, double, double>>(
                    Tuple.Create(double.NaN, double.NaN, double.NaN, double.NaN, 0d, 0d));

                _player.VideoLayoutChanged += Player_VideoLayoutChanged;
                // Unhooks the handler when _playerDisposables is disposed, so the player does not
                // keep calling back into this instance.
                _playerDisposables.Add(
                    Disposable.Create(() => { _player.VideoLayoutChanged -= Player_VideoLayoutChanged; }));

                // The busy indicator is on while the player is opening or buffering.
                _playerDisposables.Add(_player?.WhenAnyValue(vm => vm.IsOpening, vm => vm.IsBuffering)
                    .Subscribe(a => IsBusyIndicatorPlayerVisible = a.Item1 || a.Item2));

                // Each offset change republishes the whole tuple, combining the latest layout with
                // the other offset's current value; WhenAnyValue also emits the initial value on
                // subscribe.
                this.WhenAnyValue(vm => vm.MoveToLeftOrRightOverlayVideo).Subscribe(a =>
                    {
                        ChangedPlayerWindow.OnNext(Tuple.Create(VideoLayoutLeft, VideoLayoutTop,
                            VideoLayoutWidth, VideoLayoutHeight, a, MoveToUpOrDownOverlayVideo));
                    }
                );
                this.WhenAnyValue(vm => vm.MoveToUpOrDownOverlayVideo).Subscribe(a =>
                    {
                        ChangedPlayerWindow.OnNext(Tuple.Create(VideoLayoutLeft, VideoLayoutTop,
                            VideoLayoutWidth, VideoLayoutHeight, MoveToLeftOrRightOverlayVideo, a));
                    }
                );

                // Move and opacity use the same gate as reset, so they are enabled only while some
                // overlay value differs from its default.
                ResetAllParamsOverlayPlayerCommand = ReactiveCommand.Create(ResetAllOverlayToDefault,
                    this.WhenAnyValue(vm => vm.CanExecuteResetAllOverlayCommand));
                LeftOrRightMoveVideoCommand = ReactiveCommand.Create<double>(LeftOrRightMoveVideo,
                    this.WhenAnyValue(vm => vm.CanExecuteResetAllOverlayCommand));
                UpOrDownMoveVideoCommand = ReactiveCommand.Create<double>(UpOrDownMoveVideo,
                    this.WhenAnyValue(vm => vm.CanExecuteResetAllOverlayCommand));
                // Both zoom commands call ZoomVideo; the sign of the parameter sets the direction.
                IncreaseVideoZoomCommand = ReactiveCommand.Create<double>(ZoomVideo,
                    this.WhenAnyValue(vm => vm.CanExecuteIncreaseZoomOverlayCommand));
                DecreaseVideoZoomCommand = ReactiveCommand.Create<double>(ZoomVideo,
                    this.WhenAnyValue(vm => vm.CanExecuteDecreaseZoomOverlayCommand));
                OpacityVideoCommand = ReactiveCommand.Create<Tuple<bool, double>>(OpacityVideo,
                    this.WhenAnyValue(vm => vm.CanExecuteResetAllOverlayCommand));

                // The CanExecute properties are computed and raise no notification of their own,
                // so any change to the four overlay values raises one by hand to make the
                // WhenAnyValue gates re-evaluate.
                this.WhenAnyValue(vm => vm.ZoomOverlayVideo, vm => vm.OpacityOverlayVideo,
                    vm => vm.MoveToLeftOrRightOverlayVideo,
                    vm => vm.MoveToUpOrDownOverlayVideo)
                    .Subscribe(a => this.RaisePropertyChanged("CanExecuteResetAllOverlayCommand"));
            }
        }

        /// <summary>
        /// The player comes in through the constructor, so this override creates nothing.
        /// </summary>
        protected override void CreateVideoPlayer(string cacheFolder, string downloadFolder)
        {
        }

        public bool IsBusyIndicatorPlayerVisible
        {
            get { return _isBusyIndicatorPlayerVisible; }
            set { this.RaiseAndSetIfChanged(ref _isBusyIndicatorPlayerVisible, value); }
        }

        public override ICommand FramesBackwardCommand { get; }

        public override ICommand FramesForwardCommand { get; }

        public override ICommand PlayCommand { get; }

        public override ICommand PlayPauseCommand { get; }

        public override ICommand PauseCommand { get; }


        public double VideoLayoutLeft
        {
            get => _videoLayoutLeft;
            set => this.RaiseAndSetIfChanged(ref _videoLayoutLeft, value);
        }

        public double VideoLayoutTop
        {
            get => _videoLayoutTop;
            set => this.RaiseAndSetIfChanged(ref _videoLayoutTop, value);
        }

        public double VideoLayoutWidth
        {
            get => _videoLayoutWidth;
            set => this.RaiseAndSetIfChanged(ref _videoLayoutWidth, value);
        }

        public double VideoLayoutHeight
        {
            get => _videoLayoutHeight;
            set => this.RaiseAndSetIfChanged(ref _videoLayoutHeight, value);
        }

        /// <summary>
        /// PreparePlay runs first, then the parent starts playback for this index; with no parent
        /// the returned task is already complete.
        /// </summary>
        public override Task Play(bool recordingStarted = false)
        {
            PreparePlay(recordingStarted);

            return _parentPlayer?.PlayByPlayer(PlayerIndex) ?? Task.CompletedTask;
        }

        public override Task Pause()
        {
            // Pause clears markers and playback rate first; PauseSilently skips that reset.
            ResetMarkersAndPlaybackRate();

            return _parentPlayer?.PauseByPlayer(PlayerIndex) ?? Task.CompletedTask;
        }

        public override Task PauseSilently()
        {
            return _parentPlayer?.PauseByPlayer(PlayerIndex) ?? Task.CompletedTask;
        }

        public override Task TogglePlayPause()
        {
            ResetMarkersAndPlaybackRate();

            if (_player is {IsPlaying: true})
            {
                return Pause();
            }

            // In side-by-side mode a stopped player within 100 ms of the end restarts from zero.
            // For example, with a duration of 60000 ms and a position of 59950 ms the gap is 50,
            // so it seeks to 0 and then plays.
            if (_parentPlayer.IsSideBySideMode && _player is {IsPlaying: false} &&
                Math.Abs(_player.Position.TotalMilliseconds - _player.Duration.TotalMilliseconds) <
                _zoomOverlayVideoDefault)
            {
                _player.SeekTo(TimeSpan.Zero);
            }

            return Play();
        }

        public override Task SkipFrames(int framesToSkip)
        {
            // Does nothing when there is no player or its position is negative.
            if (_player == null || _player.Position < TimeSpan.Zero)
                return Task.CompletedTask;
            ResetMarkersAndPlaybackRate();
            return _parentPlayer?.SkipFramesByPlayer(PlayerIndex, framesToSkip) ?? Task.CompletedTask;
        }

        public override void SeekTo(double percentagePosition, bool needsPause = false)
        {
            if (_player == null || _parentPlayer == null) return;

            ResetMarkersAndPlaybackRate();

            // percentagePosition is on a 0–100 scale. For example, 25 on a 60000 ms video gives
            // 15000 ms.
            var targetTimeMillseconds = _player.Duration.TotalMilliseconds * percentagePosition / _zoomOverlayVideoDefault;
            var targetTime = TimeSpan.FromMilliseconds(targetTimeMillseconds);
            if (_recordingInProgress)
            {
                // While recording, the seek target also becomes the recording's starting position.
                _initialPosition = targetTime;
            }

            _parentPlayer.SeekToByPlayer(PlayerIndex, targetTime, needsPause);
        }

        /// <summary>
        /// Stores the layout the player reports, then publishes both the full window tuple and the
        /// top/height pair from the updated values.
        /// </summary>
        private void Player_VideoLayoutChanged(double left, double top, double width, double height)
        {
            VideoLayoutLeft = left;
            VideoLayoutTop = top;
            VideoLayoutWidth = width;
            VideoLayoutHeight = height;

            ChangedPlayerWindow.OnNext(Tuple.Create(VideoLayoutLeft, VideoLayoutTop, VideoLayoutWidth, VideoLayoutHeight,
                MoveToLeftOrRightOverlayVideo, MoveToUpOrDownOverlayVideo));

            ChangedPlayerTopHeight.OnNext(Tuple.Create(VideoLayoutTop, VideoLayoutHeight));
        }


        public override bool IsStopwatchVisible { get; protected set; }

        // An angle's own controls (FullScreenVideoControls) read these from the player they show, as from the parent.
        public bool IsSideBySideMode => _parentPlayer.IsSideBySideMode;
        public bool AreVideoControlsEnabled => _parentPlayer.AreVideoControlsEnabled;

        protected override CachedSegmentsStatus GetCachedStatus()
        {
            // Returns null when the player has no HLS cache.
            return _player.HLSCache?.GetCachedStatus();
        }

        public override void SetSyncPoint(double seek)
        {
            // Acts only when the parent's state marks the sync point as visible for this index; a
            // null anywhere in the chain counts as not visible.
            if (_parentPlayer.State?.PlayerStates?[PlayerIndex]?.IsSyncPointVisible ?? false)
            {
                // Uses the same 0–100 scale as SeekTo and passes both the computed time and the
                // raw value to the parent.
                var targetTimeMillseconds = _player.Duration.TotalMilliseconds * seek / _zoomOverlayVideoDefault;
                var targetTime = TimeSpan.FromMilliseconds(targetTimeMillseconds);
                _parentPlayer.SetSyncPoint(PlayerIndex, targetTime, seek);
            }
        }

        public override Task ClosePlayer()
        {
            // The busy indicator and the overlay adjustments are reset before the base class
            // closes the player.
            IsBusyIndicatorPlayerVisible = false;
            ResetAllOverlayToDefault();
            return base.ClosePlayer();
        }

        #region OverlayExtraPlayPlayer

        /// <summary>
        /// Zoom is a percentage from 75 to 125 in steps of 1, with 100 as the default.
        /// </summary>
        private const double ZoomOverlayVideoMin = 75;
        private const double ZoomOverlayVideoMax = 125;
        private const double ZoomOverlayVideoStep = 1;

        /// <summary>
        /// Horizontal offset runs from 0 to 100 and vertical offset from -50 to 50; these bounds
        /// are public mutable fields, unlike the constant zoom and opacity bounds.
        /// </summary>
        public double MoveToLeftOrRightOverlayVideoMin = 0;
        public double MoveToLeftOrRightOverlayVideoMax = 100;
        private const double MoveToLeftOrRightOverlayVideoStep = 1;

        public double MoveToUpOrDownOverlayVideoMin = -50;
        public double MoveToUpOrDownOverlayVideoMax = 50;
        private const double MoveToUpOrDownOverlayVideoStep = 1;

        /// <summary>
        /// Opacity runs from 0 to 1 in steps of 0.05.
        /// </summary>
        private const double OpacityOverlayVideoMin = 0;
        private const double OpacityOverlayVideoMax = 1;
        private const double OpacityOverlayVideoStep = 0.05;

        private double _opacityOverlayVideo;
        /// <summary>
        /// The default can be changed through SetOpacityOverlayVideoDefault. The current opacity
        /// starts at the field default 0 until a reset or that call sets it.
        /// </summary>
        private double _opacityOverlayVideoDefault = 0.5;

        // Horizontal Move
        private const double _moveToLeftOrRightOverlayVideoDefault = 0;
        private double _moveToLeftOrRightOverlayVideo = _moveToLeftOrRightOverlayVideoDefault;

        // Vertical Move
        private const double _moveToUpOrDownOverlayVideoDefault = 0;
        private double _moveToUpOrDownOverlayVideo = _moveToUpOrDownOverlayVideoDefault;

        // Zoom
        private const double _zoomOverlayVideoDefault = 100;
        private double _zoomOverlayVideo = _zoomOverlayVideoDefault;

        public double OpacityOverlayVideo
        {
            get => _opacityOverlayVideo;
            set => this.RaiseAndSetIfChanged(ref _opacityOverlayVideo, value);
        }

        public double MoveToLeftOrRightOverlayVideo
        {
            get => _moveToLeftOrRightOverlayVideo;
            set => this.RaiseAndSetIfChanged(ref _moveToLeftOrRightOverlayVideo, value);
        }

        public double MoveToUpOrDownOverlayVideo
        {
            get => _moveToUpOrDownOverlayVideo;
            set => this.RaiseAndSetIfChanged(ref _moveToUpOrDownOverlayVideo, value);
        }

        public double ZoomOverlayVideo
        {
            get => _zoomOverlayVideo;
            set => this.RaiseAndSetIfChanged(ref _zoomOverlayVideo, value);
        }

        private ICommand _resetAllParamsOverlayPlayerCommand;

        public ICommand ResetAllParamsOverlayPlayerCommand
        {
            get => _resetAllParamsOverlayPlayerCommand;
            set => this.RaiseAndSetIfChanged(ref _resetAllParamsOverlayPlayerCommand, value);
        }

        private ICommand _leftOrRightMoveVideoCommand;

        public ICommand LeftOrRightMoveVideoCommand
        {
            get => _leftOrRightMoveVideoCommand;
            set => this.RaiseAndSetIfChanged(ref _leftOrRightMoveVideoCommand, value);
        }

        private ICommand _upOrDownMoveVideoCommand;

        public ICommand UpOrDownMoveVideoCommand
        {
            get => _upOrDownMoveVideoCommand;
            set => this.RaiseAndSetIfChanged(ref _upOrDownMoveVideoCommand, value);
        }


        private ICommand _increaseVideoZoomCommand;
        public ICommand IncreaseVideoZoomCommand
        {
            get => _increaseVideoZoomCommand;
            set => this.RaiseAndSetIfChanged(ref _increaseVideoZoomCommand, value);
        }

        private ICommand _decreaseVideoZoomCommand;
        public ICommand DecreaseVideoZoomCommand
        {
            get => _decreaseVideoZoomCommand;
            set => this.RaiseAndSetIfChanged(ref _decreaseVideoZoomCommand, value);
        }

        private ICommand _opacityVideoCommand;
        public ICommand OpacityVideoCommand
        {
            get => _opacityVideoCommand;
            set => this.RaiseAndSetIfChanged(ref _opacityVideoCommand, value);
        }

        /// <summary>
        /// True when any overlay value differs from its default, using exact floating-point
        /// comparison.
        /// </summary>
        private bool CanExecuteResetAllOverlayCommand => ZoomOverlayVideo != _zoomOverlayVideoDefault ||
                                                         OpacityOverlayVideo != _opacityOverlayVideoDefault ||
                                                         MoveToLeftOrRightOverlayVideo != _moveToLeftOrRightOverlayVideoDefault ||
                                                         MoveToUpOrDownOverlayVideo != _moveToUpOrDownOverlayVideoDefault;

        private bool CanExecuteIncreaseZoomOverlayCommand => ZoomOverlayVideo < ZoomOverlayVideoMax;
        private bool CanExecuteDecreaseZoomOverlayCommand => ZoomOverlayVideoMin < ZoomOverlayVideo;

        /// <summary>
        /// Every overlay value goes back to its default, and all three computed gates are raised so
        /// the bound commands refresh.
        /// </summary>
        private void ResetAllOverlayToDefault()
        {
            OpacityOverlayVideo = _opacityOverlayVideoDefault;
            ZoomOverlayVideo = _zoomOverlayVideoDefault;
            MoveToLeftOrRightOverlayVideo = _moveToLeftOrRightOverlayVideoDefault;
            MoveToUpOrDownOverlayVideo = _moveToUpOrDownOverlayVideoDefault;

            this.RaisePropertyChanged("CanExecuteResetAllOverlayCommand");
            this.RaisePropertyChanged("CanExecuteIncreaseZoomOverlayCommand");
            this.RaisePropertyChanged("CanExecuteDecreaseZoomOverlayCommand");
        }

        private void LeftOrRightMoveVideo(double step)
        {
            var newValue = MoveToLeftOrRightOverlayVideoStep * step;
            // Out-of-range moves are ignored rather than clamped. For example, at 99 a step of 2
            // would reach 101, so the value stays 99.
            if (MoveToLeftOrRightOverlayVideo + newValue >= MoveToLeftOrRightOverlayVideoMin &&
                MoveToLeftOrRightOverlayVideo + newValue <= MoveToLeftOrRightOverlayVideoMax)
                MoveToLeftOrRightOverlayVideo += newValue;
        }

        private void UpOrDownMoveVideo(double step)
        {
            var newValue = MoveToUpOrDownOverlayVideoStep * step;
            if (MoveToUpOrDownOverlayVideo + newValue >= MoveToUpOrDownOverlayVideoMin &&
                MoveToUpOrDownOverlayVideo + newValue <= MoveToUpOrDownOverlayVideoMax)
                MoveToUpOrDownOverlayVideo += newValue;
        }

        private void ZoomVideo(double step)
        {
            var newValue = ZoomOverlayVideoStep * step;
            // At 124 a step of +1 reaches 125 and is applied; a further +1 would reach 126 and is
            // ignored. Both zoom gates are raised afterwards so the buttons reflect the new
            // limits.
            if (ZoomOverlayVideo + newValue >= ZoomOverlayVideoMin && ZoomOverlayVideo + newValue <= ZoomOverlayVideoMax)
                ZoomOverlayVideo += newValue;

            this.RaisePropertyChanged("CanExecuteIncreaseZoomOverlayCommand");
            this.RaisePropertyChanged("CanExecuteDecreaseZoomOverlayCommand");
        }

        private void OpacityVideo(Tuple<bool, double> tuple)
        {
            // When Item1 is true, Item2 is an absolute opacity, applied only if it lies within
            // 0–1.
            if (tuple?.Item1 ?? false)
            {
                var newValue = tuple?.Item2 ?? _opacityOverlayVideoDefault;
                if (newValue >= OpacityOverlayVideoMin && newValue <= OpacityOverlayVideoMax)
                    OpacityOverlayVideo = newValue;
            }
            else
            {
                // Otherwise Item2 is a step count scaled by 0.05. For example, at 0.5 a value of
                // -2 gives 0.4. A null tuple falls through here with a count of 1 and adds 0.05.
                var delta = tuple?.Item2 ?? OpacityOverlayVideoMax;
                var newValue = OpacityOverlayVideoStep * delta;
                if (OpacityOverlayVideo + newValue >= OpacityOverlayVideoMin &&
                    OpacityOverlayVideo + newValue <= OpacityOverlayVideoMax)
                    OpacityOverlayVideo += newValue;
            }
        }

        public void SetOpacityOverlayVideoDefault(double opacityDefault)
        {
            _opacityOverlayVideoDefault = opacityDefault;

            // This writes the backing field directly and raises the notification by hand.
            _opacityOverlayVideo = _opacityOverlayVideoDefault;
            this.RaisePropertyChanged("OpacityOverlayVideo");
        }

        #endregion
    }
}
