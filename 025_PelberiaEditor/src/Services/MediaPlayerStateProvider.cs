/*
 * Presents whichever media player the playback service marks as active as a single bindable state
 * object. OnPlayerChanged moves the event handlers to the new player at once, but assigns
 * ActivePlayer through the dispatcher. Once assigned, OnActivePlayerChanged rebuilds the Position
 * and live-preview properties from that player. Most player events are posted to the dispatcher,
 * where they raise change notifications for derived flags such as CanPlay and IsPlaying. Those
 * flags are computed on every read from the active player's state. IsMediaOpened follows media
 * opening, media failure and player switches.
 */
using System;
using Pelberia.Editor.Model.Playback;
using Pelberia.Editor.Services.Interfaces;
using Pelberia.Editor.Infrastructure.Interfaces;
using ReactiveUI;
using System.Reactive.Linq;
using System.Reactive.Subjects;

namespace Pelberia.Editor.Services
{
    public class MediaPlayerStateProvider : ReactiveObject, IMediaPlayerStateProvider
    {
        private readonly IMediaPlaybackService _playbackService;
        private readonly IDispatcher _dispatcher;

        public MediaPlayerStateProvider(IMediaPlaybackService playbackService, IDispatcher dispatcher)
        {
            _playbackService = playbackService;
            _dispatcher = dispatcher;
            _playbackService.ActivePlayer.Subscribe(OnPlayerChanged);
        }

        private IMediaPlayerControlState _activePlayer;
        protected IMediaPlayerControlState ActivePlayer
        {
            get => _activePlayer;
            set
            {
                // Assigning the same player again does nothing, so the property helpers are not
                // rebuilt.
                if (_activePlayer != value)
                {
                    _activePlayer = value;
                    // This is null when the player does not implement IStatefulPlayerControl, and
                    // then TryGetIsStatefulPause returns null.
                    _statefulActivePlayer = _activePlayer as IStatefulPlayerControl;
                    OnActivePlayerChanged();
                }
            }
        }

        private IStatefulPlayerControl _statefulActivePlayer;

        private bool _isMediaOpened;

        public bool IsMediaOpened
        {
            get => _isMediaOpened;
            set => this.RaiseAndSetIfChanged(ref _isMediaOpened, value);
        }

        public bool HasMedia => _activePlayer != null && _activePlayer.CurrentState != MediaState.None;

        public double Duration => _activePlayer?.Duration ?? 0;

        public TimeSpan FrameStepDuration => _activePlayer.FrameStepDuration;

        public bool? TryGetIsStatefulPause()
        {
            return _statefulActivePlayer?.IsStatefulPause();
        }

        private readonly Subject<double> _durationSubject = new Subject<double>();
        public IObservable<double> DurationObservable => _durationSubject.AsObservable();

        public event Action MediaOpened;
        public event Action MediaEnded;

        public event Action MediaEndedReverse;

        public event Action<VideoTimelineMarker> MarkerHit;

        private ObservableAsPropertyHelper<double> _position;
        /// <summary>
        /// Position reads 0 until a player has been assigned on the dispatcher.
        /// </summary>
        public double Position => _position?.Value ?? 0;

        private const double Tolerance = 200;
        /// <summary>
        /// Video players expose absolute values. For any other player, these fall back to Position
        /// and Duration.
        /// </summary>
        public double AbsolutePosition => (_activePlayer as IVideoPlayerControl)?.AbsolutePosition ?? Position;
        public double AbsoluteDuration => (_activePlayer as IVideoPlayerControl)?.AbsoluteDuration ?? Duration;
        public bool IsSeeking => _activePlayer?.IsSeeking ?? false;
        /// <summary>
        /// While media is open, an active live preview counts as playing even when the player's
        /// state is not Playing.
        /// </summary>
        public bool IsPlaying => _activePlayer != null && IsMediaOpened && (MediaState == MediaState.Playing || IsLivePreviewActive);

        private readonly MediaState[] CanPlayFromStates = { MediaState.Paused, MediaState.Stopped };
        /// <summary>
        /// The null check comes first because IsPlaybackEnded and CanPlayInOppositeDirection
        /// dereference the player. Playing is allowed only from Paused or Stopped.
        /// </summary>
        public bool CanPlay => _activePlayer != null && IsMediaOpened && (!IsPlaybackEnded || (IsPlaybackEnded && CanPlayInOppositeDirection)) && Array.Exists(CanPlayFromStates, s => s == MediaState);

