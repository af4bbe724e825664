/*
 * Extends IVideoPlayer with several indexed players and adds per-index activation, angle
 * selection, seeking, frame skipping, play and pause, and sync point handling. It also adds
 * LoadPlaylistUnsynced, events that report position and duration per player, and a layout-change
 * event.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Threading.Tasks;

namespace Pelberia.VideoPlayer.Core
{
    public interface IMultiVideoPlayer : IVideoPlayer, INotifyPropertyChanged, IDisposable
    {
        bool AutoPlay { get; set; }

        /// <summary>
        /// autoLoad and remember both default to true.
        /// </summary>
        void SetAngle(int playerIdx, string angleId, bool autoLoad = true, bool remember = true);

        void ActivatePlayer(int playerIdx, bool autoLoad = true);
        void DeactivatePlayer(int playerIdx, bool autoClose = true);

        event MultiViewLayoutChangedDelegate MultiViewLayoutChanged;

        List<IVideoPlayer> Players { get; }

        void SeekToByPlayer(int playerIndex, TimeSpan time, bool canAbortReads = false);
        void SeekByByPlayer(int playerIndex, TimeSpan time, bool canAbortReads = false);
        void SkipFramesByPlayer(int playerIndex, int frames, bool canAbortReads = false);

        void PlayByPlayer(int playerIndex);
        void PauseByPlayer(int playerIndex);

        void SeekToSyncPointByPlayer(int playerIndex);
        void SetSyncPointByPlayer(int playerIndex, TimeSpan? position = null);

        void ResetSyncPoints();

        /// <summary>
        /// Every option after the playlist has a default. The two autoplay options are nullable, so
        /// they accept null as a third value besides true and false.
        /// </summary>
        Task LoadPlaylistUnsynced(IEnumerable<PlaylistItem> playlist, bool autoLoadPlaylistItem = true, PlaylistItem itemToPlay = null, bool clearRenderers = true, bool maintainPositionSameVideo = false, bool maintainPositionDifferentVideo = false, bool? autoPlaySameVideo = null, bool? autoPlayDifferentVideo = null);

        event PositionChangedByPlayerDelegate PositionChangedByPlayer;
        event DurationChangedByPlayerDelegate DurationChangedByPlayer;
    }
}
