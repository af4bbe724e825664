/*
 * Declares the core single-player contract. It exposes transport commands for binding, read-only
 * playback state, settable volume, quality and rate, and async methods to load a playlist, select
 * assets and seek. LoadPlayList returns an int and takes many optional flags. Members for angle
 * selection, the stopwatch offset and per-angle asset info serve multi-angle players. Consumers
 * learn that an asset has finished through the AssetEnded event. GetAssetAndPosition maps a
 * position to a tuple of an asset id, a position within that asset and a total duration.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Threading.Tasks;
using System.Windows.Input;
using Pelberia.Baseball.Model.Games;

namespace Pelberia.Baseball.Video
{
    public interface IVideoPlayer : INotifyPropertyChanged, IDisposable
    {
        ICommand ExitFullScreenCommand { get; }
        ICommand EnterFullScreenCommand { get; }
        ICommand FramesBackwardCommand { get; }
        ICommand FramesForwardCommand { get; }
        ICommand SecondsBackwardCommand { get; }
        ICommand SecondsForwardCommand { get; }
        ICommand ReplayCommand { get; }
        ICommand PlayCommand { get; }
        ICommand PlayPauseCommand { get; }
        ICommand PauseCommand { get; }
        ICommand PreviousVideoCommand { get; set; }
        ICommand NextVideoCommand { get; set; }
        ImageRawData CacheProgressBitmapArray { get; }
        VideoAsset SelectedAsset { get; }
        int SelectedPlaylistIndex { get; }
        TimeSpan Position { get; }
        TimeSpan Duration { get; }
        int FramesPerSecond { get; }
        TimeSpan FrameStepDuration { get; }
        double PlaybackProgress { get; }
        bool IsFullScreen { get; }
        bool IsPlaying { get; }
        bool IsPlaybackProgressChanging { get; }
        bool IsSeeking { get; }
        bool IsLoading { get; }
        bool IsMuted { get; set; }
        double Volume { get; set; }
        bool IsEnabled { get; set; }
        bool IsBuffering { get; }
        double ActualVolume { get; set; }
        bool IsClipMode { get; set; }
        VideoQuality VideoQuality { get; set; }
        double PlaybackRate { get; set; }
        bool LimitPrefetchingToClipEnd { get; set; }
        /// <summary>
        /// This is write-only, with no getter, so consumers cannot read the current setting back
        /// through this interface.
        /// </summary>
        bool AutoPlayAllAssets { set; }

        Task SetSelectedAsset(VideoAsset asset, bool forceLoad = true, bool autoPlay = true);

        /// <summary>
        /// There are two SeekTo overloads: one takes a double percentage and returns nothing, the
        /// other takes a TimeSpan and returns a bool; SeekToAsync is the awaitable TimeSpan form.
        /// </summary>
        void SeekTo(double percentagePosition, bool needsPause = false);
        bool SeekTo(TimeSpan time);
        void SkipSeconds(int seconds);
        Task<bool> SeekToAsync(TimeSpan time);
        Task SkipFrames(int framesToSkip);
        Task Play(bool recordingStarted = false);
        Task Pause();
        Task PauseSilently();
        Task Replay();
        Task TogglePlayPause();
        Task BeginChangePlaybackProgress();
        Task EndChangePlaybackProgress();
        Task ClosePlayer();
        void StopRecording();
        Task SetMarkerAndPlay(TimeSpan position);

        /// <summary>
        /// The defaults are autoPlay true, reload false, Medium quality, tryPreserveState and
        /// setCurrentAngle true, selectedItemIndex -1 and playbackRate 1.0, so callers pass only
        /// what differs.
        /// </summary>
        Task<int> LoadPlayList(IReadOnlyCollection<VideoAsset> videoAssets, bool autoPlay = true,
             bool reload = false, VideoQuality videoQuality = VideoQuality.Medium, VideoAsset selected = null,
             bool tryPreserveState = true, bool setCurrentAngle = true, int selectedItemIndex = -1, double playbackRate = 1.0);


        Task LoadPlaylistForEditMode(VideoAsset videoAsset, VideoQuality videoQuality);
        /// <summary>
        /// Takes a predicate over two assets that returns a bool, which lets the caller decide when
        /// two assets count as matching.
        /// </summary>
        void SetAssetComparator(Func<VideoAsset, VideoAsset, bool> assetComparator);

        string CurrentAngle { get; set; }
        string SelectedVideoAssetType { get; set; }
        string SelectedPreroll { get; set; }
        TimeSpan InitialPosition { get; }
        Task SelectVideoByIndex(int nextVideoIndex);
        void SetCurrentAngle(VideoAsset asset);
        void SetCurrentAngleAndStartVideoBeforeInPoint(string angleName, TimeSpan selectedStartVideoBeforeInPoint);
        bool IsStopwatchVisible { get; }
        TimeSpan EditModeInOutPointOffset { get; }
        /// <summary>
        /// Keyed by camera angle, each entry lists named items, each with an optional TimeSpan
        /// start before the in point.
        /// </summary>
        Dictionary<VideoCameraAngle, IEnumerable<(string name, TimeSpan? startVideoBeforeInPoint)>> GameAssetsInfo { get; set; }
        public string[] SelectedPlaylistItemAssetIds { get; }

        void SetSyncPoint(double seek);

        event EventHandler<AssetEndedEventArgs> AssetEnded;

        (string assetId, TimeSpan assetPosition, TimeSpan totalDuration) GetAssetAndPosition(TimeSpan position);
    }
}