        public bool CanPause => _activePlayer != null && IsMediaOpened && MediaState == MediaState.Playing;

        public double PlaybackRate => _activePlayer?.PlaybackRate ?? 1.0;

        public MediaState MediaState => _activePlayer?.CurrentState ?? MediaState.None;

        private ObservableAsPropertyHelper<bool> _isLivePreviewActive;
        public bool IsLivePreviewActive => _isLivePreviewActive?.Value ?? false;

        private ObservableAsPropertyHelper<bool> _isLivePreviewAvailable;
        public bool IsLivePreviewAvailable => _isLivePreviewAvailable?.Value ?? false;

        /// <summary>
        /// With no player, null &gt; 0 evaluates to false. A rate of zero also counts as not
        /// forward.
        /// </summary>
        internal bool IsForward => _activePlayer?.PlaybackRate > 0;
        /// <summary>
        /// Playback counts as ended within 50 of the end for the current direction. Forward, with
        /// Duration 10000 and Position 9960, the gap is 40 &lt; 50, so it has ended. In reverse, it
        /// has ended when Position is below 50.
        /// </summary>
        public bool IsPlaybackEnded
        {
            get
            {
                if (!IsForward)
                    return _activePlayer.Position < 50;
                else
                    return Math.Abs(_activePlayer.Duration - _activePlayer.Position) < 50;
            }
        }
        /// <summary>
        /// This checks the opposite end from IsPlaybackEnded: near 0 when going forward, near
        /// Duration in reverse. For example, going forward with Duration 10000 and Position 9980,
        /// this is false, so CanPlay is false.
        /// </summary>
        internal bool CanPlayInOppositeDirection
        {
            get
            {
                if (IsForward)
                    return _activePlayer.Position < 50;
                else
                    return Math.Abs(_activePlayer.Duration - _activePlayer.Position) < 50;
            }
        }

        /// <summary>
        /// This is the player whose events are hooked, and it is updated at once. ActivePlayer
        /// changes later on the dispatcher, so the two can differ in between.
        /// </summary>
        private IMediaPlayerControlState _attachedPlayer;

        private void OnPlayerChanged(IMediaPlayerControlState player)
        {
            // This compares against ActivePlayer, which lags behind _attachedPlayer until the
            // dispatcher runs.
            if (ActivePlayer == player)
                return;

            // Clearing this keeps CanPlay, CanPause and IsPlaying false until the new player
            // reports MediaOpened.
            IsMediaOpened = false;

            if (_attachedPlayer != null && _attachedPlayer != player)
                DetachEvents(_attachedPlayer);
            AttachEvents(player);
            _attachedPlayer = player;

            // Until this posted assignment runs, the derived properties still read the previous
            // player.
            _dispatcher.BeginInvoke(() => ActivePlayer = player);
        }

        private void DetachEvents(IMediaPlayerControlState player)
        {
            player.MediaOpened -= OnMediaOpened;
            player.MediaEnded -= OnMediaEnded;
            player.MediaEndedReverse -= OnMediaEndedReverse;
            player.MediaFailed -= OnMediaFailed;
            player.StateChanged -= OnStateChanged;
            player.DurationChanged -= OnDurationChanged;

            // Marker and rate events exist only on players that implement these extra interfaces.
            if (player is IMediaPlayerMarkerControl markerControl)
                markerControl.MarkerHit -= OnMarkerHit;

            if (player is IMediaPlayerRateControl rateControl)
                rateControl.PlaybackRateChanged -= OnPlaybackRateChanged;
        }

        private void AttachEvents(IMediaPlayerControlState player)
        {
            // Removing before adding keeps a player seen twice from getting duplicate handlers;
            // OnPlayerChanged detaches the previous player's.
            player.MediaOpened -= OnMediaOpened;
            player.MediaOpened += OnMediaOpened;

            player.MediaEnded -= OnMediaEnded;
            player.MediaEnded += OnMediaEnded;

            player.MediaEndedReverse -= OnMediaEndedReverse;
            player.MediaEndedReverse += OnMediaEndedReverse;

            player.MediaFailed -= OnMediaFailed;
            player.MediaFailed += OnMediaFailed;

            player.StateChanged -= OnStateChanged;
            player.StateChanged += OnStateChanged;

            player.DurationChanged -= OnDurationChanged;
            player.DurationChanged += OnDurationChanged;

            if (player is IMediaPlayerMarkerControl markerControl)
            {
                markerControl.MarkerHit -= OnMarkerHit;
                markerControl.MarkerHit += OnMarkerHit;
            }

            if (player is IMediaPlayerRateControl rateControl)
            {
                rateControl.PlaybackRateChanged -= OnPlaybackRateChanged;
                rateControl.PlaybackRateChanged += OnPlaybackRateChanged;
            }
        }

