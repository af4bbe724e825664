// Stand-in of the FFME players (FFMEVideoPlayer, FFMEMultianglePlayer, MediaTimelineVideoPlayer),
// whose source is not in the tree. They sit on the stand-in engine of stubs/FFME, which decodes
// nothing: loading an item reports it as failed (MediaFailed, state Error) and nothing plays. The
// playlist, requested position, settings and time markers are kept as given, and the rectangle the
// media element draws its video in is the video view.
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using Pelberia.VideoPlayer.Core;

namespace Pelberia.VideoPlayer.FFME.Core
{
    /// <summary>
    /// A single-angle player over one media element of type T. It keeps a playlist, a current item,
    /// a requested position, a marker table and a state. Its playback read-outs, such as Position,
    /// the durations, IsOpen and IsPlaying, are fixed at zero or false.
    /// </summary>
    public class FFMEVideoPlayer<T> : IVideoPlayer where T : IMediaControl
    {
        /// <summary>
        /// This is the backing list. Callers see it only through Playlist, a read-only wrapper that
        /// reflects every change made here.
        /// </summary>
        private readonly ObservableCollection<PlaylistItem> _playlist = new ObservableCollection<PlaylistItem>();
        /// <summary>
        /// Markers are keyed by their Id, so a second marker with the same Id replaces the first.
        /// </summary>
        private readonly Dictionary<string, VideoPlayerTimeMarker> _markers = new Dictionary<string, VideoPlayerTimeMarker>();
        /// <summary>
        /// The state starts Closed and changes only through SetState.
        /// </summary>
        private VideoState _state = VideoState.Closed;
        /// <summary>
        /// This holds the last position asked for by LoadPlaylistItem or SeekTo. RequestedPosition
        /// and RequestedTotalPosition both return it, while Position stays zero.
        /// </summary>
        private TimeSpan _requestedPosition;

        public FFMEVideoPlayer(string name, T mediaElement, IHLSCache hlsCache, IHLSProxy hlsProxy,
            bool automaticLogging, bool hlsCaching, string cacheFolder = null, string downloadFolder = null)
        {
            Name = name;
            MediaElement = mediaElement;
            HLSCache = hlsCache;
            HLSProxy = hlsProxy;
            Playlist = new ReadOnlyObservableCollection<PlaylistItem>(_playlist);
            // The video view is the rectangle the media element draws its video in.
            MediaElement.VideoLayoutChanged += (left, top, width, height) =>
            {
                (VideoViewLeft, VideoViewTop, VideoViewWidth, VideoViewHeight) = (left, top, width, height);
                // The view properties are set before this event is raised, so handlers that read
                // VideoViewLeft and the others already see the new rectangle.
                VideoLayoutChanged?.Invoke(left, top, width, height);
            };
        }

        public string Name { get; }
        public T MediaElement { get; }
        public IHLSProxy HLSProxy { get; }
        public IHLSCache HLSCache { get; }

