/*
 * Routes editor playback events to a set of registered media players and keeps track of the one
 * that is currently active. Players and control panels are registered by id. A load event picks
 * the first player whose CanHandle accepts the content, makes it active, publishes it on
 * ActivePlayer, applies a playback rate and loads the content with a fresh cancellation token.
 * Other players are then closed unless the event says to keep them. Action events (play, pause,
 * seek, rate, volume, markers, stateful and induced pause) go to the active player only through
 * the capability interfaces it implements. Trim events rewrite trimming on the active content on
 * the dispatcher and raise a result event. Watch percentage is reported for the outgoing content
 * when new content loads or players close.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using JetBrains.Annotations;
using Pelberia.Client.Telemetry;
using Pelberia.Editor.Infrastructure.Events;
using Pelberia.Editor.Infrastructure.Extensions;
using Pelberia.Editor.Infrastructure.Interfaces;
using Pelberia.Editor.Infrastructure.Telemetry;
using Pelberia.Editor.Model;
using Pelberia.Editor.Model.Content.Interfaces;
using Pelberia.Editor.Model.Events;
using Pelberia.Editor.Model.Interfaces;
using Pelberia.Editor.Model.Playback;
using Pelberia.Editor.Services.Content;
using Pelberia.Editor.Services.Interfaces;
using LanvaLix.Editor;
using Pelberia.Client.Controls.TextOverlay.ViewModels;
using Splat;
using Pelberia.Editor.Infrastructure;

namespace Pelberia.Editor.Services
{
    /// <summary>
    /// All subscriptions are made in the constructor. The handlers share _activePlayer,
    /// _activeContent and _lastActiveEditType without locking, and they can run on background,
    /// publisher or UI threads. Only the loading-cancellation map is guarded by a lock.
    /// </summary>
    public class MediaPlaybackService : ServiceWithEvents , IMediaPlaybackService
    {
        /// <summary>
        /// Keyed by player Id. GetPlayerForContent takes the first entry in enumeration order whose
        /// CanHandle accepts the content, so when two players can handle the same content, the one
        /// found first wins.
        /// </summary>
        private readonly Dictionary<Guid, IMediaPlayer> _players = new Dictionary<Guid, IMediaPlayer>();
        /// <summary>
        /// Holds at most one token source per player id. ResetLoadingToken replaces it on each
        /// load, and a later load or ClosePlayer cancels it. Every access locks on this dictionary
        /// itself.
        /// </summary>
        private readonly Dictionary<Guid, CancellationTokenSource> _playersLoadingCancellation = new Dictionary<Guid, CancellationTokenSource>();
        /// <summary>
        /// Keyed by HostId. GetControlPanelForPlayer returns the first value whatever player is
        /// passed, so a panel must be registered before any load or close. With none registered,
        /// First throws InvalidOperationException.
        /// </summary>
        private readonly Dictionary<Guid, IMediaControlPanel> _controlPanels = new Dictionary<Guid, IMediaControlPanel>();
        private readonly IDispatcher _dispatcher;
        private readonly IStatsReportingService _statsReportingService;
        private readonly ISessionPlaybackRatePreference _sessionPlaybackRatePreference;
        /// <summary>
        /// Null until the first load that reaches HandleAsPlaybackChange. It is only reassigned
        /// there. While it is null, action events are dropped.
        /// </summary>
        private IMediaPlayer? _activePlayer;
        /// <summary>
        /// Set from the loaded MediaPlayerContent or by SetActiveContent. IsSameMedia, trimming and
        /// seek-window arithmetic all read it.
        /// </summary>
        private IPlaybackContent? _activeContent;
        /// <summary>
        /// Edit type of the previous load. It is passed to ReportClipWatched before being
        /// overwritten, and a report is only sent when it is EditType.Create.
        /// </summary>
        private EditType? _lastActiveEditType;
        /// <summary>
        /// A plain Subject, so subscribers only receive players activated after they subscribe;
        /// nothing is replayed. It emits on every load that is not turned into a seek or replay.
        /// </summary>
        private readonly System.Reactive.Subjects.ISubject<IMediaPlayerControlState> _activePlayerStream = new System.Reactive.Subjects.Subject<IMediaPlayerControlState>();

        public System.IObservable<IMediaPlayerControlState> ActivePlayer => _activePlayerStream;

        public MediaPlaybackService(IEventManager eventManager,
            IDispatcher dispatcher,
            IStatsReportingService statsReportingService,
            ISessionPlaybackRatePreference sessionPlaybackRatePreference) : base(eventManager)
        {
            _dispatcher = dispatcher;
            _statsReportingService = statsReportingService;
            // Only the rate preference is null-checked here. The dispatcher and stats service are
            // stored as given.
            _sessionPlaybackRatePreference = sessionPlaybackRatePreference ?? throw new ArgumentNullException(nameof(sessionPlaybackRatePreference));
            // Subscribing in the constructor means events can arrive before any player or control
            // panel is registered.
            RegisterEvents();
        }

        /// <summary>
        /// Gets the active player's rate and paused-by-user state for a rate toggle.
        /// isPausedByUser is false when the player is Playing, Busy, or in stateful pause
        /// (e.g., paused by editor) since those are not user-initiated pauses.
        /// </summary>
        public bool TryGetForRateToggle(out double playbackRate, out bool isPausedByUser)
        {
            // With no active player the method reports rate 0 and false, so callers must check the
            // return value before using the out values.
            if (_activePlayer == null)
            {
                playbackRate = 0;
                isPausedByUser = false;
                return false;
            }

            playbackRate = _activePlayer.PlaybackRate;
            var isPlaying = _activePlayer.CurrentState == MediaState.Playing;
            // A player that does not implement IStatefulPlayerControl is never treated as
            // stateful-paused. For example, a Paused player of that kind yields isPausedByUser
            // true.
            var isStatefulPaused = _activePlayer is IStatefulPlayerControl sp && sp.IsStatefulPause();
            isPausedByUser = !isPlaying && !isStatefulPaused
                             && _activePlayer.CurrentState != MediaState.Busy;
            return true;
        }
        
        public void RegisterPlayer(IMediaPlayer player)
        {
            // A duplicate Id is ignored and the first registered player is kept.
            if (!_players.ContainsKey(player.Id))
            {
                _players.Add(player.Id, player);
            }
        }

        
        public void RegisterControlPanel(IMediaControlPanel controlPanel)
        {
            // Same rule as RegisterPlayer: the first panel registered for a HostId is kept.
            if (!_controlPanels.ContainsKey(controlPanel.HostId))
            {
                _controlPanels.Add(controlPanel.HostId, controlPanel);
            }
        }
        
        private void RegisterEvents()
        {
            // The same handler serves both action events. The synced variant runs on the
            // publisher's thread, so a publisher awaiting it sees the action applied before
            // continuing.
            SubscribeAsync<MediaPlayerActionEvent, MediaPlayerActionEventArgs>(MediaPlayerActionEventHandler, ThreadOption.BackgroundThread);
            SubscribeAsync<MediaPlayerSyncedActionEvent, MediaPlayerActionEventArgs>(MediaPlayerActionEventHandler, ThreadOption.PublisherThread);
            Subscribe<MediaContentTrimActionEvent, MediaContentTrimActionEventArgs>(MediaContentTrimActionEventHandler, ThreadOption.BackgroundThread);


            // The open-edit and extra-content handlers are empty, so those two events are received
            // and ignored.
            this.Subscribe<OpenEditEvent, OpenEditEventArgs>(OpenCustomerEditEventHandler, ThreadOption.BackgroundThread);
            // Panel unloads and pane switches are handled on the UI thread, unlike the load and
            // unload events below.
            SubscribeAsync<PanelUnloadedEvent, PanelEventArgs>(PanelUnloadedEventHandler, ThreadOption.UIThread);
            SubscribeAsync<SelectedDockPaneChangedEvent, DockPaneEventArgs>(SelectedDockPaneChangedEventHandler, ThreadOption.UIThread);

            SubscribeAsync<MediaPlayerLoadContentEvent, MediaPlayerLoadContentEventArgs>(MediaPlayerLoadContentHandler, ThreadOption.BackgroundThread);
            SubscribeAsync<MediaPlayerUnloadContentEvent, MediaPlayerContentEventArgs>(MediaPlayerUnloadContentHandler, ThreadOption.BackgroundThread);

            Subscribe<MediaPlayerLoadExtraContentEvent, MediaPlayerLoadContentEventArgs>(MediaPlayerLoadExtraContentEventHandler, ThreadOption.BackgroundThread);
            Subscribe<ContentEditModeChangedEvent, ContentEditModeChangedEventArgs>(ContentEditModeChangedEventHandler, ThreadOption.BackgroundThread);
        }
        
        public async Task MediaPlayerLoadContentHandler(MediaPlayerLoadContentEventArgs args)
        {
            // The rate is captured before the active player can change, so
            // PlaybackRateBehaviorMode.Previous can carry it over. It is null when nothing was
            // active yet.
            var currentRate = _activePlayer?.PlaybackRate;
            // Reports the outgoing clip using the previous edit type, and must run before
            // _lastActiveEditType is overwritten on the next line.
            await ReportClipWatched(_activePlayer, _activeContent, _lastActiveEditType);
            _lastActiveEditType = args.EditType;

            // Throws NotSupportedException when no registered player can handle the content.
            var player = GetPlayerForContent(args.Content);
            // Returns true when the request was turned into a seek or replay on the already-active
            // player. Otherwise _activePlayer now equals player.
            if (HandleAsPlaybackChange(player, args))
            {
                // The shortcut path raises only this event and skips the rate, loading, stats and
                // closing steps below.
                EventsManager.Raise<ActivatePlayerDialogEvent>();
                return;
            }

            // Besides building the wrapper, this writes MediaPlayerMode onto content that
            // implements IPlaybackTimingsWithPlaybackMode.
            var mpContent = GetContentForPlayer(args.Content, args.PlaylistType, args.Panel, args.MediaPlayerMode, 
                args.CanSeekOutbound, args.SeekMode, args.AutoPlay, args.StartWithLivePreview);
            
            // HandleAsPlaybackChange has either assigned player or found it already equal, so
            // _activePlayer is non-null here.
            var mpControlPanel = GetControlPanelForPlayer(_activePlayer!);
            _activePlayerStream.OnNext(_activePlayer!);
            if (player is IMediaPlayerRateControl prc)
            {
                // Previous reuses the rate captured above, or 1 when no player was active. For
                // example, a prior rate of 1.5 stays 1.5. Forward and backward defaults come from
                // the session preference. Any other mode throws ArgumentOutOfRangeException.
                prc.SetRate(args.PlaybackRateBehaviorMode switch
                {
                    PlaybackRateBehaviorMode.Previous => currentRate ?? 1,
                    PlaybackRateBehaviorMode.ForwardDefault => GetDefaultForwardRateForLoad(),
                    PlaybackRateBehaviorMode.BackwardDefault => GetDefaultBackwardRateForLoad(),
                    _ => throw new ArgumentOutOfRangeException($"Unhandled value {args.PlaybackRateBehaviorMode}")
                });
            }
            // Cancels a load still running on this player before starting a new one, so a slower
            // earlier load cannot finish over this content.
            CancellationTokenSource? tokenSource;
            lock (_playersLoadingCancellation)
            {
                _playersLoadingCancellation.TryGetValue(_activePlayer!.Id, out tokenSource);
            }
            tokenSource?.Cancel(false);

            // Set before the await so actions and trims arriving during loading already target the
            // new content.
            _activeContent = mpContent.Content;
            mpControlPanel.SetContent(_activePlayer.Id, mpContent);
 
            // ResetLoadingToken stores a new source for this player; a later load or close cancels
            // it.
            await _activePlayer.LoadContentAsync(mpContent, args.InitiatedByUser, ResetLoadingToken(_activePlayer))
                .ConfigureAwait(false);
            // Trims are refreshed and the view is reported only after loading completes.
            mpControlPanel.UpdateTrims();
            _statsReportingService.ReportVideoSeen(args.Content);
            // Other players are closed one after another, each awaited. KeepVideoSource leaves
            // them open.
            if (!args.KeepVideoSource)
            {
                foreach (var t in _players.Values.Where(v => !_activePlayer.Equals(v)))
                {
                    await ClosePlayer(t).ConfigureAwait(false);
                }
            }

        }
        
        internal async Task ReportClipWatched(IMediaPlayer? activePlayer, IPlaybackContent? activeContent, EditType? editType)
        {
            // Reports only for content that implements IClipWithWatchStats with a non-null Id and
            // watched-percent support. Otherwise, or with no player, it returns at once.
            if (activePlayer is null || activeContent is not IClipWithWatchStats
            {
                Id: not null,
                IsWatchedPercentSupported: true
            } clipWithWatchStats)
            {
                return;
            }

            // Reports only when the percentage is at least 20, higher than the clip already
            // records, and the edit type is Create. For example, 15 is dropped and 60 is reported
            // if it is above the stored value.
            await (activeContent.GetPercentWatched(activePlayer.AbsolutePosition))
            .Where(p => p >= 20 && clipWithWatchStats.IsWatchedPercentIncreased(p) && editType == EditType.Create)
            .IfSome(async p =>
            {
                // Values above 95 are rounded up to 100, so 97 is reported as 100 and 95 stays 95.
                var percentage = p > 95 ? 100 : p;
                // The property is written through the dispatcher. The stats report is sent from
                // the current thread and does not wait for that write.
                _dispatcher.BeginInvoke(() => clipWithWatchStats.WatchedPercent = percentage);
                await _statsReportingService.ReportClipWatched(clipWithWatchStats.Id, percentage);
            });
        }


        /// <summary>
        /// Each player whose CanCloseWith accepts the content is closed and its content is unloaded
        /// from the control panel. One watch report is added if any player matched. Everything is
        /// combined with Task.WhenAll.
        /// </summary>
        private Task MediaPlayerUnloadContentHandler(MediaPlayerContentEventArgs args)
        {
            var tasks = new List<Task>();
            var anyClosed = false;
            foreach (var player in _players.Values)
            {
                if (player.CanCloseWith(args.Content))
                {
                    tasks.Add(ClosePlayer(player));
                    GetControlPanelForPlayer(player).UnloadContent(player.Id, args.Content);
                    anyClosed = true;
                }
            }
            if (anyClosed)
            {
                // Reports against the current active player and content; the closes above do not
                // clear them.
                tasks.Add(ReportClipWatched(_activePlayer, _activeContent, _lastActiveEditType));
            }

            return Task.WhenAll(tasks);
        }


        private void OpenCustomerEditEventHandler(OpenEditEventArgs args)
        {
        }

        private void MediaPlayerLoadExtraContentEventHandler(MediaPlayerLoadContentEventArgs args)
        {
        }

        /// <summary>
        /// The shortcut applies only when the same player is already active, holds the same media
        /// (see IsSameMedia) and is not Loading. It returns true only when a replay or seek was
        /// published instead of a reload.
        /// </summary>
        private bool HandleAsPlaybackChange(IMediaPlayer player, MediaPlayerLoadContentEventArgs args)
        {
            //edgecase detection: properly load same player content, but for another _mediaPlayerMode_ (when switching from Integrated content, between video-preview and regular video)
            if (_activePlayer == player && IsSameMedia(args.Content, args.MediaPlayerMode) && _activePlayer.CurrentState != MediaState.Loading)
            {
                switch (args.SeekMode)
                {
                    // Replay is published only when play is requested and the rate mode is
                    // Previous. Any other SeekToStart breaks out and returns false, so the content
                    // is fully reloaded.
                    case SeekToStart seekToStart:
                        //hack: this is due to a bug, causing replay video did not play from the start, if playback rate was changed ("when loading same content, properly reset playback")
                        //hack:don't handle for scrubbing, to fix bug where focus hop when scrubbing in a video inside a clip
                        if (args.SeekMode.RequestPlay && args.PlaybackRateBehaviorMode == PlaybackRateBehaviorMode.Previous)
                        {
                            EventsManager.GetEvent<MediaPlayerActionEvent>()
                                .Publish(MediaPlayerActionEvent.Replay(args.SeekMode.RequestPlay));
                            return true;
                        }

                        break;
                    case SeekToTime seekToTime:
                        // The requested time is offset by the content's relative playback start.
                        // For example, a start of 5000 plus a SeekTime of 2000 seeks to 7000.
                        var seekToTimeInMillis = _activeContent!.GetRelativePlaybackStartTime() + seekToTime.SeekTime;
                        EventsManager.GetEvent<MediaPlayerActionEvent>().Publish(new MediaPlayerSeekToActionEventArgs(seekToTimeInMillis, seekToTime.IsScrubbing, args.SeekMode.RequestPlay));

                        return true;
                    default:
                        break;
                }

                return false;
            }

            // A different player, different media or a player still Loading makes this player
            // active, and the caller then loads normally.
            _activePlayer = player;
            return false;
        }

        /// <summary>
        /// Compares by reference. Stream content must also be in the same mode, while slide
        /// resources match in any mode. Every other content type returns false, which forces a
        /// reload.
        /// </summary>
        internal bool IsSameMedia(IPlaybackContent content, StreamPlaybackMode mediaMode)
        {
            if (_activeContent is null)
            {
                return false;
            }
            if (_activeContent is IStreamMediaContent streamMediaContent &&
                streamMediaContent.MediaMode == mediaMode)
            {
                return _activeContent == content;
            }
            if(_activeContent is ISlideResourceContent)
            {
                //slide resources is handled for all modes
                return _activeContent == content;
            }
            return false;
        }
        /// <summary>
        /// Changes only the content reference; the active player and loading state are left as they
        /// are.
        /// </summary>
        internal void SetActiveContent(IPlaybackContent content)
        {
            _activeContent = content;
        }

        private void ContentEditModeChangedEventHandler(ContentEditModeChangedEventArgs args)
        {
            // Ending an edit exits the stateful pause and starting one enters it, with
            // "ContentChanged" as the source id passed to the handler.
            var eventArgs = args.IsEditEnded
                ? MediaPlayerActionEvent.ExitStatefulPause("ContentChanged")
                : MediaPlayerActionEvent.EnterStatefulPause("ContentChanged");

           // The returned task is not awaited. With no active player the call does nothing.
           MediaPlayerActionEventHandler(eventArgs);
        }

        private Task SelectedDockPaneChangedEventHandler(DockPaneEventArgs args)
        {
            // Players are closed only when the old pane asks for playback to stop; otherwise this
            // completes at once.
            return args.OldPaneRequestsPlaybackStop ? ClosePlayerForPanel(args.OldDockPaneDescriptor) : Task.CompletedTask;
        }

        private Task PanelUnloadedEventHandler(PanelEventArgs args)
        {
            return ClosePlayerForPanel(args.PanelDescriptor);
        }
        
        /// <summary>
        /// Closes every player that belongs to the panel; the watch report is added once when any
        /// player matched.
        /// </summary>
        private Task ClosePlayerForPanel(PanelDescriptor panelDescriptor)
        { 
            var tasks = new List<Task>();
            var anyClosed = false;
            foreach (var player in _players.Values)
            {
                if (player.CanCloseWith(panelDescriptor))
                {
                    tasks.Add(ClosePlayer(player));
                    // Unlike the content-based unload, this unloads the player's content from the
                    // panel without naming a specific item.
                    GetControlPanelForPlayer(player).UnloadContent(player.Id);
                    anyClosed = true;
                }
            }
            if (anyClosed)
            {
                tasks.Add(ReportClipWatched(_activePlayer, _activeContent, _lastActiveEditType));
            }

            return Task.WhenAll(tasks);
        }
        
        /// <summary>
        /// Overwrites any existing entry for the player without cancelling it, so callers cancel
        /// the old source first, as the load handler does.
        /// </summary>
        private CancellationToken ResetLoadingToken(IMediaPlayer player)
        {
            var tokenSource = new CancellationTokenSource();
            lock (_playersLoadingCancellation)
            {
                _playersLoadingCancellation[player.Id] = tokenSource;
            }
            return tokenSource.Token;
        }

        /// <summary>
        /// The pending load is cancelled before Close. The cancelled source stays in the map until
        /// the next load replaces it.
        /// </summary>
        private Task ClosePlayer(IMediaPlayer player)
        {
            CancellationTokenSource? tokenSource;
            lock (_playersLoadingCancellation)
            {
                _playersLoadingCancellation.TryGetValue(player.Id, out tokenSource);
            }
            tokenSource?.Cancel(false);
            return player.Close();
        }

        /// <summary>
        /// Returns the first player whose CanHandle accepts the content. When none does, it throws
        /// rather than returning null.
        /// </summary>
        private IMediaPlayer GetPlayerForContent<TContent>(TContent content)
            where TContent : IPlaybackContent
        {
            foreach (var player in _players.Values)
            {
                if (player.CanHandle(content))
                {
                    return player;
                }
            }

            throw new NotSupportedException($"Could not find player for content {content.GetType()}.");
        }

        /// <summary>
        /// The player argument is not used: the first registered panel is always returned.
        /// </summary>
        private IMediaControlPanel GetControlPanelForPlayer(IMediaPlayerContentHandler player)
        {
           return _controlPanels.Values.First();
        }

        /// <summary>
        /// This mutates the passed content's MediaMode when it supports one. Note that
        /// canSkipOutbound feeds CanSeekOutbound.
        /// </summary>
        private MediaPlayerContent<TContent> GetContentForPlayer<TContent>(TContent content, PlaylistType playlistType, PanelDescriptor panel, StreamPlaybackMode mediaPlayerMode, bool canSkipOutbound, SeekMode seekMode, bool? autoPlay, bool startWithLivePreview)
            where TContent : IPlaybackContent
        {
            if (content is IPlaybackTimingsWithPlaybackMode streamMediaContent)
            {
                streamMediaContent.MediaMode = mediaPlayerMode;
            }

            return new MediaPlayerContent<TContent>
            {
                Content = content,
                PlaylistType = playlistType,
                PanelHost = panel,
                SeekMode = seekMode,
                CanSeekOutbound = canSkipOutbound,
                AutoPlay = autoPlay,
                StartWithLivePreview = startWithLivePreview,
            };
        }

        /// <summary>
        /// Events arriving before any load are silently dropped.
        /// </summary>
        public async Task MediaPlayerActionEventHandler(MediaPlayerActionEventArgs args)
        {
            if (_activePlayer is null)
            {
                return; //hack: might not have been explicitly played before
            }
            // Stateful and induced args are handled by their type alone, before Action is
            // examined.
            switch (args)
            {
                case MediaPlayerStatefulActionEventArgs stateful:
                    StatefulActionHandler(stateful);
                    return;
                case MediaPlayerInducedActionEventArgs induced:
                    InducedActionHandler(induced);
                    return;
            }
            switch (args.Action)
            {
                // Play is not awaited, while Pause and Close are.
                case MediaPlayerActionType.Play:
                    _activePlayer.Play();
                    break;
                case MediaPlayerActionType.Pause:
                    await _activePlayer.Pause().ConfigureAwait(false);
                    break;
                case MediaPlayerActionType.Close:
                    await ClosePlayer(_activePlayer).ConfigureAwait(false);
                    break;
                case MediaPlayerActionType.Replay:
                    ReplayPlayerActionEventHandler(args);
                    break;
                case MediaPlayerActionType.SeekTo:
                    SeekPlayerActionEventHandler(args);
                    break;
                case MediaPlayerActionType.SeekBy:
                    NavigatePlayerActionEventHandler(args);
                    break;
                case MediaPlayerActionType.SetRate:
                    RatePlayerActionEventHandler(args);
                    break;
                // This case matches only when the args carry marker positions. SetAutoPauseMarkers
                // with any other args type falls to default and throws.
                case MediaPlayerActionType.SetAutoPauseMarkers when args is MediaPlayerSetAutoPauseMarkersEventArgs autoMarksArgs:
                    SetAutoPauseMarkersHandler(autoMarksArgs);
                    break;
                case MediaPlayerActionType.SetVolume:
                    VideoPlayerActionEventHandler(args);
                    break;
                case MediaPlayerActionType.JumpToLivePreview:
                    _activePlayer.SetLivePreview(true);
                    break;
                default:
                    // Any action not listed above throws NotSupportedException.
                    throw new NotSupportedException();
            }
        }

        private void ReplayPlayerActionEventHandler(MediaPlayerActionEventArgs args)
        {
            // Args of another type are ignored.
            if(args is not MediaPlayerReplayActionEventArgs replayActionEventArgs) return;
            _activePlayer!.Replay(replayActionEventArgs.RequestPlay);
        }

        private void SeekPlayerActionEventHandler(MediaPlayerActionEventArgs args)
        {
            // Players without seek control ignore the request, and so do args that are not SeekTo
            // with seek-to args.
            if (_activePlayer is not IMediaPlayerSeekControl seekControl) return;
       
            if(args.Action is not MediaPlayerActionType.SeekTo) return;

            if(args is not MediaPlayerSeekToActionEventArgs seekArgs) return;

            // Pause before the seek and Play after it let one request reposition a stopped or
            // playing player. Pause's task is not awaited.
            if(seekArgs.RequestPause) _activePlayer.Pause();

            if (seekArgs.IsScrubbing == true)
            {
                seekControl.ScrubTo(seekArgs.Position);
            }
            else
            {
                seekControl.SeekTo(seekArgs.Position);
            }

            if(seekArgs.RequestPlay) _activePlayer.Play();
        }

        /// <summary>
        /// Only players implementing IVideoPlayerControl respond. Actions other than SeekBy, SeekTo
        /// and SetVolume, and args of unexpected types, are ignored.
        /// </summary>
        protected internal void VideoPlayerActionEventHandler(MediaPlayerActionEventArgs args)
        {
            if (_activePlayer is not IVideoPlayerControl videoControl) return;

            switch (args.Action)
            {
                case MediaPlayerActionType.SeekBy:
                    if(args is not MediaPlayerSeekByActionEventArgs seekByArgs) break;

                    switch (seekByArgs.Format)
                    {
                        case MediaPlayerSeekByActionEventArgs.SeekFormatType.FramesSkip:
                            // Convert.ToInt32 rounds to the nearest integer, with halves going to
                            // even, so an Amount of 2.5 skips 2 frames.
                            videoControl.SkipFrame(Convert.ToInt32(seekByArgs.Amount));
                            break;
                        case MediaPlayerSeekByActionEventArgs.SeekFormatType.FramesScrub:
                            videoControl.ScrubFrame(Convert.ToInt32(seekByArgs.Amount));
                            break;
                        case MediaPlayerSeekByActionEventArgs.SeekFormatType.Seconds:
                            // Seconds become milliseconds, so 1.5 becomes a 1500 ms skip.
                            videoControl.Skip(Convert.ToInt32(seekByArgs.Amount * 1000));
                            break;
                    }
                    break;
                case MediaPlayerActionType.SeekTo:
                    if(args is not MediaPlayerSeekToActionEventArgs seekArgs) break;

                    if(seekArgs.IsScrubbing == true)
                    {
                        videoControl.ScrubTo(seekArgs.Position);
                    }
                    else
                    {
                        videoControl.SeekTo(seekArgs.Position);
                    }

                    break;
                case MediaPlayerActionType.SetVolume:
                    if (args is not MediaPlayerVolumeActionEventArgs volArgs) break;
                    // When a mute flag is present, only mute is applied and Volume is ignored.
                    if(volArgs.IsMute.HasValue)
                    {
                        videoControl.SetIsMuted(volArgs.IsMute.Value);
                        break;
                    }
                    videoControl.SetVolume(volArgs.Volume);
                    break;
            }
        }

        private void RatePlayerActionEventHandler(MediaPlayerActionEventArgs args)
        {
            if (_activePlayer is not IMediaPlayerRateControl rateControlPlayer) return;

            if (args.Action == MediaPlayerActionType.SetRate)
            {
                var rateArgs = args as MediaPlayerRateActionEventArgs;
                // True when the requested rate equals the current one. Args that are not rate args
                // make the null-forgiving read throw NullReferenceException.
                bool ratePreChange = rateControlPlayer.PlaybackRate == rateArgs!.Rate;
                rateControlPlayer.SetRate(rateArgs.Rate);

                //If earlier paused by user, the EnterInducedPlay will cover the rate label (e.g., 2x/0.5x), since it uses Action=Idle over Rate 1,
                //so change state only if the playback rate is changed.
                if ((ratePreChange || rateArgs.Rate.NearEquals(1.0)) && !rateArgs.StartPlay.GetValueOrDefault()) return;
                // Induced play is entered only if the rate changed to something other than 1.0, or
                // StartPlay is true. For example, 1.0 to 2.0 enters it, while 2.0 to 1.0 without
                // StartPlay does not.
                if (_activePlayer is IStatefulPlayerControl induced)
                {
                    induced.EnterInducedPlay();
                }
            }
        }

        private void StatefulActionHandler (MediaPlayerStatefulActionEventArgs args)
        {
            // Play exits and Pause enters the stateful pause for the given source id. Other
            // actions, or players without stateful control, are ignored.
            if(_activePlayer is not IStatefulPlayerControl statePlayer) return;

            switch (args.Action)
            {
                case MediaPlayerActionType.Play when args is MediaPlayerStatefulActionEventArgs onargs:
                    statePlayer.ExitStatefulPause(args.SourceId!);
                    return;
                case MediaPlayerActionType.Pause when args is MediaPlayerStatefulActionEventArgs offargs:
                    statePlayer.EnterStatefulPause(args.SourceId!);
                    return;
            }
        }

        private void InducedActionHandler (MediaPlayerInducedActionEventArgs args)
        {
            // Play enters and Pause exits induced play. Other actions are ignored.
            if(_activePlayer is not IStatefulPlayerControl statePlayer) return;

            switch(args.Action)
            {
                case MediaPlayerActionType.Play when args is MediaPlayerInducedActionEventArgs onargs:
                    statePlayer.EnterInducedPlay();
                    return;
                case MediaPlayerActionType.Pause when args is MediaPlayerInducedActionEventArgs offargs:
                    statePlayer.ExitInducedPlay();
                    return;
            }
        }

        internal void MediaContentTrimActionEventHandler(MediaContentTrimActionEventArgs args)
        {
            // Trim requests are dropped when no content is active.
            if(_activeContent is null) return;

            using var span = OpenTelemetryClient.Instance.StartActivity(Keys.Activities.Trim.ClipTrim);
            span?.SetTag(Keys.Properties.TrimActionType, args.Action);
            // Trimming is expected to be a PlayRangeTrimming; any other type makes this read
            // throw.
            span?.SetTag(Keys.Properties.TrimRangeType,(args.Trimming as PlayRangeTrimming)!.Type);
            switch (args.Action)
            {
                case MediaContentTrimActionEventArgs.ActionType.Set:
                    TrimActionSet(args);
                    break;
                case MediaContentTrimActionEventArgs.ActionType.Toggle:
                    TrimActionToggle(args);
                    break;
            }
            // The trim work itself is queued on the dispatcher, so this status marks only the
            // dispatch, not the applied trim. Actions other than Set and Toggle do nothing.
            span?.SetStatus(ActivityStatusCode.Ok);
        }
        
        private void TrimActionSet(MediaContentTrimActionEventArgs args)
        {
            // Runs on the dispatcher, passing the player's absolute duration, which is null with
            // no player. The stored trimming for the requested type is then read back and raised
            // as the result.
            _dispatcher.BeginInvoke(() =>
            {
                _activeContent!.SetTrimming(args.Trimming, _activePlayer?.AbsoluteDuration);
                var trimming = _activeContent.GetTrimming((args.Trimming as PlayRangeTrimming)!.Type);
                RaiseTrimmingResult(_activeContent.Id!, trimming, args.Options, args.AfterTrimAction);
            });
        }

        private void TrimActionToggle(MediaContentTrimActionEventArgs args)
        {
            // The toggle always writes an inner trim range, whatever range type the request names; the
            // result is then read back using the requested type.
            var applyTrim = new PlayRangeTrimming(PlayRangeTrimming.RangeType.InnerTrim);
            // The current trimming is read on the calling thread before the dispatched write.
            var trimming = _activeContent!.GetTrimming((args.Trimming as PlayRangeTrimming)!.Type);
            // Start takes precedence when both ends are given. An unset Start becomes the
            // requested value, and an existing Start is cleared to null.
            if(args.Trimming.Start.HasValue)
            {
                //when toggling, if there already is a value, clear it
                applyTrim.Start = trimming?.Start is null ? args.Trimming.Start.Value : null;
            }
            else if(args.Trimming.End.HasValue)
            {
                // An unset End becomes the requested value, and an existing End is set to 0 rather
                // than null. For example, with no end stored a request of 30 sets 30; with one
                // stored, End becomes 0.
                applyTrim.End = trimming?.End is null ? args.Trimming.End.Value : 0;
            }

            _dispatcher.BeginInvoke(() =>
            {
                _activeContent!.SetTrimming(applyTrim, _activePlayer?.AbsoluteDuration);
                // Read back after the write so the result event carries the trimming actually
                // stored.
                trimming = _activeContent.GetTrimming((args.Trimming as PlayRangeTrimming)!.Type);
                RaiseTrimmingResult(_activeContent.Id!, trimming, args.Options, args.AfterTrimAction);
            });
        }

        /// <summary>
        /// afterTrimAction may be null and is passed through unchanged in the result event.
        /// </summary>
        private void RaiseTrimmingResult(string contentId, TrimmingBase? trimming, TrimSyncOptions options, [CanBeNull] Action afterTrimAction)
        {
            EventsManager.Raise<MediaContentTrimActionResultEvent, MediaContentTrimEventArgs>(MediaContentTrimActionResultEvent.Result(contentId, trimming, options, afterTrimAction));
        }

        private void NavigatePlayerActionEventHandler(MediaPlayerActionEventArgs args)
        {
            // In Full stream mode every seek-by goes straight to the video player, with no
            // clip-boundary handling.
            if (_activeContent is IStreamMediaContent { MediaMode: StreamPlaybackMode.Full })
            {
                //hack: Should be some existing handling for seeking separation using the slider (and maybe the existing keys).
                VideoPlayerActionEventHandler(args);
                return;
            }

            // The direct cast assumes seek-by args and throws InvalidCastException for any other
            // type.
            var typedArgs = (MediaPlayerSeekByActionEventArgs)args;
            switch (typedArgs.Format)
            {
                case MediaPlayerSeekByActionEventArgs.SeekFormatType.FramesSkip:
                case MediaPlayerSeekByActionEventArgs.SeekFormatType.FramesScrub:
                    break;
                // Only second-based seeks that may leave the clip use boundary navigation. Frame
                // seeks, and second seeks with CanSeekOutbound false, fall through to the video
                // handler.
                case MediaPlayerSeekByActionEventArgs.SeekFormatType.Seconds when typedArgs.CanSeekOutbound:
                    NavigateBySeconds(typedArgs);
                    return;
            }

            VideoPlayerActionEventHandler(args);
        }

        private void NavigateBySeconds(MediaPlayerSeekByActionEventArgs args)
        {
            var amountInMilliseconds = args.Amount * 1000;

            // Works out how far the position is into the playback window and how far is left
            // before its end, allowing for a position already outside the window. For example,
            // with start 10000, stop 40000 and position 15000, into is 5000 and out is 25000.
            var playbackStart = _activeContent!.GetPlaybackStartTime();
            var playbackStop = _activeContent!.GetPlaybackEndTime();
            var playingOutboundBackward = playbackStart > 0 && _activePlayer!.AbsolutePosition < playbackStart; // check if we are currently playing in an outbound zone
            var playingOutboundForward = playbackStop < _activePlayer!.Duration && _activePlayer.AbsolutePosition > playbackStop;
            var currentPlaybackIntoMillis = playingOutboundBackward ? _activePlayer.AbsolutePosition : _activePlayer.AbsolutePosition - _activeContent!.GetPlaybackStartTime();
            var currentPlaybackOutOfMillis = playingOutboundForward ? _activePlayer.Duration - _activePlayer.Position : playbackStop - _activePlayer.AbsolutePosition;

            // Continuing that example, +3 s stays inside and skips 3000 ms. +30 s exceeds 25000
            // and moves to the next clip. −8 s makes into −3000, which crosses the start.
            var isOut = amountInMilliseconds > currentPlaybackOutOfMillis;
            var isIn = currentPlaybackIntoMillis + amountInMilliseconds < 0;

            var isIntraSeek = !isOut && !isIn;
            // The intra-window skip happens only when the player implements IVideoPlayerControl.
            if (isIntraSeek)
            {
                (_activePlayer as IVideoPlayerControl)?.Skip(Convert.ToInt32(amountInMilliseconds));
                return;
            }
            // Whether the player was playing is read before pausing; it decides if the next clip
            // is cued to play or to pause.
            var playing = _activePlayer!.CurrentState == MediaState.Playing;
            _activePlayer.Pause();
            if (amountInMilliseconds > 0)
            {
                EventsManager.GetEvent<MediaTransitionEvent>().Publish(new MediaTransitionEventArgs(MediaTransitionOrigin.SeekBySeconds)
                {
                    IsForward = true,
                    MediaPlayerMode = StreamPlaybackMode.Clip,
                    OriginatingPlaybackContentId = args.OriginatingPlaybackContentId,
                    MediaTransitionBehaviorMode = playing
                    ? MediaTransitionBehaviorMode.CueStartOfNextClipAndPlay
                    : MediaTransitionBehaviorMode.CueStartOfNextClipAndPause
                });
            }
            else
            {
                // A backward move past the start seeks to position 0 through a published event
                // instead of changing clips.
                EventsManager.GetEvent<MediaPlayerActionEvent>().Publish(new MediaPlayerSeekToActionEventArgs(0));
            }
        }
        
        private void SetAutoPauseMarkersHandler(MediaPlayerSetAutoPauseMarkersEventArgs autoMarksArgs)
        {
            var player = _activePlayer;
            if (player is not IMediaPlayerMarkerControl markerControl) return;

            // Every auto-pause marker is cleared by its type first, so only the requested set
            // remains afterwards. ToArray takes the full list before any marker is cleared.
            markerControl.GetMarkers()
                .Where(m => m.IsAutoPauseMarker)
                .ToArray().ForEach(m => markerControl.ClearMarker(m.Type));

            // Each position becomes an active marker that pauses when hit from either direction.
            // The relative position is in seconds.
            foreach (var pos in autoMarksArgs.Positions)
            {
                markerControl.SetMarker(new VideoTimelineMarker
                {
                    Type = pos.TypeId,
                    PauseWhenHit = true,
                    IsActive = true,
                    IsTimeRelative = true,
                    Time = TimeSpan.FromSeconds(pos.RelativePosition),
                    Direction = VideoTimelineMarkerDirection.Both
                });
            }
        }

        /// <summary>
        /// Used for ForwardDefault loads.
        /// </summary>
        private double GetDefaultForwardRateForLoad() => _sessionPlaybackRatePreference.GetForwardRateForClipTransition();

        /// <summary>
        /// Used for BackwardDefault loads.
        /// </summary>
        private double GetDefaultBackwardRateForLoad() => _sessionPlaybackRatePreference.GetBackwardRateForClipTransition();
    }
}
