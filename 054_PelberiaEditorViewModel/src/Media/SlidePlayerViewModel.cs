/*
 * Plays a slide as a clock rather than a decoded stream. OpenMediaAsync reads the slide's image
 * path and duration, then either starts playing or rests paused. PlayModel starts a timer on the
 * scheduler whose ticks feed Advance, which moves Position, reports markers and pauses at the end.
 * Seeking and rate changes stop the timer and start it again so that it counts from the new
 * position. The timer handle, position, rate and markers are the state these methods share.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Concurrency;
using System.Reactive.Linq;
using System.Threading;
using System.Threading.Tasks;
using ReactiveUI;
using Pelberia.Editor.Infrastructure.Events;
using Pelberia.Editor.Model.Content.Interfaces;
using Pelberia.Editor.Model.Playback;

namespace Pelberia.Editor.ViewModel.Media
{
    /// <summary>
    /// The host's slide player: shows the slide's image for the slide's duration. Playing runs a
    /// clock over that duration (in milliseconds, at the playback rate); markers on the way are
    /// reported, and a marker that pauses when hit pauses the clock.
    /// </summary>
    public class SlidePlayerViewModel : PlayerBaseViewModel<ISlideResourceContent>, ISlidePlayer
    {
        /// <summary>
        /// The period of the playing clock, also used as the frame step. 40 ms gives 25 updates a
        /// second.
        /// </summary>
        private static readonly TimeSpan Tick = TimeSpan.FromMilliseconds(40);

        /// <summary>
        /// Supplies both the timer and the clock reading (Now), so a scheduler passed to the second
        /// constructor drives playback entirely.
        /// </summary>
        private readonly IScheduler _scheduler;
        private readonly List<VideoTimelineMarker> _markers = new();
        /// <summary>
        /// The running timer's subscription; null while not playing.
        /// </summary>
        private IDisposable? _clock;
        private MediaState _state = MediaState.Closed;
        private double _position;
        private double _duration;
        /// <summary>
        /// NaN until the view reports the image size through SetContentSize.
        /// </summary>
        private double _width = double.NaN;
        private double _height = double.NaN;
        private double _playbackRate = 1;
        private string? _imagePath;

        public SlidePlayerViewModel(IEventManager eventManager)
            : this(eventManager, DefaultScheduler.Instance)
        {
        }

        public SlidePlayerViewModel(IEventManager eventManager, IScheduler scheduler)
            : base(eventManager)
        {
            _scheduler = scheduler;
        }

        public override event Action? MediaOpened;
        public override event Action? MediaEnded;
        public override event Action? MediaEndedReverse;
        public override event Action? MediaFailed;
        public override event Action? DurationChanged;
        public override event Action? StateChanged;
        public override event Action? ActualSizeChanged;
        public event Action? PlaybackRateChanged;
        public event Action<VideoTimelineMarker>? MarkerHit;

        /// <summary>
        /// The local file of the slide's image; null while no slide, or a slide without image, is
        /// loaded.
        /// </summary>
        public string? ImagePath
        {
            get => _imagePath;
            private set => this.RaiseAndSetIfChanged(ref _imagePath, value);
        }

        /// <summary>
        /// StateChanged is raised only when the state actually changes.
        /// </summary>
        public override MediaState CurrentState
        {
            get => _state;
            protected set
            {
                if (_state == value)
                    return;
                _state = value;
                StateChanged?.Invoke();
            }
        }

        public override double Position
        {
            get => _position;
            protected set => this.RaiseAndSetIfChanged(ref _position, value);
        }

        public override double Duration
        {
            get => _duration;
            protected set => this.RaiseAndSetIfChanged(ref _duration, value);
        }

        public override double AbsolutePosition => Position;
        public override double AbsoluteDuration => Duration;
        public override double Width => _width;
        public override double Height => _height;
        public override double PlaybackRate => _playbackRate;
        public override TimeSpan FrameStepDuration => Tick;
        public override bool IsSeeking => false;
        public override bool IsLivePreviewActive => false;
        public override bool IsLivePreviewAvailable => false;

        public override bool CanHandle(IPlaybackContent contentType) => contentType is ISlideResourceContent;

        /// <summary>
        /// The view reports the size of the image it shows.
        /// </summary>
        public void SetContentSize(double width, double height)
        {
            _width = width;
            _height = height;
            ActualSizeChanged?.Invoke();
        }

        protected override Task OpenMediaAsync(CancellationToken token)
        {
            StopClock();
            token.ThrowIfCancellationRequested();

            var slide = Content;
            if (slide is null)
            {
                CurrentState = MediaState.Closed;
                MediaFailed?.Invoke();
                return Task.CompletedTask;
            }

            // A slide without an image leaves the path null.
            ImagePath = slide.HasImage ? slide.GetCachePath() : null;
            Position = 0;
            // A slide with no duration gets 0. Playing it then starts the clock, and the first
            // tick clamps to 0, reaches the end, pauses and raises MediaEnded.
            Duration = slide.Duration ?? 0;
            DurationChanged?.Invoke();
            CurrentState = MediaState.Ready;
            MediaOpened?.Invoke();

            // AutoPlay, when set, decides. Otherwise the seek mode's RequestPlay decides. With
            // neither set, the slide opens paused.
            if (Current.AutoPlay ?? Current.SeekMode?.RequestPlay ?? false)
            {
                return PlayModel();
            }

            CurrentState = MediaState.Paused;
            return Task.CompletedTask;
        }

        protected override Task PlayModel()
        {
            if (Content is null)
                return Task.CompletedTask;

            // Playing from the end starts again at 0.
            if (Position >= Duration)
                Position = 0;

            StopClock();
            // Each tick computes the position from elapsed scheduler time, not by adding Tick, so
            // late ticks don't drift. For example, starting at 1000 ms at rate 1.5, a tick 120 ms
            // later gives 1180.
            var startPosition = Position;
            var startTime = _scheduler.Now;
            _clock = Observable.Interval(Tick, _scheduler)
                .Subscribe(_ => Advance(startPosition + (_scheduler.Now - startTime).TotalMilliseconds * _playbackRate));
            CurrentState = MediaState.Playing;
            return Task.CompletedTask;
        }

        protected override Task PauseModel()
        {
            StopClock();
            if (Content is not null)
                CurrentState = MediaState.Paused;
            return Task.CompletedTask;
        }

        public override void PlayPause()
        {
            base.PlayPause();
            // The base class handles PlayPause first; then this toggles on the state it leaves
            // behind.
            _ = CurrentState == MediaState.Playing ? PauseModel() : PlayModel();
        }

        public override void Replay(bool requestPlay)
        {
            base.Replay(requestPlay);
            StopClock();
            Position = 0;
            _ = requestPlay ? PlayModel() : PauseModel();
        }

        /// <summary>
        /// The clock stops before the base close, so no tick can move the position while closing.
        /// </summary>
        public override async Task Close()
        {
            StopClock();
            await base.Close();
            ImagePath = null;
            Position = 0;
            Duration = 0;
            CurrentState = MediaState.Closed;
        }

        public void SeekTo(double position)
        {
            // Clamps the target, so -5 becomes 0 and anything past Duration becomes Duration. When
            // playing, the clock restarts with this as its anchor.
            var playing = CurrentState == MediaState.Playing;
            StopClock();
            Position = Math.Clamp(position, 0, Duration);
            if (playing)
                PlayModel();
        }

        public void ScrubTo(double position) => SeekTo(position);

        public void SetRate(double rate)
        {
            // The tick reads _playbackRate on every call and applies it to all elapsed time.
            // Without a restart, a new rate would make the position jump; restarting re-anchors at
            // the current position.
            if (_playbackRate == rate)
                return;

            var playing = CurrentState == MediaState.Playing;
            StopClock();
            _playbackRate = rate;
            PlaybackRateChanged?.Invoke();
            if (playing)
                PlayModel();
        }

        public void SetMarker(VideoTimelineMarker marker)
        {
            // Markers are keyed by Type, so setting one replaces any marker of that type.
            // ClearMarker compares its id against Type.
            _markers.RemoveAll(m => m.Type == marker.Type);
            _markers.Add(marker);
        }

        public void ClearMarker(string id) => _markers.RemoveAll(m => m.Type == id);

        /// <summary>
        /// Returns a copy, so callers can't change the stored list.
        /// </summary>
        public IEnumerable<VideoTimelineMarker> GetMarkers() => _markers.ToList();

        /// <summary>
        /// Moves the clock to the new position: an active marker passed on the way is reported (and
        /// pauses there when it asks to); the end of the slide pauses and reports the end.
        /// </summary>
        private void Advance(double position)
        {
            var from = Position;
            // A tick that overshoots is held to Duration.
            var to = Math.Min(position, Duration);

            // Only active markers that are not backwards-only count, and only those strictly after
            // the old position up to the new one. So moving from 1000 to 1040 skips a marker at
            // 1000 but catches one at 1040. If several fall in one step, only the earliest is
            // reported.
            var marker = _markers
                .Where(m => m.IsActive && m.Direction != VideoTimelineMarkerDirection.Backwards)
                .Where(m => m.Time.TotalMilliseconds > from && m.Time.TotalMilliseconds <= to)
                .OrderBy(m => m.Time)
                .FirstOrDefault();
            // A pausing marker stops the clock first, then puts the position exactly on the marker
            // instead of at the tick's position, pauses and reports it.
            if (marker is { PauseWhenHit: true })
            {
                StopClock();
                Position = marker.Time.TotalMilliseconds;
                CurrentState = MediaState.Paused;
                MarkerHit?.Invoke(marker);
                return;
            }

            Position = to;
            // A non-pausing marker is reported after the position has moved past it.
            if (marker is not null)
                MarkerHit?.Invoke(marker);

            // Reaching Duration stops the clock and pauses before MediaEnded is raised, so a
            // handler sees a paused player.
            if (to >= Duration)
            {
                StopClock();
                CurrentState = MediaState.Paused;
                MediaEnded?.Invoke();
            }
        }

        private void StopClock()
        {
            _clock?.Dispose();
            _clock = null;
        }
    }
}
