/*
 * Holds the settings handed to a side-by-side video comparison, and part of the view model that
 * wires its player controls. The controls send the selected playlist to an external editor, reset
 * state when the application state changes, and react to asset-type and preroll changes. They also
 * route navigation keys either to the video player or to overlay adjustment. When overlay is on
 * and either adjust toggle is set, next, previous and frame-step become one-unit nudges through
 * AdjustVideos instead of playback commands. Opacity and zoom handlers write
 * VideoPlayer.VideoOpacity or VideoZoomPercentage directly.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Subjects;
using System.Reactive.Linq;
using System.Reactive.Disposables;
using System.Threading.Tasks;
using ReactiveUI;
using ReactiveUI.SourceGenerators;
using Pelberia.Api;
using Pelberia.Baseball.Model.Games;
using Pelberia.Baseball.Model.Practice;
using Pelberia.Baseball.Video;
using Pelberia.Baseball.Core.Services;
using Pelberia.Baseball.Resources;
using Pelberia.Common;
using Pelberia.Common.Services;
using Pelberia.Baseball.Configuration;

using Pelberia.Baseball.App;
using Pelberia.Baseball.Core.Services.VideoPrerolls;
using System.IO;
using LanvaLix;
using Pelberia.Baseball.Video.EditorApp;
using CoreErrors = Pelberia.Baseball.Resources.Core.Errors;
using Pelberia.Common.ViewModels;

namespace Pelberia.Baseball.Core.ViewModels.Games
{
    /// <summary>
    /// A plain property bag with no validation. IsFromSingleGame and IsPracticeGame are both
    /// computed from GameType, so at most one of them can be true.
    /// </summary>
    public class VideoCompareSideBySideSettings
    {
        /// <summary>
        /// Gets or sets the collection of video assets to display in the side-by-side comparison.
        /// </summary>
        public IEnumerable<VideoAsset> Assets { get; set; }

        /// <summary>
        /// Gets or sets the options that determine which types of video assets should be shown in the comparison view.
        /// </summary>
        public ShowVideoAssetsOptions ShowVideoAssetsOptions { get; set; }

        /// <summary>
        /// Gets or sets the user's preferred pitch event selection, used to update the UI after initialization.
        /// </summary>
        public IPitchEvent PreferredSelection { get; set; }

        /// <summary>
        /// Gets or sets the mode that determines how videos are compared (e.g., side-by-side, overlay).
        /// </summary>
        public VideoCompareMode VideoCompareMode { get; set; }

        /// <summary>
        /// Gets or sets whether pickoff assets should be shown in the comparison.
        /// </summary>
        public bool ShowPickoffs { get; set; }

        /// <summary>
        /// Gets or sets the type of game for the comparison session (e.g., from a single game, practice game).
        /// </summary>
        public GameType GameType { get; set; }

        /// <summary>
        /// Gets whether the comparison is originating from a single game context.
        /// </summary>
        public bool IsFromSingleGame => GameType == GameType.SingleGame;

        /// <summary>
        /// Gets whether the comparison is originating from a practice game context.
        /// </summary>
        public bool IsPracticeGame => GameType == GameType.PracticeGame;

        /// <summary>
        /// Gets or sets the type of practice session, if applicable.
        /// </summary>
        public PracticeSessionType PracticeType { get; set; }

        /// <summary>
        /// Gets or sets the VideoAsset selected within the parent flyout player.
        /// </summary>
        public VideoAsset LastSelectedVideo { get; set; }

        /// <summary>
        /// Gets or sets whether the player is at-bat video mode.
        /// </summary>
        public bool IsAtBatVideoMode { get; set; }

        /// <summary>
        /// Gets or sets whether the playlist is for a pickoff or baserunners report
        /// </summary>
        public bool IsPickoffOrBaserunnersReport { get; set; }

        /// <summary>
        /// Gets or sets whether the player is being initialized from a player
        /// </summary>
        public bool IsInitializedFromPlayer { get; set; }

        /// <summary>
        /// Gets or sets the name of the playlist
        /// </summary>
        public string PlaylistName { get; set; } = "";
    }

    public sealed partial class SideBySideVideoViewModel: RoutableViewModelBase, IRootViewModel
    {
        /// <summary>
        /// Selects which property AdjustVideos changes. None uses -1 so that it stays outside the
        /// 0-based values 0 to 3. Next and previous use UpOrDown, frame steps use LeftOrRight, and
        /// the filter helpers use Zoom or Opacity.
        /// </summary>
        private enum AdjustVideo
        {
            None = -1,
            LeftOrRight = 0,
            UpOrDown = 1,
            Zoom = 2,
            Opacity = 3
        }

        /// <summary>
        /// Fixes the left player as the selected one and tags the send with source "footer". Unlike
        /// the full-screen variant, it leaves full screen as it is.
        /// </summary>
        private async Task SendLeftVideoPlayListToEditor(IEditorLauncher editorLauncher, string angle)
        {
            SelectedPlayerIndex = 0;
            await SendToNetEditorAsync(editorLauncher, angle, 0, "footer");
        }

        /// <summary>
        /// Exits full screen before the editor is launched, so the player is no longer full screen
        /// when the editor takes over.
        /// </summary>
        private async Task SendLeftVideoPlayListToEditorFullScreen(IEditorLauncher editorLauncher, string angle)
        {
            SelectedPlayerIndex = 0;
            VideoPlayer.ExitFullScreenCommand.Execute(null);
            await SendToNetEditorAsync(editorLauncher, angle, 0, "fullscreen");
        }

        /// <summary>
        /// Item1 is the player index and is used as both the selection and the tracked player id.
        /// Item2 is the angle. Item3 is the source, which falls back to "playerHeader" when null.
        /// </summary>
        private async Task SendRightVideoPlayListToEditor(IEditorLauncher editorLauncher, Tuple<int, string, string> tuple)
        {
            SelectedPlayerIndex = tuple.Item1;
            VideoPlayer.ExitFullScreenCommand.Execute(null);

            await SendToNetEditorAsync(editorLauncher, tuple.Item2, tuple.Item1, tuple.Item3 ?? "playerHeader");
        }

        /// <summary>
        /// Flow: resolve the angle, copy the selected playlist, track the attempt, launch the
        /// editor, log, pause playback, then clear the status text after three seconds. Any
        /// exception goes to the catch block, which reports the failure instead of rethrowing.
        /// </summary>
        private async Task SendToNetEditorAsync(IEditorLauncher editorLauncher, string angle, int? playerId, string source)
        {
            try
            {
                // A null angle means use whatever angle the player currently shows.
                if (angle == null)
                {
                    angle = VideoPlayer.CurrentAngle;
                }

                // The mapping can itself return null, so the check below tests the mapped value
                // rather than the input.
                angle = VideoPlayer.GetAngleNameForEditor(angle);
                var assets = SelectedPlayList.ToArray();
                // When no editor angle results, assets without video are dropped; only Item1 of
                // the returned tuple, the kept assets, is used.
                if (angle == null)
                {
                    assets = assets.RemoveNoVideoAssets().Item1;
                }

                TrackSendToEditorAttempt(angle, playerId, source);
                // The editor reports progress through the callback. The callback may run off the
                // UI thread, so it is marshalled back before it sets SendToEditorStatus.
                await editorLauncher.LaunchEditorAndSendPlaylist(
                    assets,
                    status => ViewModelBase.EnsureInvokeOnUI(() => SendToEditorStatus = status.Message),
                    ConfigurationProvider.IsBaseball,
                    angle);
                LogSendPlaylistToEditor(angle);
                await VideoPlayer.PauseSilently();

                // A one-tick timer on the main-thread scheduler. The subscription clears the
                // status after three seconds, and awaiting the sequence keeps this task from
                // finishing until a tick has arrived.
                var clearStatus = Observable.Interval(TimeSpan.FromSeconds(3), RxApp.MainThreadScheduler).Take(1);
                clearStatus.Subscribe(_ => SendToEditorStatus = "");
                await clearStatus;
            }
            catch (Exception ex)
            {
                // On failure the status text, the log and a modal dialog all report the error. The
                // status is then cleared after three seconds without the method waiting for it.
                SendToEditorStatus = CoreErrors.SendFailed;
                this.LogError("PelberiaData", ex);
                _notificationService.ShowCustomMessage(CoreErrors.SendFailed, CoreErrors.ErrorHeader, MessageButtons.OK, MessageIcon.Error);
                Observable.Interval(TimeSpan.FromSeconds(3), RxApp.MainThreadScheduler)
                    .Take(1)
                    .Subscribe(_ => SendToEditorStatus = "");
            }
        }

        /// <summary>
        /// Returns the player to its defaults: overlay, autoplay, time lock and event info are off,
        /// the playlist view is shown, and per-player caches, selections and per-chart filters are
        /// emptied.
        /// </summary>
        private void ResetOnApplicationStateChange(int playersCount, IConfigurationProvider configurationProvider)
        {
            UpdateAndSetDefaultVideoAssetTypesAndPrerolls(configurationProvider);
            VideoPlayer.ShouldDisplayEventInfo = false;
            VideoPlayer.IsAutoplay = false;
            VideoPlayer.IsLockTime = false;
            VideoPlayer.IsOverlay = false;
            VideoPlayer.ClearState();
            ShowPlaylistView(true);
            // One slot per player, all null until names are assigned; for example, a count of 2
            // gives two empty slots.
            _playlistNames = new string[playersCount];
            _prerollServices.DoNow(p => p.Clear());
            _dataPanelAssets.DoNow(d => d.Clear());
            _playlistWithPickoffs.DoNow(d => d.Clear());
            // -1 is the no-selection value for the shared index and for both side lists.
            SelectedVideoIndex = -1;
            LeftPlayListSelectedIndex = -1;
            RightPlayListSelectedIndex = -1;
            _selectedCameraAngleFilterAnglesPerChart.Clear();
            _mainFilterPerChart.Clear();
        }

        /// <summary>
        /// Maps the player index to its pickoff playlist side before testing the asset.
        /// </summary>
        private bool IsPickoffForPlayer(VideoAsset asset, int playerIndex)
        {
            return IsPickoff(asset, GetPickoffPlayListSide(playerIndex));
        }

        /// <summary>
        /// Reloads first and logs afterwards. An unknown name falls back to the first asset type,
        /// and an empty list logs VideoAssetType.Pitch.
        /// </summary>
        private void HandleSelectedAssetTypeChanged(string assetType, int playerIndex, IChildVideoPlayer player)
        {
            ReloadPlaylistAndKeepSelection(player);
            var selectedType = VideoAssetTypes.FirstOrDefault(s => s.Name == assetType)
                ?? VideoAssetTypes.FirstOrDefault();
            OnSelectedAssetTypeChangedLogging(selectedType?.Model ?? VideoAssetType.Pitch, playerIndex);
        }

        private void HandleSelectedPrerollChanged(string selectedPreroll, int playerIndex, IChildVideoPlayer player)
        {
            // The preroll service is given the parent of the player's last selected video, which
            // may be null. If it returns no preroll, the first available preroll is logged, or
            // TimeSpan.Zero when there are none.
            var preroll = _prerollServices[playerIndex].OnSelectedPrerollChanged(_lastSelectedVideos[playerIndex]?.Parent, selectedPreroll);
            ReloadPlaylistAndKeepSelection(player);
            var loggedPreroll = preroll ?? _prerollServices[playerIndex].VideoPrerolls.FirstOrDefault();
            OnSelectedPreRollChangedLogging(loggedPreroll?.Model ?? TimeSpan.Zero, playerIndex);

            // Only indexes 0 and 1 are mirrored into the bound properties; any other index changes
            // neither.
            if (playerIndex == 0)
            {
                SelectedPrerollLeftPlayer = selectedPreroll;
            }

            if (playerIndex == 1)
            {
                SelectedPrerollRightPlayer = selectedPreroll;
            }
        }

        private void SetNextVideo()
        {
            // Up and down nudges happen only while overlay is on and a side is being adjusted;
            // otherwise this acts as ordinary playlist navigation.
            if (VideoPlayer.IsOverlay)
            {
                if (IsAdjustLeftVideo || IsAdjustRightVideo)
                {
                    AdjustVideos(null, 1, AdjustVideo.UpOrDown);
                    return;
                }
            }

            VideoPlayer.NextVideoCommand.Execute(null);
        }

        private void SetPreviousVideo()
        {
            if (VideoPlayer.IsOverlay)
            {
                if (IsAdjustLeftVideo || IsAdjustRightVideo)
                {
                    AdjustVideos(null, -1, AdjustVideo.UpOrDown);
                    return;
                }
            }

            VideoPlayer.PreviousVideoCommand.Execute(null);
        }

        /// <summary>
        /// In adjust mode the step argument is ignored and the video moves one unit to the right,
        /// so a multi-frame step still nudges by only 1.
        /// </summary>
        private void SetFramesForward(int step)
        {
            if (VideoPlayer.IsOverlay)
            {
                if (IsAdjustLeftVideo || IsAdjustRightVideo)
                {
                    AdjustVideos(null, 1, AdjustVideo.LeftOrRight);
                    return;
                }
            }
            VideoPlayer.FramesForwardCommand.Execute(step);
        }

        /// <summary>
        /// The backward counterpart: in overlay adjust mode it nudges the video one unit the other way.
        /// </summary>
        private void SetFramesBackward(int step)
        {
            if (VideoPlayer.IsOverlay)
            {
                if (IsAdjustLeftVideo || IsAdjustRightVideo)
                {
                    // The step argument is ignored here too; the move is a fixed -1 on the
                    // horizontal axis.
                    AdjustVideos(null, -1, AdjustVideo.LeftOrRight);
                    return;
                }
            }
            VideoPlayer.FramesBackwardCommand.Execute(step);
        }

        /// <summary>
        /// The common playlist is rebuilt before indexing, so idx refers to the right-hand playlist
        /// as it stands after the rebuild.
        /// </summary>
        private async Task SelectedAssetChangeRightPlayer(int idx)
        {
            await RebuildAndLoadCommonPlaylist(false, false);
            SelectedAssetChanged(_playlists[1][idx], -1);
        }

        /// <summary>
        /// Same as the right-player version, but it indexes the left playlist (0).
        /// </summary>
        private async Task SelectedAssetChangeLeftPlayer(int idx)
        {
            await RebuildAndLoadCommonPlaylist(false, false);
            SelectedAssetChanged(_playlists[0][idx], -1);
        }

        /// <summary>
        /// Only forwards the index; the player command owns the sync-point storage.
        /// </summary>
        private void SetSyncPoint(int index)
        {
            VideoPlayer.SetSyncPointCommand.Execute(index);
        }

        private void GotoSyncPoint(int index)
        {
            VideoPlayer.GotoSyncPointCommand.Execute(index);
        }

        /// <summary>
        /// The two toggles are independent, so both sides can be in adjust mode at the same time.
        /// </summary>
        private void ExecuteAdjustFilter(SideBySidePlayerIndex index)
        {
            if (index == SideBySidePlayerIndex.Left)
            {
                IsAdjustLeftVideo = !IsAdjustLeftVideo;
            }

            if (index == SideBySidePlayerIndex.Right)
            {
                IsAdjustRightVideo = !IsAdjustRightVideo;
            }
        }

        /// <summary>
        /// The four filter helpers only choose the direction (+1 or -1) and the property. A null
        /// index is passed through to AdjustVideos unchanged.
        /// </summary>
        private void IncreaseZoomFilter(SideBySidePlayerIndex? index) => AdjustVideos(index, 1, AdjustVideo.Zoom);

        private void DecreaseZoomFilter(SideBySidePlayerIndex? index) => AdjustVideos(index, -1, AdjustVideo.Zoom);

        private void IncreaseOpacityFilter(SideBySidePlayerIndex? index) => AdjustVideos(index, 1, AdjustVideo.Opacity);

        private void DecreaseOpacityFilter(SideBySidePlayerIndex? index) => AdjustVideos(index, -1, AdjustVideo.Opacity);

        /// <summary>
        /// The inner pair carries the opacity first and the zoom second; the outer bool is not
        /// read.
        /// </summary>
        private void SetVideoOpacity(((double, double), bool) opacity)
        {
            VideoPlayer.VideoOpacity = opacity.Item1.Item1;
            VideoZoomPercentage = opacity.Item1.Item2;
        }

        private void SetVideoZoom(double zoom)
        {
            VideoZoomPercentage = zoom;
        }

        private void SetPlayerZoom(double zoom)
        {
            VideoZoomPercentage = zoom;
        }

        /// <summary>
        /// Used as a guard on the pair it receives and ignores; it returns true only while neither
        /// side is in adjust mode.
        /// </summary>
        private bool IsNoVideoAdjusted((double, double) _) => !IsAdjustLeftVideo && !IsAdjustRightVideo;

        /// <summary>
        /// Only the first value of the pair is used as the zoom percentage.
        /// </summary>
        private void AdjustZoom((double, double) zoom)
        {
            VideoZoomPercentage = zoom.Item1;
        }

        /// <summary>
        /// Overlay opacity is applied only to the second child player (index 1), passing true with
        /// the value. The property change lets the reset-all command recheck whether it can run.
        /// </summary>
        private void AdjustOverlayOpacity(double opactily)
        {
            VideoPlayer.VideoPlayers[1].OpacityVideoCommand.Execute(Tuple.Create(true, opactily));
            this.RaisePropertyChanged(nameof(CanExecuteResetAllOverlayCommand));
        }

        /// <summary>
        /// Sets opacity on the parent player rather than on one child, then raises the same
        /// notification for the reset-all command.
        /// </summary>
        private void AdjustOpacity(double opactily)
        {
            VideoPlayer.VideoOpacity = opactily;
            this.RaisePropertyChanged(nameof(CanExecuteResetAllOverlayCommand));
        }

        /// <summary>
        /// The adapters below ignore their argument and only bridge observable values to the
        /// existing selection, overlay and tracking helpers.
        /// </summary>
        private string GetOverlayAdjustVideoSelection((bool, bool) _) => ResolveOverlayAdjustVideoSelection();

        private bool IsOverlaySelection(string _) => VideoPlayer.IsOverlay;

        private void OnOverlayAdjustVideoSelected(string _) => TrackCompareOverlayAdjustVideoSelection();
    }
}