        public ReadOnlyObservableCollection<PlaylistItem> Playlist { get; }
        public PlaylistItem CurrentPlaylistItem { get; private set; }
        /// <summary>
        /// Reads -1 when no item is current, and also when the current item is no longer in the
        /// playlist, because IndexOf then finds nothing.
        /// </summary>
        public int CurrentPlaylistItemIndex => CurrentPlaylistItem == null ? -1 : _playlist.IndexOf(CurrentPlaylistItem);
        public VideoTimelineComponent CurrentAsset => null;
        public TimeSpan? CurrentAssetPosition => null;
        public bool ClipMode { get; set; }
        public TimeSpan RequestedPosition => _requestedPosition;
        public TimeSpan RequestedTotalPosition => _requestedPosition;
        /// <summary>
        /// The actual position never moves. Code that needs the last seek target must read
        /// RequestedPosition instead.
        /// </summary>
        public TimeSpan Position => TimeSpan.Zero;
        public TimeSpan LastValidPosition => TimeSpan.Zero;
        public TimeSpan Duration => TimeSpan.Zero;
        public TimeSpan TotalPosition => TimeSpan.Zero;
        public TimeSpan TotalDuration => TimeSpan.Zero;
        public TimeSpan MinimumVisibleTotalPosition => TimeSpan.Zero;
        public TimeSpan MaximumVisibleTotalPosition => TimeSpan.Zero;
        public double PlaybackRate { get; set; } = 1.0;
        public TimeSpan FrameStepDuration => TimeSpan.Zero;
        public double Volume { get; set; } = 1.0;
        public bool IsMuted { get; set; }
        public bool HasAudio => false;
        public double MaxSpeedForAudio { get; set; } = 8.0;
        public double MinSpeedForAudio { get; set; }
        public bool IsOpening => false;
        public bool IsOpen => false;
        public bool IsPlaying => false;
        public bool LastValidIsPlaying => false;
        public bool IsSeeking => false;
        public bool IsBuffering => false;
        public VideoState State => _state;
        public bool AutoLoadNextItem { get; set; }
        public bool LowPriorityRendering
        {
            // Both accessors pass straight through to the media element, so no value is kept in
            // the player.
            get => MediaElement.LowPriorityRendering;
            set => MediaElement.LowPriorityRendering = value;
        }
        public bool EnableQuickReload { get; set; }
        /// <summary>
        /// These four are set only by the media element's layout callback and stay zero until it
        /// first fires.
        /// </summary>
        public double VideoViewWidth { get; private set; }
        public double VideoViewHeight { get; private set; }
        public double VideoViewLeft { get; private set; }
        public double VideoViewTop { get; private set; }
        public bool IsLivePreviewAvailable => false;
        public bool IsLivePreviewActive => false;
        public int? MaxVideoRenderedHeight { get; set; }
        public Func<string> RetrieveAuthenticationToken { get; set; }
        public int PrefetchMaxThreadsApplication { get; set; }
        public int PrefetchMaxThreadsInstance { get; set; }
        public bool AlwaysPrefetch { get; set; }
        public int MediaEngineFrameBufferSize { get; set; }
        public Func<IEnumerable<HLSVariantDescription>, VideoQuality, HLSVariantDescription> SelectVariant { get; set; }
        /// <summary>
        /// Enumerates the dictionary's live values, so changing markers during that enumeration
        /// throws.
        /// </summary>
        public IEnumerable<VideoPlayerTimeMarker> Markers => _markers.Values;
        public bool ClearMarkersOnLoad { get; set; }

        public event PropertyChangedEventHandler PropertyChanged;
        public event MediaOpenedDelegate MediaOpened;
        public event MediaFailedDelegate MediaFailed;
        public event MediaEndedDelegate MediaEnded;
        public event MediaEndedReverseDelegate MediaEndedReverse;
        public event StateChangedDelegate StateChanged;
        public event MessageLoggedDelegate MessageLogged;
        public event CurrentPlaylistItemChangedDelegate CurrentPlaylistItemChanged;
        public event VideoViewLayoutChangedDelegate VideoLayoutChanged;
        public event Action<TimeSpan, TimeSpan, long, int, int> VideoFrameRendered;
        public event VideoPlayerTimeMarkerHitDelegate MarkerHit;

