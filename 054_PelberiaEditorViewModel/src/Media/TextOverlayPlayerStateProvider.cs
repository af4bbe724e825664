/*
 * Adapts the editor's media player for text overlay controls. Player and control state are
 * mirrored into reactive properties, and every command is published as a MediaPlayerActionEvent
 * through the event manager instead of being called on the player. A command takes effect only
 * once a subscriber to that event handles it. Auto-pause marker hits are filtered from the
 * player's marker stream and re-raised with the marker's type.
 */
using Pelberia.Client.Controls.TextOverlay.ViewModels;
using Pelberia.Editor.Infrastructure.Events;
using Pelberia.Editor.Model.Events;
using Pelberia.Editor.Model.Playback;
using Pelberia.Editor.Services.Interfaces;
using ReactiveUI;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Linq;

namespace Pelberia.Editor.ViewModel.Media
{
    public class TextOverlayPlayerStateProvider : ReactiveObject, ITextOverlayMediaPlayer
    {
        private readonly IEventManager _eventManager;
        private readonly IMediaPlayerStateProvider _mediaPlayerStateProvider;

        /// <summary>
        /// Each helper keeps the latest value of a WhenAnyValue stream, which emits the current
        /// value on subscription. These properties are therefore filled when the constructor ends,
        /// and later changes raise change notifications on this object.
        /// </summary>
        private readonly ObservableAsPropertyHelper<double> _duration;
        private readonly ObservableAsPropertyHelper<double> _position;
        private readonly ObservableAsPropertyHelper<double> _playbackRate;
        private readonly ObservableAsPropertyHelper<bool> _isPlaying;
        private readonly ObservableAsPropertyHelper<bool> _isPaused;
        private readonly ObservableAsPropertyHelper<bool> _hasContent;
        private readonly ObservableAsPropertyHelper<bool> _canTextOverlay;

        public double Duration => _duration.Value;
        public double Position => _position.Value;
        public double AbsolutePosition => _mediaPlayerStateProvider.AbsolutePosition;
        public bool IsPlaying => _isPlaying.Value;
        public bool IsPaused => _isPaused.Value;
        /// <summary>
        /// Handlers are attached to the underlying provider's event, so this object never raises
        /// MediaOpened itself.
        /// </summary>
        public event Action MediaOpened
        {
            add => _mediaPlayerStateProvider.MediaOpened += value;
            remove => _mediaPlayerStateProvider.MediaOpened -= value;
        }
        public double PlaybackRate => _playbackRate.Value;
        public TimeSpan FrameStepDuration => _mediaPlayerStateProvider.FrameStepDuration;
        public bool HasContent => _hasContent.Value;
        public bool CanTextOverlay => _canTextOverlay.Value;
        public event Action<string> AutoPauseMarkerHit;

        public TextOverlayPlayerStateProvider(
            IMediaPlayerStateProvider mediaPlayerStateProvider,
            IMediaControlStateProvider stateProvider,
            IEventManager eventManager)
        {
            _mediaPlayerStateProvider = mediaPlayerStateProvider ?? throw new ArgumentNullException(nameof(mediaPlayerStateProvider));
            _eventManager = eventManager ?? throw new ArgumentNullException(nameof(eventManager));

            // HasContent follows the control state's CanUseBasicControls flag, not a check on the
            // loaded media.
            _hasContent = stateProvider
                .WhenAnyValue(m => m.CanUseBasicControls)
                .ToProperty(this, t => t.HasContent);
            _duration = mediaPlayerStateProvider
                .WhenAnyValue(m => m.Duration)
                .ToProperty(this, t => t.Duration);
            _position = mediaPlayerStateProvider
                .WhenAnyValue(m => m.Position)
                .ToProperty(this, t => t.Position);
            _playbackRate = mediaPlayerStateProvider
                .WhenAnyValue(m => m.PlaybackRate)
                .ToProperty(this, t => t.PlaybackRate);
            // Only the Paused state maps to true. IsPaused and IsPlaying are read from different
            // provider members, and this class does not keep them in step.
            _isPaused = mediaPlayerStateProvider
                .WhenAnyValue(m => m.MediaState)
                .Select(state => state == MediaState.Paused)
                .ToProperty(this, t => t.IsPaused);
            _isPlaying = mediaPlayerStateProvider
                .WhenAnyValue(m => m.IsPlaying)
                .ToProperty(this, t => t.IsPlaying);
            _canTextOverlay = stateProvider
                .WhenAnyValue(s => s.CanTextOverlay)
                .ToProperty(this, t => t.CanTextOverlay);

            // Markers whose IsAutoPauseMarker is false are dropped, and only the marker's Type
            // string is forwarded. Nothing happens when no one has subscribed.
            _mediaPlayerStateProvider.MarkerHit += marker =>
            {
                if (marker.IsAutoPauseMarker)
                {
                    AutoPauseMarkerHit?.Invoke(marker.Type);
                }
            };
        }

        public void Play()
        {
            _eventManager.GetEvent<MediaPlayerActionEvent>().Publish(MediaPlayerActionEvent.Play);
        }

        public void Pause()
        {
            // Pause sends the PauseByUser payload, which is a different payload from the stateful
            // pauses below.
            _eventManager.GetEvent<MediaPlayerActionEvent>().Publish(MediaPlayerActionEvent.PauseByUser);
        }

        public void EnterStatefulPause(string sourceId)
        {
            // The caller's sourceId travels inside the payload, and how pauses from several
            // sources combine is left to the event's handler.
            _eventManager.GetEvent<MediaPlayerActionEvent>().Publish(MediaPlayerActionEvent.EnterStatefulPause(sourceId));
        }

        public void ExitStatefulPause(string sourceId)
        {
            _eventManager.GetEvent<MediaPlayerActionEvent>().Publish(MediaPlayerActionEvent.ExitStatefulPause(sourceId));
        }

        public void SetPlaybackRate(double rate)
        {
            // The rate is passed through unchecked, so any range check has to happen where the
            // event is handled.
            _eventManager.GetEvent<MediaPlayerActionEvent>().Publish(new MediaPlayerRateActionEventArgs(rate));
        }

        public void SetAutoPauseMarkers(IEnumerable<AutoPauseMarkerPosition> markers)
        {
            _eventManager.GetEvent<MediaPlayerActionEvent>().Publish(MediaPlayerActionEvent.SetAutoPauseMarkers(markers));
        }
    }
}
