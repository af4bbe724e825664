using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Threading.Tasks;

namespace Pelberia.VideoPlayer.Core
{
    /// <summary>
    /// Contract for one player instance hosting a playlist; it raises property-change notifications
    /// and must be disposed to release its playback resources.
    /// </summary>
    public interface IVideoPlayer : INotifyPropertyChanged, IDisposable
    {
        /// <summary>
        /// Gets the playlist that is loaded.
        /// </summary>
        ReadOnlyObservableCollection<PlaylistItem> Playlist { get; }

        /// <summary>
        /// Gets the current playist item being played.
        /// </summary>
        PlaylistItem CurrentPlaylistItem { get; }

        /// <summary>
        /// Gets the current playlist item index.
        /// </summary>
        int CurrentPlaylistItemIndex { get; }

        /// <summary>
        /// Gets the current playing asset being played (from the current playlist item - or points to the playlist item itself if no timeline was set up).
        /// </summary>
        VideoTimelineComponent CurrentAsset { get; }

        /// <summary>
        /// The position of the current asset (CurrentAsset property). <b>NULL</b> if no asset is being played.
        /// </summary>
        TimeSpan? CurrentAssetPosition { get; }

        /// <summary>
        /// Indicates whether the seeks are performed on timeline (default: <c>false</c> - follows element bounds - use <b>true</b> to follow the timeline).
        /// </summary>
        bool ClipMode { get; set; }

        /// <summary>
        /// The last requested position.
        /// </summary>
        TimeSpan RequestedPosition { get; }

        /// <summary>
        /// Gets the last requested position based on <see cref="ClipMode"/>.
        /// </summary>
        /// <value>
        /// The last requested position.
        /// </value>
        TimeSpan RequestedTotalPosition { get; }

        /// <summary>
        /// Gets the last read playback position. Returns TimeSpan.Zero if not ready.
        /// </summary>
        TimeSpan Position { get; }

        /// <summary>
        /// Gets the last known known good position reported by the <see cref="Position" /> property.
        /// This property in invalidated when the Position is invalidated.
        /// </summary>
        TimeSpan LastValidPosition { get; }

        /// <summary>
        /// Gets duration in media's time of the current file. Returns TimeSpan.Zero if not ready.
        /// </summary>
        TimeSpan Duration { get; }

        /// <summary>
        /// Gets the playback position across the full timeline.
        /// </summary>
        TimeSpan TotalPosition { get; }

        /// <summary>
        /// Gets the duration of the timeline.
        /// </summary>
        TimeSpan TotalDuration { get; }

        /// <summary>
        /// Gets the minimum visible timeline position - where the timeline starts.
        /// </summary>
        TimeSpan MinimumVisibleTotalPosition { get; }

        /// <summary>
        /// Gets the maximum visible timeline position - where the timeline ends.
        /// </summary>
        TimeSpan MaximumVisibleTotalPosition { get; }

        /// <summary>
        /// Gets or sets the playback rate. Use 1.0 for normal playback. Zero or negative values are ignored.
        /// </summary>
        double PlaybackRate { get; set; }

        /// <summary>
        /// Gets the duration of the frame step.
        /// </summary>
        TimeSpan FrameStepDuration { get; }

        /// <summary>
        /// Gets or sets the volume. Valid values range from 0 to 1.
        /// </summary>
        double Volume { get; set; }

        /// <summary>
        /// Indicates if audio is muted. Use this instead of Volume to control
        /// if you only want to mute and unmute the audio while preserving the
        /// volume level.
        /// </summary>
        bool IsMuted { get; set; }

        /// <summary>
        /// Gets a value indicating whether the media has an audio component.
        /// </summary>
        bool HasAudio { get; }

        /// <summary>
        /// Gets or sets the absolute maximum speed (both forward and in reverse) for audio to play.
        /// Valid values range from 0 to <see cref="double.MaxValue"/>. Zero completely disables audio
        /// playback (silence).
        /// </summary>
        /// <value>
        /// The absolute maximum speed for audio to play.
        /// </value>
        double MaxSpeedForAudio { get; set; }

        /// <summary>
        /// Gets or sets the absolute minimum speed (both forward and in reverse) for audio to play.
        /// Valid values range from 0 to <see cref="double.MaxValue"/>. Zero has no effect - there is no lower limit.
        /// </summary>
        /// <value>
        /// The absolute minimum speed for audio to play.
        /// </value>
        double MinSpeedForAudio { get; set; }

        /// <summary>
        /// Gets a value indicating whether this instance is opening either the MediaStream, Source or AudioSource.
        /// </summary>
        bool IsOpening { get; }

