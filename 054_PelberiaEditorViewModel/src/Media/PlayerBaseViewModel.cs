/*
 * Provides the shared core for media players: it tracks the loaded content, raises a
 * stopped-playing event on close, and layers a stateful pause mechanism over the subclass's
 * PlayModel and PauseModel. Stateful pause keeps a list of source ids; the first entry records
 * whether playback was requested, and removing the last one resumes play only if it was. Induced
 * play starts playback temporarily and remembers whether to pause again on exit. Play, Pause from
 * a non-paused state, PlayPause and Replay discard all pause sources. Loading sets Current, which
 * fires OnContentUpdated, then awaits the subclass's OpenMediaAsync.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Disposables;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using ReactiveUI;
using Pelberia.Editor.Infrastructure.Events;
using Pelberia.Editor.Infrastructure.Interfaces;
using Pelberia.Editor.Model;
using Pelberia.Editor.Model.Content.Interfaces;
using Pelberia.Editor.Model.Events;
using Pelberia.Editor.Model.Playback;

namespace Pelberia.Editor.ViewModel.Media
{
    public abstract class PlayerBaseViewModel
        : ReactiveObject
        , IMediaPlayer
        , IMediaPlayerContentHandler
    {
        #region Fields

        /// <summary>
        /// Sources currently holding the player paused; the same id may be added twice, and Remove
        /// drops only one occurrence, so such a source must exit twice.
        /// </summary>
        readonly IList<string> _statefulPauseStack = new List<string>();
        /// <summary>
        /// Captured only when the list goes from empty to non-empty; decides whether the last exit
        /// restarts playback.
        /// </summary>
        bool _wasPlayingBeforeFirstStatefulPause;
        /// <summary>
        /// True when EnterInducedPlay started playback that was not already running, so
        /// ExitInducedPlay knows to pause again.
        /// </summary>
        bool _inducedPlay;

        readonly IEventManager _eventManager;

        #endregion // Fields

        #region Constructors

        protected PlayerBaseViewModel(IEventManager eventManager)
        {
            _eventManager = eventManager;
        }

        #endregion // Constructors

        #region Properties

        protected CompositeDisposable Subscriptions { get; } = new CompositeDisposable();

        public Guid Id { get; } = Guid.NewGuid();

        private IMediaPlayerContent _current;

        public IMediaPlayerContent Current
        {
            get => _current;
            private set
            {
                // IMediaPlayerContent is an interface, so this is a reference comparison;
                // assigning the same instance again does not call OnContentUpdated.
                if (_current != value)
                {
                    _current = value;
                    OnContentUpdated();
                }
            }
        }

        public virtual MediaState CurrentState { get; protected set; }
        /// <summary>
        /// IsPlaybackRequested reads this, so an override can report a pending target state instead
        /// of the current one.
        /// </summary>
        public virtual MediaState RequestedState => CurrentState;
        public abstract TimeSpan FrameStepDuration { get; }

        #endregion // Properties

        #region Events

        public abstract event Action MediaOpened;
        public abstract event Action MediaEnded;
        public abstract event Action MediaEndedReverse;
        public abstract event Action MediaFailed;
        public abstract event Action DurationChanged;
        public abstract event Action StateChanged;
        public abstract event Action ActualSizeChanged;

        #endregion // Events

        #region Methods

        public abstract double Position { get; protected set; }
        public abstract double Duration { get; protected set; }
        public abstract double AbsolutePosition { get; }
        public abstract double AbsoluteDuration { get; }
        public abstract double Width { get; }
        public abstract double Height { get; }

        public abstract double PlaybackRate { get; }
        public abstract bool IsSeeking { get; }
        public abstract bool IsLivePreviewActive { get; }
        public abstract bool IsLivePreviewAvailable { get; }

        protected abstract Task PlayModel();
        protected abstract Task PauseModel();

        public virtual async Task Play()
        {
            // Clears pause sources first so a later ExitStatefulPause cannot unexpectedly restart
            // or re-pause playback.
            ResetStatefulPause();
            await PlayModel();
        }

        public virtual async Task Pause()
        {
            if (CurrentState != MediaState.Paused)
            {
                // a player that is already paused keeps its stateful pause sources
                ResetStatefulPause();
            }
            
            await PauseModel();
        }

        /// <summary>
        /// Example: while playing, sources A then B enter; A exits and the player stays paused; B
        /// exits, the list empties, and since playback was requested when A entered, play resumes.
        /// Unknown ids and calls during live preview are ignored.
        /// </summary>
        public void ExitStatefulPause(string sourceId)
        {
            if (IsLivePreviewActive)
            {
                return;
            }

            if (_statefulPauseStack.Count == 0)
            {
                return;
            }

            if (_statefulPauseStack.Contains(sourceId))
            {
                _statefulPauseStack.Remove(sourceId);
                if (_statefulPauseStack.Count == 0 && _wasPlayingBeforeFirstStatefulPause)
                {
                    _inducedPlay = false;
                    _wasPlayingBeforeFirstStatefulPause = false;
                    // The task is discarded, so this method returns before playback starts and
                    // does not observe its outcome.
                    _ = PlayModel();
                }
            }
        }

        public void EnterStatefulPause(string sourceId)
        {
            if (IsLivePreviewActive)
            {
                return;
            }

            if (_statefulPauseStack.Count == 0)
            {
                // Only the first source samples the requested state; later sources must not
                // overwrite it with the already-paused state.
                _wasPlayingBeforeFirstStatefulPause = IsPlaybackRequested();
            }

            _statefulPauseStack.Add(sourceId);
            if (_statefulPauseStack.Count > 0)
            {
                _ = PauseModel();
            }
        }

        public void EnterInducedPlay()
        {
            // Stays true across repeated calls once set. Example: from Paused it becomes true and
            // Exit pauses again; from Playing it stays false and Exit leaves playback running.
            _inducedPlay = _inducedPlay || CurrentState != MediaState.Playing;
            _ = PlayModel();
        }

        public void ExitInducedPlay()
        {
            if (_inducedPlay)
            {
                _inducedPlay = false;
                _ = PauseModel();
            }
        }

        public virtual void PlayPause()
        {
            // Does nothing else here; the actual toggle comes from overrides.
            ResetStatefulPause();
        }

        public virtual void Replay(bool requestPlay)
        {
            ResetStatefulPause();
        }

        void ResetStatefulPause()
        {
            _statefulPauseStack.Clear();
            _wasPlayingBeforeFirstStatefulPause = false;
        }

        private bool IsPlaybackRequested()
        {
            // For states other than Playing or Paused, falls back to the content's seek mode,
            // giving false when content or seek mode is null.
            switch (RequestedState)
            {
                case MediaState.Playing:
                    return true;
                case MediaState.Paused:
                    return false;
                default:
                    return Current?.SeekMode?.RequestPlay ?? false;
            }
        }

        public bool IsStatefulPause()
        {
            // True only while at least one source is registered and the player is not Playing.
            return CurrentState != MediaState.Playing && _statefulPauseStack.Any();
        }

        public virtual Task Close()
        {
            // The event carries the content before Current is cleared, which also fires
            // OnContentUpdated; with nothing loaded no event is raised.
            if (Current != null)
            {
                _eventManager.Raise<MediaPlayerContentStoppedPlayingEvent, MediaPlayerContentEventArgs>(new MediaPlayerContentEventArgs { Content = Current.Content });
                Current = null;
            }
            return Task.CompletedTask;
        }

        public virtual bool CanCloseWith(PanelDescriptor panelHost)
        {
            // False when nothing is loaded; otherwise placement equality decides.
            return Current != null && panelHost.EditPlacementEquals(Current.PanelHost);
        }

        public virtual bool CanCloseWith(IPlaybackContent content)
        {
            // With nothing loaded this compares null to the argument, so it returns true for a
            // null argument.
            return Current?.Content == content;
        }

        public Task LoadContentAsync(IMediaPlayerContent content, bool initiatedByUser = false, CancellationToken token = default)
        {
            return LoadContentInternalAsync(content, initiatedByUser, token);
        }

        /// <summary>
        /// Current is set before the activation event and before OpenMediaAsync, so subclasses
        /// opening media already see the new content; the token only reaches OpenMediaAsync.
        /// </summary>
        async Task LoadContentInternalAsync(IMediaPlayerContent content, bool initiatedByUser, CancellationToken token)
        {
            Current = content;

            if (initiatedByUser)
            {
                _eventManager.Raise<ActivatePlayerDialogEvent>();
            }

            await OpenMediaAsync(token);
        }

        protected virtual void OnContentUpdated() { }

        protected abstract Task OpenMediaAsync(CancellationToken token);

        public abstract bool CanHandle(IPlaybackContent contentType);

        public virtual void SetLivePreview(bool active) { }

        #endregion // Methods
    }

    public abstract class PlayerBaseViewModel<TContent> : PlayerBaseViewModel where TContent : class, IPlaybackContent
    {
        #region Constructors

        protected PlayerBaseViewModel(IEventManager eventManager)
            : base(eventManager)
        {
        }

        #endregion // Constructors

        #region Properties

        /// <summary>
        /// Null when nothing is loaded or the loaded content is not a TContent.
        /// </summary>
        protected TContent Content => Current?.Content as TContent;

        #endregion
    }
}
