/*
 * Adapts a playback bridge and a video player control to the player view-model contract. Loading,
 * content-relative position and duration, seeking, scrubbing, skipping and closing go through the
 * bridge. Playback state, size, rate, markers, volume and the player events come from the control.
 * The base class opens media by calling OpenMediaAsync, which turns the current request's settings
 * into a PlaybackConfiguration for the bridge.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Pelberia.Editor.Infrastructure.Events;
using Pelberia.Editor.Infrastructure.Interfaces;
using Pelberia.Editor.Model.Content.Interfaces;
using Pelberia.Editor.Model.Playback;
using Pelberia.Editor.Service.Playback;

namespace Pelberia.Editor.ViewModel.Media
{
    /// <summary>
    /// The host's video player: loads every content but slides through the playback bridge (which
    /// picks the provider that plays it) and drives the player control for everything else.
    /// </summary>
    public class VideoPlayerViewModel : PlayerBaseViewModel, IVideoPlayer
    {
        /// <summary>
        /// Supplies state, size, rate, events and markers, and carries out play, pause, replay,
        /// live preview, rate, volume and marker calls.
        /// </summary>
        private readonly IVideoPlayerControl _player;
        /// <summary>
        /// Handles loading, position, duration, seek, scrub, skip and close, so those values are
        /// measured against the loaded content.
        /// </summary>
        private readonly IPlaybackBridge _bridge;

        public VideoPlayerViewModel(IEventManager eventManager, IVideoPlayerControl player, IPlaybackBridge bridge)
            : base(eventManager)
        {
            _player = player;
            _bridge = bridge;
        }

        public override MediaState CurrentState => _player.CurrentState;
        public override MediaState RequestedState => _player.RequestedState;
        public override TimeSpan FrameStepDuration => _player.FrameStepDuration;

        /// <summary>
        /// Subscriptions are forwarded to the control, so handlers are stored on the control and
        /// not on this object. A handler added here must be removed here or on the control.
        /// </summary>
        public override event Action MediaOpened
        {
            add => _player.MediaOpened += value;
            remove => _player.MediaOpened -= value;
        }

        public override event Action MediaEnded
        {
            add => _player.MediaEnded += value;
            remove => _player.MediaEnded -= value;
        }

        public override event Action MediaEndedReverse
        {
            add => _player.MediaEndedReverse += value;
            remove => _player.MediaEndedReverse -= value;
        }

        public override event Action MediaFailed
        {
            add => _player.MediaFailed += value;
            remove => _player.MediaFailed -= value;
        }

        public override event Action DurationChanged
        {
            add => _player.DurationChanged += value;
            remove => _player.DurationChanged -= value;
        }

        public override event Action StateChanged
        {
            add => _player.StateChanged += value;
            remove => _player.StateChanged -= value;
        }

        public override event Action ActualSizeChanged
        {
            add => _player.ActualSizeChanged += value;
            remove => _player.ActualSizeChanged -= value;
        }

        public event Action PlaybackRateChanged
        {
            add => _player.PlaybackRateChanged += value;
            remove => _player.PlaybackRateChanged -= value;
        }

        public event Action<bool> Buffering
        {
            add => _player.Buffering += value;
            remove => _player.Buffering -= value;
        }

        public event Action<VideoTimelineMarker> MarkerHit
        {
            add => _player.MarkerHit += value;
            remove => _player.MarkerHit -= value;
        }

        /// <summary>
        /// Positions and durations are the bridge's: relative to the content's range.
        /// </summary>
        public override double Position
        {
            get => _bridge.Position;
            // Base-class writes are dropped, so Position always reads the bridge's current value.
            protected set { }
        }

        public override double Duration
        {
            get => _bridge.Duration;
            protected set { }
        }

        public override double AbsolutePosition => _bridge.GetAbsolutePosition();
        public override double AbsoluteDuration => _bridge.AbsoluteDuration;
        public override double Width => _player.Width;
        public override double Height => _player.Height;
        public override double PlaybackRate => _player.PlaybackRate;
        public override bool IsSeeking => _player.IsSeeking;
        public override bool IsLivePreviewActive => _player.IsLivePreviewActive;
        public override bool IsLivePreviewAvailable => _player.IsLivePreviewAvailable;
        public bool IsBuffering => _player.IsBuffering;

        public int? MaxVideoRenderedHeight
        {
            get => _player.MaxVideoRenderedHeight;
            set => _player.MaxVideoRenderedHeight = value;
        }

        /// <summary>
        /// Slides have a player of their own.
        /// </summary>
        public override bool CanHandle(IPlaybackContent contentType) => contentType is not ISlideResourceContent;

        /// <summary>
        /// Only AutoPlay, SeekMode and StartWithLivePreview are copied from the current request.
        /// The token goes to the bridge, so a cancelled open reaches the load.
        /// </summary>
        protected override Task OpenMediaAsync(CancellationToken token)
        {
            var configuration = new PlaybackConfiguration
            {
                AutoPlay = Current.AutoPlay,
                SeekMode = Current.SeekMode,
                StartWithLivePreview = Current.StartWithLivePreview
            };
            return _bridge.LoadAsync(Current.Content, configuration, token);
        }

        protected override Task PlayModel() => _player.Play();

        protected override Task PauseModel() => _player.Pause();

        /// <summary>
        /// Base handling runs first. The toggle then depends on CurrentState: Playing pauses, and
        /// Paused or any other state plays.
        /// </summary>
        public override void PlayPause()
        {
            base.PlayPause();
            // The returned task is discarded, so a failure in Play or Pause is not seen here.
            _ = CurrentState == MediaState.Playing ? _player.Pause() : _player.Play();
        }

        public override void Replay(bool requestPlay)
        {
            // The base class handles the replay request before the control replays, with the same
            // requestPlay flag.
            base.Replay(requestPlay);
            _player.Replay(requestPlay);
        }

        /// <summary>
        /// The bridge is closed only after the base close has finished.
        /// </summary>
        public override async Task Close()
        {
            await base.Close();
            await _bridge.Close();
        }

        public override void SetLivePreview(bool active) => _player.SetLivePreview(active);

        /// <summary>
        /// Seeks, scrubs and skips use the bridge, so positions and offsets share the frame of
        /// Position and Duration.
        /// </summary>
        public void SeekTo(double position) => _bridge.SeekTo(position);

        public void ScrubTo(double position) => _bridge.ScrubTo(position);

        public void Skip(double offsetInMilliseconds) => _bridge.SkipByMilliseconds(offsetInMilliseconds);

        public void SkipFrame(int offset) => _bridge.SkipByFrames(offset);

        public void ScrubFrame(int offset) => _bridge.ScrubByFrames(offset);

        /// <summary>
        /// Rate, volume and mute go straight to the control without passing through the bridge.
        /// </summary>
        public void SetRate(double rate) => _player.SetRate(rate);

        public void SetVolume(double volume) => _player.SetVolume(volume);

        public void SetIsMuted(bool isMuted) => _player.SetIsMuted(isMuted);

        /// <summary>
        /// Opens on the control directly, without the bridge or the configuration that
        /// OpenMediaAsync builds.
        /// </summary>
        public Task Open(PlaylistItem item, CancellationToken cancellationToken) => _player.Open(item, cancellationToken);

        public void SetMarker(VideoTimelineMarker marker) => _player.SetMarker(marker);

        public void ClearMarker(string id) => _player.ClearMarker(id);

        public IEnumerable<VideoTimelineMarker> GetMarkers() => _player.GetMarkers();
    }
}