        /// <summary>
        /// Gets a value indicating whether either the MediaStream, Source or AudioSource have been successfully opened and rendering is possible.
        /// </summary>
        bool IsOpen { get; }

        /// <summary>
        /// Gets a value indicating whether the current media is playing.
        /// </summary>
        bool IsPlaying { get; }

        /// <summary>
        /// Gets a value indicating whether the value of IsPlaying is known to be valid.
        /// MediaPlayer.IsPlaying can be invalidated when a seek happens.
        /// </summary>
        bool LastValidIsPlaying { get; }

        /// <summary>
        /// Gets a value indicating whether the current media is being seeked.
        /// </summary>
        bool IsSeeking { get; }

        /// <summary>
        /// Gets a value indicating whether the current media is buffering.
        /// </summary>
        bool IsBuffering { get; }

        /// <summary>
        /// Gets the current state of the media foundation player.
        /// </summary>
        VideoState State { get; }

        /// <summary>
        /// If enabled (default: <b>true</b>) will play automatically when a new playlist item is opened.
        /// </summary>
        bool AutoLoadNextItem { get; set; }

        /// <summary>
        /// Indicates whether seeks should be reported with low priority, allowing them to be cancelled quicker (i.e. to allow multiple seeks in rapid succession). Defaults to <c>true</c>.
        /// </summary>
        bool LowPriorityRendering { get; set; }

        /// <summary>
        /// Enables the flash reload mode - best used when seeking between files that requires a quick switch between assets.
        /// </summary>
        bool EnableQuickReload { get; set; }

        /// <summary>
        /// The current width for video viewing area.
        /// </summary>
        double VideoViewWidth { get; }

        /// <summary>
        /// The current height coordinate for video viewing area.
        /// </summary>
        double VideoViewHeight { get; }

        /// <summary>
        /// The current left cordinate for video viewing area.
        /// </summary>
        double VideoViewLeft { get; }

        /// <summary>
        /// The current top coordinate for video viewing area.
        /// </summary>
        double VideoViewTop { get; }

        /// <summary>
        /// Indicates whether the live preview is available (for adaptive streaming only - requires a url with the livepreview/timeline parameters).
        /// </summary>
        bool IsLivePreviewAvailable { get; }

        /// <summary>
        /// Defines whether the live preview mode is active (for adaptive streaming only).
        /// </summary>
        bool IsLivePreviewActive { get; }

        /// <summary>
        /// Gets/sets the maximum video quality that can be rendered.
        /// </summary>
        int? MaxVideoRenderedHeight { get; set; }


        /// <summary>
        /// Callback the player can invoke to obtain an authentication token when it needs one; it
        /// may be left unset.
        /// </summary>
        Func<string> RetrieveAuthenticationToken { get; set; }
        #region Events

        /// <summary>
        /// Raised when a media has been successfully opened.
        /// </summary>
        event MediaOpenedDelegate MediaOpened;

        /// <summary>
        /// Raised when a video file fails to open.
        /// </summary>
        event MediaFailedDelegate MediaFailed;

        /// <summary>
        /// Raised when a video finishes playing.
        /// </summary>
        event MediaEndedDelegate MediaEnded;

        /// <summary>
        /// Raised when a video finishes playing backwards.
        /// </summary>
        event MediaEndedReverseDelegate MediaEndedReverse;

        /// <summary>
        /// Raised when the current state of the player has changed.
        /// </summary>
        event StateChangedDelegate StateChanged;

        /// <summary>
        /// Raised for log messages; the type carries one LogMessageType flag value.
        /// </summary>
        event MessageLoggedDelegate MessageLogged;

        /// <summary>
        /// Raised when the current playlist item changes, alongside the CurrentPlaylistItem
        /// property notification.
        /// </summary>
        event CurrentPlaylistItemChangedDelegate CurrentPlaylistItemChanged;

        /// <summary>
        /// Raised when the video viewing area moves or resizes, with the same left, top, width and
        /// height the VideoView properties report.
        /// </summary>
        event VideoViewLayoutChangedDelegate VideoLayoutChanged;

        /// <summary>
        /// Raised per rendered frame with two time values, a long and two ints; the meaning of each
        /// argument is set by the implementation, so check it before relying on the order.
        /// </summary>
        event Action<TimeSpan, TimeSpan, long, int, int> VideoFrameRendered;

        #endregion

        #region Methods

