/*
 * Adapts a video player to the editor's player control. Positions and durations come out in
 * milliseconds, and the player's states and markers are mapped to the editor's types. Player
 * events are raised again on the UI thread through Raise. Play, Pause, Open and Close also record
 * RequestedState, the state the editor last asked for, which can differ from CurrentState while
 * the player catches up. Open turns an editor playlist item into the player's one-item playlist.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

using Pelberia.Editor.Infrastructure.Events;
using Pelberia.Editor.Infrastructure.Interfaces;
using Pelberia.Editor.Model.Playback;
using Pelberia.Editor.Services.Interfaces;
using Pelberia.VideoPlayer.Core;

using CorePlaylistItem = Pelberia.VideoPlayer.Core.PlaylistItem;
using PlaylistItem = Pelberia.Editor.Model.Playback.PlaylistItem;

namespace Pelberia.Editor.Infrastructure
{
    /// <summary>
    /// The editor's player control over a video player: positions in milliseconds, the editor's
    /// media states and markers, and the player's events raised on the UI thread. An HLS item is
    /// played from the delivery host as &lt;host&gt;/&lt;asset id&gt;/hls/master.m3u8.
    /// </summary>
    public class FFMEVideoPlayerAdapter : IVideoPlayerControl
    {
        private readonly IVideoPlayer _player;
        private readonly IEventManager _eventManager;
        private readonly IAppConfigurationService _appConfiguration;
        private readonly IDispatcher _dispatcher;

        public FFMEVideoPlayerAdapter(IVideoPlayer player, IEventManager eventManager, IAppConfigurationService appConfiguration, IDispatcher dispatcher)
        {
            _player = player;
            _eventManager = eventManager;
            _appConfiguration = appConfiguration;
            _dispatcher = dispatcher;

            // Each handler drops the player's arguments, except the marker, and forwards through
            // Raise, so editor handlers run on the UI thread whichever thread the player uses.
            _player.MediaOpened += _ => Raise(() => MediaOpened?.Invoke());
            _player.MediaFailed += (_, _, _) => Raise(() => MediaFailed?.Invoke());
            _player.MediaEnded += _ => Raise(() => MediaEnded?.Invoke());
            _player.MediaEndedReverse += _ => Raise(() => MediaEndedReverse?.Invoke());
            _player.StateChanged += (_, _) => Raise(() => StateChanged?.Invoke());
            // A layout change is reported without its values; Width and Height give the new size.
            _player.VideoLayoutChanged += (_, _, _, _) => Raise(() => ActualSizeChanged?.Invoke());
            _player.MarkerHit += (_, marker) => Raise(() => MarkerHit?.Invoke(ToTimelineMarker(marker)));
            // Duration, rate and buffering changes arrive as property changes and become events in
            // OnPlayerPropertyChanged.
            _player.PropertyChanged += OnPlayerPropertyChanged;
        }

        /// <summary>
        /// Each TimeSpan is read as fractional milliseconds, so 1.5 seconds reads as 1500.0.
        /// </summary>
        public double AbsolutePosition => _player.TotalPosition.TotalMilliseconds;
        public double Position => _player.Position.TotalMilliseconds;
        public double Duration => _player.Duration.TotalMilliseconds;
        public double AbsoluteDuration => _player.TotalDuration.TotalMilliseconds;
        /// <summary>
        /// RequestedState changes only through this adapter's Play, Pause, Open and Close, and
        /// stays None until the first of these is called.
        /// </summary>
        public MediaState CurrentState => ToMediaState(_player.State);
        public MediaState RequestedState { get; private set; } = MediaState.None;
        public bool IsSeeking => _player.IsSeeking;
        public TimeSpan FrameStepDuration => _player.FrameStepDuration;
        public double Width => _player.VideoViewWidth;
        public double Height => _player.VideoViewHeight;
        public double PlaybackRate => _player.PlaybackRate;
        public bool IsLivePreviewActive => _player.IsLivePreviewActive;
        public bool IsLivePreviewAvailable => _player.IsLivePreviewAvailable;
        public bool IsBuffering => _player.IsBuffering;

        public int? MaxVideoRenderedHeight
        {
            get => _player.MaxVideoRenderedHeight;
            set => _player.MaxVideoRenderedHeight = value;
        }

        public event Action MediaOpened;
        public event Action MediaEnded;
        public event Action MediaEndedReverse;
        public event Action MediaFailed;
        public event Action StateChanged;
        public event Action DurationChanged;
        public event Action ActualSizeChanged;
        public event Action PlaybackRateChanged;
        public event Action<bool> Buffering;
        public event Action<VideoTimelineMarker> MarkerHit;

        public Task Play()
        {
            // The request is recorded before the player is called, so it holds even while the
            // player's task is pending or if it fails.
            RequestedState = MediaState.Playing;
            return _player.Play();
        }

        public Task Pause()
        {
            RequestedState = MediaState.Paused;
            return _player.Pause();
        }

        public void Replay(bool requestPlay)
        {
            // The seek to the start happens either way; without requestPlay, RequestedState is
            // left unchanged.
            _player.SeekTo(TimeSpan.Zero);
            if (requestPlay)
                Play();
        }

        public void SeekTo(double position) => _player.SeekTo(TimeSpan.FromMilliseconds(position));

        /// <summary>
        /// Unlike SeekTo, this seek lets the player abort reads that are already in progress.
        /// </summary>
        public void ScrubTo(double position) => _player.SeekTo(TimeSpan.FromMilliseconds(position), canAbortReads: true);

        public void Skip(double offsetInMilliseconds) => _player.SeekBy(TimeSpan.FromMilliseconds(offsetInMilliseconds));

        public void SkipFrame(int offset) => _player.SkipFrames(offset);

        public void ScrubFrame(int offset) => _player.SkipFrames(offset, canAbortReads: true);

        public void SetRate(double rate)
        {
            _player.PlaybackRate = rate;
        }

        public void SetVolume(double volume) => _player.Volume = volume;

        public void SetIsMuted(bool isMuted) => _player.IsMuted = isMuted;

        public void SetLivePreview(bool active) => _player.SetLivePreview(active);

        /// <summary>
        /// The editor marker's Type becomes the player's Id, so ClearMarker takes that same string.
        /// Any direction other than Forward or Backwards becomes Both.
        /// </summary>
        public void SetMarker(VideoTimelineMarker marker) => _player.SetMarker(new VideoPlayerTimeMarker
        {
            Id = marker.Type,
            Time = marker.Time,
            IsActive = marker.IsActive,
            PauseWhenHit = marker.PauseWhenHit,
            Direction = marker.Direction switch
            {
                VideoTimelineMarkerDirection.Forward => VideoPlayerTimeMarkerDirection.Forward,
                VideoTimelineMarkerDirection.Backwards => VideoPlayerTimeMarkerDirection.Backwards,
                _ => VideoPlayerTimeMarkerDirection.Both
            }
        });

        public void ClearMarker(string id) => _player.ClearMarker(id);

        public IEnumerable<VideoTimelineMarker> GetMarkers() => _player.Markers.Select(ToTimelineMarker).ToList();

        /// <summary>
        /// Loads the item as a one-item playlist, at its initial position and with its range and
        /// quality; the task ends when the player has loaded it (opened or failed).
        /// </summary>
        public Task Open(PlaylistItem item, CancellationToken cancellationToken)
        {
            // Only UriPlaylistItem and HlsPlaylistItem supply an address, and only they can start
            // with live preview; any other item loads with a null Uri. For HLS the path is
            // resolved against the host as a base URI: a base path /media/ gives
            // /media/42/hls/master.m3u8 for asset 42, but /media, without the slash, gives
            // /42/hls/master.m3u8. Any quality other than Low or High loads as Medium.
            var coreItem = new CorePlaylistItem
            {
                Uri = item switch
                {
                    UriPlaylistItem uriItem => uriItem.Uri,
                    HlsPlaylistItem hlsItem => new Uri(new Uri(_appConfiguration.VideoDeliveryHost), $"{hlsItem.AssetId}/hls/master.m3u8").AbsoluteUri,
                    _ => null
                },
                AutoPlay = item.AutoPlay,
                LoadAudio = item.LoadAudio,
                PreferredQuality = item.VideoQuality switch
                {
                    Model.EditorVideoQuality.Low => VideoQuality.Low,
                    Model.EditorVideoQuality.High => VideoQuality.High,
                    _ => VideoQuality.Medium
                },
                StartWithLivePreview = item is UriPlaylistItem { StartWithLivePreview: true } or HlsPlaylistItem { StartWithLivePreview: true },
                VideoTimelineComponents = item.RangeStartTime == null && item.RangeEndTime == null
                    ? null
                    : new List<VideoTimelineComponent>()
            };
            // One timeline component, with the same address, is added only when at least one end
            // of the range is set; the other end may still be null.
            if (coreItem.VideoTimelineComponents != null)
                coreItem.VideoTimelineComponents.Add(new VideoTimelineComponent
                {
                    Uri = coreItem.Uri,
                    RangeStartTime = item.RangeStartTime,
                    RangeEndTime = item.RangeEndTime
                });

            // Cancellation is checked once, after the item is built and before any state changes;
            // the token is not passed on to the load.
            cancellationToken.ThrowIfCancellationRequested();
            // Any AutoPlay value other than true is recorded as Paused.
            RequestedState = item.AutoPlay == true ? MediaState.Playing : MediaState.Paused;
            return _player.LoadPlaylist(new[] { coreItem }, true, coreItem, item.InitialPosition, item.AutoPlay);
        }

        public Task Close()
        {
            RequestedState = MediaState.Closed;
            return _player.Close();
        }

        private void OnPlayerPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                case nameof(IVideoPlayer.Duration):
                    Raise(() => DurationChanged?.Invoke());
                    break;
                case nameof(IVideoPlayer.PlaybackRate):
                    Raise(() => PlaybackRateChanged?.Invoke());
                    break;
                case nameof(IVideoPlayer.IsBuffering):
                    // The value is read now rather than when the queued action runs, so each
                    // Buffering event carries the state of its own change even if the state flips
                    // again before the UI thread gets to it.
                    var isBuffering = _player.IsBuffering;
                    Raise(() => Buffering?.Invoke(isBuffering));
                    break;
            }
        }

        private void Raise(Action action)
        {
            // On the UI thread the event fires at once, inside the player's call; from any other
            // thread it is queued and fires later.
            if (_dispatcher.CheckAccess())
                action();
            else
                _dispatcher.BeginInvoke(action);
        }

        private static VideoTimelineMarker ToTimelineMarker(VideoPlayerTimeMarker marker) => new VideoTimelineMarker
        {
            Type = marker.Id,
            Time = marker.Time,
            IsActive = marker.IsActive,
            PauseWhenHit = marker.PauseWhenHit,
            Direction = marker.Direction switch
            {
                VideoPlayerTimeMarkerDirection.Forward => VideoTimelineMarkerDirection.Forward,
                VideoPlayerTimeMarkerDirection.Backwards => VideoTimelineMarkerDirection.Backwards,
                _ => VideoTimelineMarkerDirection.Both
            }
        };

        /// <summary>
        /// Preparing maps to Opening, and Error and any unlisted state map to Closed.
        /// </summary>
        private static MediaState ToMediaState(VideoState state) => state switch
        {
            VideoState.Playing => MediaState.Playing,
            VideoState.Paused => MediaState.Paused,
            VideoState.Ready => MediaState.Ready,
            VideoState.Preparing => MediaState.Opening,
            VideoState.Stopped => MediaState.Stopped,
            VideoState.Error => MediaState.Closed,
            _ => MediaState.Closed
        };
    }
}
