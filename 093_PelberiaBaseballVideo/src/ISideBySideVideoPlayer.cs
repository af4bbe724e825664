/*
 * Extends the multi-angle player with child players that are shown side by side or overlaid.
 * Per-player members take an int playerIndex, whose values SideBySidePlayerIndex names. Sync
 * points, autoplay and lock-time flags coordinate the players, and an opacity value supports
 * overlay mode. LoadPlaylistUnsynced loads assets by default with reload true and Medium quality.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows.Input;
using Pelberia.Baseball.Model.Games;
using Pelberia.Common.Collections;

namespace Pelberia.Baseball.Video
{
    public interface ISideBySideVideoPlayer : IMultiAngleVideoPlayer
    {
        bool IsSideBySideMode { get; }
        IList<IChildVideoPlayer> VideoPlayers { get; }
        Task PauseByPlayer(int playerIndex);
        Task PlayByPlayer(int playerIndex, bool recordingStarted = false);
        Task ResetSyncPoints();
        /// <summary>
        /// This is synchronous, unlike its per-player neighbours, and returns a bool; needsPause
        /// defaults to false.
        /// </summary>
        bool SeekToByPlayer(int playerIndex, TimeSpan time, bool needsPause = false);
        Task GotoSyncPoint(int playerIndex);
        Task SetSyncPoint(int playerIndex, TimeSpan? position = null, double? seek = null);
        Task SkipFramesByPlayer(int playerIndex, int frames);
        Task SkipFramesBackwardByPlayer(int playerIndex);
        Task SkipFramesForwardByPlayer(int playerIndex);
        ICommand SetSyncPointCommand { get; set; }
        ICommand GotoSyncPointCommand { get; set; }
        bool IsAutoplay { get; set; }
        bool IsLockTime { get; set; }

        Task LoadPlaylistUnsynced(IEnumerable<VideoAsset> videoAssets, bool reload = true,
            VideoQuality videoQuality = VideoQuality.Medium, VideoAsset selected = null);

        ICommand VideoPlayerSetAutoplayCommand { get; set; }
        ICommand VideoPlayerSetLockTimeCommand { get; set; }
        int SelectedLeftPlaylistIndex { get; set; }
        int SelectedRightPlaylistIndex { get; set; }
        bool IsBottomShowPlayListViewMode { get; set; }
        ICommand PlayPauseByPlayerCommand { get; set; }
        bool IsOverlay { get; set; }
        ICommand ResetAllOverlayCommand { get; }
        double VideoOpacity { get; set; }
    }
    /// <summary>
    /// Left and Right take 0 and 1, with Main below them at -1 and None above at 2, so casting to
    /// int gives those numbers for playerIndex arguments.
    /// </summary>
    public enum SideBySidePlayerIndex { Main = -1, Left = 0, Right = 1, None = 2 }
}