        /// <summary>
        /// Sets the <see cref="PlaylistItem"/> collection to be played. Optionally can pass a specific playlist item in case a seek is needed.
        /// </summary>
        /// <param name="playlist">The playlist to be played (can be null or empty to simply clear the player).</param>
        /// <param name="autoLoadPlaylistItem">If set to <c>true</c> it will automatically load the playlist item (use <c>false</c> to only change the playlist).</param>
        /// <param name="itemToPlay">The item to play (can be null so it will start playing from the first position).</param>
        /// <param name="position">The position into the playlist item to be played (can be null to play from the start).
        /// <strong>Attention:</strong> This parameter will be ignored if no playlist item is passed.
        /// </param>
        Task LoadPlaylist(IEnumerable<PlaylistItem> playlist, bool autoLoadPlaylistItem = true, PlaylistItem itemToPlay = null, TimeSpan? position = null, bool? autoPlay = null);

        /// <summary>
        /// Loads the next playlist item.
        /// </summary>
        /// <returns></returns>
        Task LoadNextPlaylistItem();

        /// <summary>
        /// Loads the previous playlist item.
        /// </summary>
        /// <returns></returns>
        Task LoadPreviousPlaylistItem();

        /// <summary>
        /// Loads the playlist item with the given index.
        /// </summary>
        /// <param name="index">The index.</param>
        /// <param name="position">The position.</param>
        /// <param name="autoPlay">if set to <c>true</c> [automatic play].</param>
        Task LoadPlaylistItem(int index, TimeSpan? position = null, bool? autoPlay = null);

        /// <summary>
        /// Loads the playlist item.
        /// </summary>
        /// <param name="playlistItem">The playlist item.</param>
        /// <param name="position">The position.</param>
        /// <param name="autoPlay">if set to <c>true</c> [automatic play].</param>
        /// <returns></returns>
        Task LoadPlaylistItem(PlaylistItem playlistItem, TimeSpan? position = null, bool? autoPlay = null);

        /// <summary>
        /// Adds playlist items to the end of the list.
        /// </summary>
        /// <param name="playlistItems">The playlist items to be added.</param>
        void AddPlaylistItems(IEnumerable<PlaylistItem> playlistItems);

        /// <summary>
        /// Inserts into the playlist providing an index that must be smaller than the playlist count.
        /// </summary>
        /// <param name="index">The index.</param>
        /// <param name="playlistItem">The playlist item.</param>
        void InsertIntoPlaylist(int index, PlaylistItem playlistItem);

        /// <summary>
        /// Removes the playlist item provided by its index.
        /// </summary>
        /// <param name="index">The index.</param>
        Task RemoveFromPlaylist(int index);

        /// <summary>
        /// Removes an item from the playlist.
        /// </summary>
        /// <param name="playlistItem">The playlist item.</param>
        /// <returns></returns>
        Task RemoveFromPlaylist(PlaylistItem playlistItem);

        /// <summary>
        /// Plays the media forwards from the current position if not playing.
        /// </summary>
        /// <exception cref="System.InvalidOperationException">MediaPlayer is not open</exception>
        Task Play();

        /// <summary>
        /// Pauses the media if currently playing forwards at normal speed or playing backwards at a speed of -1x.
        /// </summary>
        Task Pause();

        /// <summary>
        /// Stops the media if playing or paused.
        /// </summary>
        Task Stop();

        /// <summary>
        /// Seeks the media to the specified position. Provide TimeSpan.Zero to seek to the beginning of the media.
        /// Provide TimeSpan.FromSeconds(MediaPlayer.NaturalDuration.Value) to seek to the media's natural duration.
        /// </summary>
        /// <param name="position">The position.</param>
        /// <param name="canAbortReads">Only a one seek can be pending at a time - this means that file/network reads can be aborted for a new seek operation to occur.</param>
        void SeekTo(TimeSpan position, bool canAbortReads = false);

        /// <summary>
        /// Seeks the media by the specified offset starting at the current playback position.
        /// </summary>
        /// <param name="offset">The offset.</param>
        /// <param name="canAbortReads">Only a one seek can be pending at a time - this means that file/network reads can be aborted for a new seek operation to occur.</param>
        void SeekBy(TimeSpan offset, bool canAbortReads = false);

        /// <summary>
        /// Plays the media forwards or backwards from the current position if not playing.
        /// Or pauses playback if playing and given a frames count equal to zero.
        /// </summary>
        /// <param name="frames">The number of frames to step by. If zero, it pauses playback.</param>
        Task SkipFrames(int frames, bool canAbortReads = false);

        /// <summary>
        /// Reloads the current playlist item at the current position. An alternative for adaptive streaming reset of contents.
        /// </summary>
        Task Reload();

        /// <summary>
        /// Gets the HLS cache - only relevant if the media is a non progressive manifest.
        /// </summary>
        IHLSCache HLSCache { get; }

        /// <summary>
        /// Gets the cached status for the current accessed HLS content.
        /// </summary>
        /// <returns></returns>
        CachedSegmentsStatus GetCachedStatus();