        protected void RaisePropertyChanged([CallerMemberName] string propertyName = null) =>
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));

        /// <summary>
        /// Replaces the playlist rather than appending to it, and a null playlist just empties it.
        /// Markers are cleared only when ClearMarkersOnLoad is set. With autoLoadPlaylistItem false
        /// or an empty playlist, CurrentPlaylistItem keeps its old value, so its index then reads
        /// -1.
        /// </summary>
        public Task LoadPlaylist(IEnumerable<PlaylistItem> playlist, bool autoLoadPlaylistItem = true, PlaylistItem itemToPlay = null, TimeSpan? position = null, bool? autoPlay = null)
        {
            _playlist.Clear();
            AddPlaylistItems(playlist ?? Enumerable.Empty<PlaylistItem>());
            if (ClearMarkersOnLoad)
                ClearMarkers();
            if (!autoLoadPlaylistItem || _playlist.Count == 0)
                return Task.CompletedTask;
            // itemToPlay takes priority over the first item and is used as given, whether or not
            // the new playlist contains it.
            return LoadPlaylistItem(itemToPlay ?? _playlist[0], position, autoPlay);
        }

        /// <summary>
        /// With no current item this loads index 0 (-1 + 1). Past the last item it does nothing.
        /// </summary>
        public Task LoadNextPlaylistItem() => LoadPlaylistItem(CurrentPlaylistItemIndex + 1);

        /// <summary>
        /// From item 0, or with no current item, the index falls below zero and nothing happens.
        /// </summary>
        public Task LoadPreviousPlaylistItem() => LoadPlaylistItem(CurrentPlaylistItemIndex - 1);

        /// <summary>
        /// An index out of range returns a completed task and changes nothing.
        /// </summary>
        public Task LoadPlaylistItem(int index, TimeSpan? position = null, bool? autoPlay = null) =>
            index >= 0 && index < _playlist.Count ? LoadPlaylistItem(_playlist[index], position, autoPlay) : Task.CompletedTask;

        /// <summary>Makes the item current and reports it as failed: there is no engine to open it.</summary>
        public Task LoadPlaylistItem(PlaylistItem playlistItem, TimeSpan? position = null, bool? autoPlay = null)
        {
            // The item and position are set before any event fires, so handlers see the new
            // current item. The state then moves to Error before MediaFailed is raised.
            var previous = CurrentPlaylistItem;
            CurrentPlaylistItem = playlistItem;
            // A null position means the start of the item.
            _requestedPosition = position ?? TimeSpan.Zero;
            CurrentPlaylistItemChanged?.Invoke(previous, playlistItem);
            RaisePropertyChanged(nameof(CurrentPlaylistItem));
            // StateChanged fires only when the state actually changes, so a second load while
            // already in Error raises no state event. MediaFailed still fires on every load.
            SetState(VideoState.Error);
            MediaFailed?.Invoke(playlistItem,
                new NotSupportedException($"No video engine in this build; cannot open {playlistItem?.Uri}."), MediaErrors.Unknown);
            return Task.CompletedTask;
        }

        /// <summary>
        /// A null argument throws when enumerated, which is why LoadPlaylist passes an empty
        /// sequence in place of null.
        /// </summary>
        public void AddPlaylistItems(IEnumerable<PlaylistItem> playlistItems)
        {
            foreach (var item in playlistItems)
                _playlist.Add(item);
        }

        /// <summary>
        /// Inserting or removing items leaves CurrentPlaylistItem alone. Its index follows it
        /// because CurrentPlaylistItemIndex is looked up on each read.
        /// </summary>
        public void InsertIntoPlaylist(int index, PlaylistItem playlistItem) => _playlist.Insert(index, playlistItem);

        public Task RemoveFromPlaylist(int index)
        {
            // An index outside the list throws here before any task is returned.
            _playlist.RemoveAt(index);
            return Task.CompletedTask;
        }

        public Task RemoveFromPlaylist(PlaylistItem playlistItem)
        {
            // Removing an item that is not in the list changes nothing.
            _playlist.Remove(playlistItem);
            return Task.CompletedTask;
        }

        public Task Play() => Task.CompletedTask;

        public Task Pause() => Task.CompletedTask;

        public Task Stop()
        {
            // Only the state changes. The current item, the playlist and the requested position
            // stay as they are.
            SetState(VideoState.Stopped);
            return Task.CompletedTask;
        }

        public void SeekTo(TimeSpan position, bool canAbortReads = false)
        {
            // The position is stored with no range check, so a negative value is kept as given.
            _requestedPosition = position;
            RaisePropertyChanged(nameof(RequestedPosition));
        }

        /// <summary>
        /// The offset is added to the last requested position, not to Position: from 10 s, two
        /// calls of 5 s each request 20 s.
        /// </summary>
        public void SeekBy(TimeSpan offset, bool canAbortReads = false) => SeekTo(_requestedPosition + offset, canAbortReads);

        public Task SkipFrames(int frames, bool canAbortReads = false) => Task.CompletedTask;

        /// <summary>
        /// Reloads the current item at the requested position with autoPlay unset, which goes
        /// through the same failure path as any other load.
        /// </summary>
        public Task Reload() => CurrentPlaylistItem == null ? Task.CompletedTask : LoadPlaylistItem(CurrentPlaylistItem, _requestedPosition);

        /// <summary>
        /// Returns zero-length arrays rather than null, so callers can read Length directly.
        /// </summary>
        public CachedSegmentsStatus GetCachedStatus() => new CachedSegmentsStatus { IsCached = Array.Empty<bool>(), DurationMs = Array.Empty<double>() };

        public Task Close(bool closeRenderers = true)
        {
            // Clears the current item without raising CurrentPlaylistItemChanged. The playlist and
            // markers are kept.
            CurrentPlaylistItem = null;
            SetState(VideoState.Closed);
            return Task.CompletedTask;
        }

        public bool SetLivePreview(bool active) => false;

        /// <summary>
        /// There is no asset lookup: the given position comes back as both positions, with a null
        /// asset.
        /// </summary>
        public (VideoTimelineComponent, TimeSpan, TimeSpan) GetAssetAndPosition(TimeSpan position) => (null, position, position);

        /// <summary>
        /// A null marker or a null Id throws. A marker whose Id is already present replaces the
        /// stored one.
        /// </summary>
        public void SetMarker(VideoPlayerTimeMarker marker, bool triggerImmediatelyIfPositionBeyondMarker = false) => _markers[marker.Id] = marker;

        public void ClearMarkers() => _markers.Clear();

        public void ClearMarker(string id) => _markers.Remove(id);

        public VideoPlayerTimeMarker GetMarker(string id) => _markers.TryGetValue(id, out var marker) ? marker : null;

        public TimeSpan SetMarkerAtCurrentPosition(VideoPlayerTimeMarker marker)
        {
            // Position is always zero, so the marker lands at zero. The marker object is changed
            // in place and then stored.
            marker.Time = Position;
            SetMarker(marker);
            return marker.Time;
        }

        public TimeSpan MoveMarkerToCurrentPosition(string id)
        {
            var marker = GetMarker(id);
            // An unknown id returns zero and stores nothing.
            if (marker == null)
                return TimeSpan.Zero;
            // A found marker is changed in place, and the table sees the change because it holds
            // that same object.
            marker.Time = Position;
            return marker.Time;
        }

        public ICaptureBitmap Snapshot(CaptureBitmapFormat format = CaptureBitmapFormat.Bmp) => null;

        private void SetState(VideoState state)
        {
            var previous = _state;
            _state = state;
            // Events are raised only on a real change, and StateChanged comes before the property
            // notification.
            if (previous != state)
            {
                StateChanged?.Invoke(previous, state);
                RaisePropertyChanged(nameof(State));
            }
        }

        /// <summary>
        /// Disposes the media element and HLS cache this player was given; HLSProxy is not disposed
        /// here.
        /// </summary>
        public virtual void Dispose()
        {
            MediaElement?.Dispose();
            HLSCache?.Dispose();
        }
    }

    /// <summary>One player per angle over the same playlist; the first angle answers for the whole.</summary>
    public class FFMEMultianglePlayer<T> : FFMEVideoPlayer<T>, IMultiVideoPlayer where T : IMediaControl
    {
        /// <summary>
        /// The first element becomes this player's own. An empty list throws before anything is
        /// built, and a control that is not a T throws InvalidCastException. Each angle gets its
        /// own cache and proxy from the factories.
        /// </summary>
        public FFMEMultianglePlayer(string name, List<IMediaControl> mediaElements, IHLSCacheFactory hlsCacheFactory, IHLSProxyFactory hlsProxyFactory,
            bool automaticLogging, bool hlsCaching, string cacheFolder = null, string downloadFolder = null)
            : base(name, (T)mediaElements[0], hlsCacheFactory.CreateObject(), hlsProxyFactory.CreateObject(), automaticLogging, hlsCaching, cacheFolder, downloadFolder)
        {
            // This instance sits at index 0, so AnglePlayers and Players both cover every angle,
            // this one included.
            AnglePlayers = new List<FFMEVideoPlayer<T>> { this };
            for (int i = 1; i < mediaElements.Count; i++)
                AnglePlayers.Add(new FFMEVideoPlayer<T>(name, (T)mediaElements[i], hlsCacheFactory.CreateObject(), hlsProxyFactory.CreateObject(),
                    automaticLogging, hlsCaching, cacheFolder, downloadFolder));
            // Players is a separate list built once, so later changes to AnglePlayers do not reach
            // it.
            Players = AnglePlayers.Cast<IVideoPlayer>().ToList();
        }

        public List<FFMEVideoPlayer<T>> AnglePlayers { get; }
        public List<IVideoPlayer> Players { get; }
        public bool AutoPlay { get; set; }

        public event MultiViewLayoutChangedDelegate MultiViewLayoutChanged;
        public event PositionChangedByPlayerDelegate PositionChangedByPlayer;
        public event DurationChangedByPlayerDelegate DurationChangedByPlayer;

        public void SetAngle(int playerIdx, string angleId, bool autoLoad = true, bool remember = true) { }
        public void ActivatePlayer(int playerIdx, bool autoLoad = true) { }
        public void DeactivatePlayer(int playerIdx, bool autoClose = true) { }
        /// <summary>
        /// The index is checked only by List, so an index out of range throws.
        /// </summary>
        public void SeekToByPlayer(int playerIndex, TimeSpan time, bool canAbortReads = false) => Players[playerIndex].SeekTo(time, canAbortReads);
        public void SeekByByPlayer(int playerIndex, TimeSpan time, bool canAbortReads = false) => Players[playerIndex].SeekBy(time, canAbortReads);
        public void SkipFramesByPlayer(int playerIndex, int frames, bool canAbortReads = false) { }
        public void PlayByPlayer(int playerIndex) { }
        public void PauseByPlayer(int playerIndex) { }
        public void SeekToSyncPointByPlayer(int playerIndex) { }
        public void SetSyncPointByPlayer(int playerIndex, TimeSpan? position = null) { }
        public void ResetSyncPoints() { }

        /// <summary>
        /// Forwards to LoadPlaylist on this instance only. The first angle's playlist is replaced,
        /// while the other angle players keep theirs.
        /// </summary>
        public Task LoadPlaylistUnsynced(IEnumerable<PlaylistItem> playlist, bool autoLoadPlaylistItem = true, PlaylistItem itemToPlay = null, bool clearRenderers = true,
            bool maintainPositionSameVideo = false, bool maintainPositionDifferentVideo = false, bool? autoPlaySameVideo = null, bool? autoPlayDifferentVideo = null) =>
            LoadPlaylist(playlist, autoLoadPlaylistItem, itemToPlay);

        public override void Dispose()
        {
            // Skipping index 0 keeps the loop from calling this override on itself, which would
            // recurse. base.Dispose then disposes the first angle's element and cache.
            foreach (var player in AnglePlayers.Skip(1))
                player.Dispose();
            base.Dispose();
        }
    }

    /// <summary>One player per timeline track; a timeline loads as failed, since nothing can be opened.</summary>
    public class MediaTimelineVideoPlayer<T> : IMediaTimelineVideoPlayer, IDisposable where T : IMediaControl
    {
        public MediaTimelineVideoPlayer(string name, bool startAttached, List<IMediaControl> mediaElements, IHLSCacheFactory hlsCacheFactory, IHLSProxyFactory hlsProxyFactory,
            bool automaticLogging, bool hlsCaching, string cacheFolder = null, string downloadFolder = null)
        {
            // Builds one FFMEVideoPlayer per element, in list order, each with its own cache and
            // proxy. An empty list gives no track players.
            TrackPlayers = mediaElements.Select(element => new FFMEVideoPlayer<T>(name, (T)element, hlsCacheFactory.CreateObject(), hlsProxyFactory.CreateObject(),
                automaticLogging, hlsCaching, cacheFolder, downloadFolder)).ToList();
            Players = TrackPlayers.Cast<IVideoPlayer>().ToList();
        }

        public List<FFMEVideoPlayer<T>> TrackPlayers { get; }
        public List<IVideoPlayer> Players { get; }
        public bool AutoPlay { get; set; }
        public TimeSpan Position => TimeSpan.Zero;
        public bool InSync => true;
        public bool IsPlaying => false;
        public bool LowPriorityRendering
        {
            // All returns true for an empty list, so with no tracks this reads true.
            get => TrackPlayers.All(p => p.LowPriorityRendering);
            set => TrackPlayers.ForEach(p => p.LowPriorityRendering = value);
        }
        public Func<string, string> ResolveAsset { get; set; }

        public event MultiViewLayoutChangedDelegate MultiViewLayoutChanged;
        public event PositionChangedByPlayerDelegate PositionChangedByPlayer;
        public event DurationChangedByPlayerDelegate DurationChangedByPlayer;
        public event MediaTimelinePositionChangedByPlayerDelegate MediaTimelinePositionChangedByPlayer;
        public event TimelinePositionChangedDelegate TimelinePositionChanged;

        /// <summary>
        /// Always completes with false and loads nothing into the track players.
        /// </summary>
        public Task<bool> LoadTimeline(MediaTimelineDefinition timeline, bool tryMaintainPlayback = false, TimeSpan? initialTimelinePosition = null) => Task.FromResult(false);
        /// <summary>
        /// Sets the requested position of that one track player only. An index out of range throws.
        /// </summary>
        public void SeekToByPlayer(int playerIndex, TimeSpan time, MultiVideoPlayerSeekMode mode = MultiVideoPlayerSeekMode.Timeline, bool canAbortReads = false) => Players[playerIndex].SeekTo(time, canAbortReads);
        public void SeekByByPlayer(int playerIndex, TimeSpan time, bool canAbortReads = false) => Players[playerIndex].SeekBy(time, canAbortReads);
        /// <summary>
        /// Sends the same absolute position to every track player.
        /// </summary>
        public void SeekTo(TimeSpan position, bool canAbortReads = false) => Players.ForEach(p => p.SeekTo(position, canAbortReads));
        /// <summary>
        /// Each track player offsets from its own requested position, so tracks that differed stay
        /// apart by the same amount.
        /// </summary>
        public void SeekBy(TimeSpan amount, bool canAbortReads = false) => Players.ForEach(p => p.SeekBy(amount, canAbortReads));
        public void SkipFrames(int frames, bool canAbortReads = false) { }
        public void SkipFramesByPlayer(int playerIndex, int frames, bool canAbortReads = false) { }
        public void PlayByPlayer(int playerIndex) { }
        public void PauseByPlayer(int playerIndex) { }
        public void SetTrackByPlayer(int playerIndex, string trackId, bool autoload = true) { }
        public void Play() { }
        public void Pause() { }
        /// <summary>
        /// Closes every track player and completes once all of them have finished.
        /// </summary>
        public Task Close() => Task.WhenAll(Players.Select(p => p.Close()));

        /// <summary>
        /// Each track player disposes its own element and cache.
        /// </summary>
        public void Dispose() => TrackPlayers.ForEach(p => p.Dispose());
    }
}