        private void OnActivePlayerChanged()
        {
            // The old helpers are disposed so that the previous player's values stop feeding these
            // properties.
            _position?.Dispose();
            _isLivePreviewActive?.Dispose();
            _isLivePreviewAvailable?.Dispose();

            _position = _activePlayer
                .WhenAnyValue(p => p.Position)
                .ToProperty(this, s => s.Position);
            // Position is announced explicitly so that bindings refresh as soon as the helper is
            // swapped.
            this.RaisePropertyChanged(nameof(Position));

            _isLivePreviewActive = _activePlayer
                .WhenAnyValue(p => p.IsLivePreviewActive)
                .ToProperty(this, s => s.IsLivePreviewActive);
            _isLivePreviewAvailable = _activePlayer
                .WhenAnyValue(p => p.IsLivePreviewAvailable)
                .ToProperty(this, s => s.IsLivePreviewAvailable);
        }

        private void OnStateChanged()
        {
            // Notifications are posted through the dispatcher instead of being raised inside the
            // player's callback.
            _dispatcher.BeginInvoke(() =>
            {
                this.RaisePropertyChanged(nameof(MediaState), nameof(CanPlay), nameof(CanPause), nameof(IsSeeking),
                    nameof(IsPlaying));
            });
        }

        private void OnPlaybackRateChanged()
        {
            _dispatcher.BeginInvoke(() =>
            {
                this.RaisePropertyChanged(nameof(PlaybackRate), nameof(IsPlaying), nameof(CanPlay));
            });
        }

        /// <summary>
        /// Marker hits are forwarded on the calling thread, without going through the dispatcher.
        /// </summary>
        private void OnMarkerHit(VideoTimelineMarker marker) => MarkerHit?.Invoke(marker);

        private void OnDurationChanged()
        {
            _dispatcher.BeginInvoke(() =>
            {
                this.RaisePropertyChanged(nameof(Duration), nameof(CanPlay), nameof(CanPause));
                // This emits the Duration read when the posted action runs, which is 0 if no
                // player is active at that point.
                _durationSubject.OnNext(Duration);
            });
        }

        private void OnMediaOpened()
        {
            _dispatcher.BeginInvoke(() =>
            {
                // IsMediaOpened is set first, so the re-read flags and the MediaOpened handlers
                // both see the media as open.
                IsMediaOpened = true;
                this.RaisePropertyChanged(nameof(MediaState), nameof(CanPlay), nameof(CanPause), nameof(IsSeeking),
                    nameof(IsPlaying), nameof(PlaybackRate));
                MediaOpened?.Invoke();
            });
        }

        private void OnMediaEnded()
        {
            _dispatcher.BeginInvoke(() =>
            {
                this.RaisePropertyChanged(nameof(MediaState), nameof(CanPlay), nameof(CanPause), nameof(IsSeeking),
                    nameof(IsPlaying));
            });
            // MediaEnded fires at once, before the posted notifications run, so its handlers may
            // still read the earlier notified state.
            MediaEnded?.Invoke();
        }

        private void OnMediaEndedReverse()
        {
            _dispatcher.BeginInvoke(() =>
            {
                this.RaisePropertyChanged(nameof(MediaState), nameof(CanPlay), nameof(CanPause), nameof(IsSeeking),
                    nameof(IsPlaying));
            });
            // Like MediaEnded, this fires before the posted notifications run.
            MediaEndedReverse?.Invoke();
        }

        private void OnMediaFailed()
        {
            _dispatcher.BeginInvoke(() =>
            {
                // Clearing this makes CanPlay, CanPause and IsPlaying false until the player opens
                // media again.
                IsMediaOpened = false;
                this.RaisePropertyChanged(nameof(MediaState), nameof(CanPlay), nameof(CanPause), nameof(IsSeeking),
                    nameof(IsPlaying));
            });
        }
    }
}