        /// <summary>
        /// Gets the number of prefetch threads being used at the application level.
        /// </summary>
        int PrefetchMaxThreadsApplication { get; set; }

        /// <summary>
        /// Gets the number of prefetch threads being used at the instance level.
        /// </summary>
        int PrefetchMaxThreadsInstance { get; set; }

        /// <summary>
        /// Defines whether content is always downloaded (even if the file exist in cache).
        /// </summary>
        bool AlwaysPrefetch { get; set; }

        /// <summary>
        /// Gets the media engine frame buffer size.
        /// </summary>
        int MediaEngineFrameBufferSize { get; set; }

        /// <summary>
        /// Clears any loaded video, audio or stream. It also releases DirectX surfaces and D3D device locks.
        /// This closes the MediaPlayer and resets all properties to their default values.
        /// </summary>
        /// <param name="closeRenderers">To close renderers or not (if not closed, media exhibits better reconnect performance).</param>
        Task Close(bool closeRenderers = true);

        /// <summary>
        /// Gets or sets the select variant - used to check and override the current selected variant stream in adaptive streaming.
        /// </summary>
        /// <value>
        /// The select variant.
        /// </value>
        Func<IEnumerable<HLSVariantDescription>, VideoQuality, HLSVariantDescription> SelectVariant { get; set; }

        /// <summary>
        /// Sets the Live Preview mode on or off if the stream has timeline and live manifest references (it will try to use the main manifest to check for them).
        /// </summary>
        /// <param name="active">Active Live Preview Mode (from the manifest).</param>
        bool SetLivePreview(bool active);

        /// <summary>
        /// Gets the asset and position corresponding to a position (the absolute timeline position).
        /// </summary>
        /// <param name="position">The position.</param>
        ValueTuple<VideoTimelineComponent, TimeSpan, TimeSpan> GetAssetAndPosition(TimeSpan position);

        /// <summary>
        /// Gets the current markers hit notifications.
        /// </summary>
        IEnumerable<VideoPlayerTimeMarker> Markers { get; }

        /// <summary>
        /// Indicates whether call ClearMarkers should be called on load.
        /// </summary>
        bool ClearMarkersOnLoad { get; set; }

        /// <summary>
        /// Sets a time marker - it will be triggered whenever the playback hits or goes over the marker position.
        /// <remarks>Marker will be assumed to be in the <see cref="ClipMode"/> current set (TimelineMode or ElementMode).</remarks>
        /// </summary>
        /// <param name="marker">The marker.</param>
        /// <param name="triggerImmediatelyIfPositionBeyondMarker">Indicates whether the marker should be invoked immediatelly if its position was reached/overpassed.</param>
        void SetMarker(VideoPlayerTimeMarker marker, bool triggerImmediatelyIfPositionBeyondMarker = false);

        /// <summary>
        /// Clears all current markers.
        /// </summary>
        void ClearMarkers();

        /// <summary>
        /// Removes a marker based on it's ID.
        /// </summary>
        /// <param name="id">The id of the marker.</param>
        void ClearMarker(string id);

        /// <summary>
        /// Gets the information of a specific marker.
        /// </summary>
        /// <param name="id">The id.</param>
        /// <returns></returns>
        VideoPlayerTimeMarker GetMarker(string id);

        /// <summary>
        /// Event raised when a marker position has been reached by the player.
        /// This event will be raised only once ("one shot timer" setting) for each marker that is hit by the player on either the "Timeline" or "Element" positions tracking modes.
        /// </summary>
        event VideoPlayerTimeMarkerHitDelegate MarkerHit;

        /// <summary>
        /// Sets a marker using the current <see cref="Position" />.
        /// This method can be used independently of the <see cref="SetMarker" /> that requires a position to be defined.
        /// </summary>
        /// <param name="marker">Only the marker information will be used,
        /// the marker <see cref="VideoPlayerTimeMarker.Position">Position</see> will be updated
        /// according to the <see cref="ClipMode">current mode</see> (element or timeline)</param>
        /// <returns>
        /// The new position set to the marker.
        /// </returns>
        TimeSpan SetMarkerAtCurrentPosition(VideoPlayerTimeMarker marker);

        /// <summary>
        /// Moves a marker to the current position using the current <see cref="Position" />.
        /// </summary>
        /// <param name="id">The marker id.</param>
        /// <returns></returns>
        /// <exception cref="System.ArgumentNullException">id</exception>
        TimeSpan MoveMarkerToCurrentPosition(string id);

        /// <summary>
        /// Captures the current video frame.
        /// </summary>
        /// <param name="format">The output format.</param>
        /// <returns></returns>
        ICaptureBitmap Snapshot(CaptureBitmapFormat format = CaptureBitmapFormat.Bmp);

        #endregion
    }
}
