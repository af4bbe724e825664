/*
 * Loads clips into the two side-by-side players for video comparison and adjusts how the two
 * videos are framed. There are two load paths, one driven by general compare settings and one by
 * an at-bat in a single game. Each path reloads both sides when the mode is AddCompareBoth or
 * either playlist is empty; otherwise it reloads only the side picked by the compare mode. Both
 * paths then rebuild the common playlist and raise property changes. Per-side state lives in
 * arrays indexed 0 for left and 1 for right: _playlists, _playlistNames,
 * _selectedPlayListVideoIndexes, _dataPanelAssets and _prerollServices.
 */
using ReactiveUI.SourceGenerators;

using System;
using System.IO;
using System.Linq;
using System.Linq.Expressions;
using System.Reactive;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Text.Json;
using System.Threading.Tasks;

using DynamicData;
using DynamicData.Binding;

using ReactiveUI;

using Pelberia.Baseball.Core.Services;
using Pelberia.Baseball.Core.Services.VideoPrerolls;
using Pelberia.Baseball.Core.UIModel;

using Avalonia.Threading;

using Pelberia.Baseball.Core.ViewModels;
using Pelberia.Baseball.Data;
using Pelberia.Baseball.Model;
using Pelberia.Baseball.Model.Games;
using Pelberia.Baseball.Model.MultiGame;
using Pelberia.Baseball.Model.Practice;
using Pelberia.Baseball.Video;
using Pelberia.Baseball.Video.EditorApp;
using Pelberia.Common;
using Pelberia.Common.ViewModels;

namespace Pelberia.Baseball.Core.ViewModels.Games;

public sealed partial class SideBySideVideoViewModel : RoutableViewModelBase, IRootViewModel
{
    /// <summary>
    /// Applies general compare settings: it resets selections and status, works out the data source
    /// for prerolls, then loads one or both sides.
    /// </summary>
    private void VideoCompareSideBySideCore(VideoCompareSideBySideSettings videoCompareSideBySideSettings)
    {
        _isAlreadyInitializedFromPlayer = videoCompareSideBySideSettings.IsInitializedFromPlayer;
        // Clears the settings stored by the at-bat path, since this path does not use them.
        _videoCompareSettingsAtBatSingleGame = null;

        _currentCompareMode = videoCompareSideBySideSettings.VideoCompareMode;

        SetVideoQuality(ConfigurationProvider.DefaultVideoQuality);

        var showVideoAssetsOptions = videoCompareSideBySideSettings.ShowVideoAssetsOptions;
        SetOverlayParameters(showVideoAssetsOptions.OverlayParameters);

        // DataPanelVideo is true on this path and false on the at-bat path. The notifications
        // below refresh bindings that depend on the cleared selections.
        DataPanelVideo = true;
        SelectedItemLeftPlayList = null;
        SelectedItemRightPlayList = null;
        this.RaisePropertyChanged(nameof(IsPitcher));
        this.RaisePropertyChanged(nameof(LeftPlayListSelectedIndex));
        this.RaisePropertyChanged(nameof(RightPlayListSelectedIndex));
        SendToEditorStatus = string.Empty;

        // The data source type can stay null when no game or chart is selected, and that null is
        // passed on to SetDefaultPreroll. Single and practice games also run PlaylistName through
        // IsNullOrEmpty first; any unlisted GameType throws.
        DataSourceType? dataSourceType;
        switch (videoCompareSideBySideSettings.GameType)
        {
            case GameType.SingleGame:
                videoCompareSideBySideSettings.PlaylistName = IsNullOrEmpty(videoCompareSideBySideSettings.PlaylistName);
                dataSourceType = _gameStateProvider.SelectedGame.GetCurrentOrDefault()?.Item2;
                break;
            case GameType.PracticeGame:
                videoCompareSideBySideSettings.PlaylistName = IsNullOrEmpty(videoCompareSideBySideSettings.PlaylistName);
                dataSourceType = DataSourceType.Practice;
                break;
            case GameType.MultiGame:
                dataSourceType = _multiGameStateProvider.SelectedChartToPlayVideo.GetCurrentOrDefault()?.DataFilter.DataSourceFilter?.DataSourceType;
                break;
            case GameType.MultiPractice:
                dataSourceType = _multiPracticeStateProvider.SelectedChartToPlayVideo.GetCurrentOrDefault()?.DataFilter.DataSourceFilter?.DataSourceType;
                break;
            default:
                throw new NotImplementedException();
        }

        var playerIndex = VideoCompareModeToPlayerIndex(videoCompareSideBySideSettings.VideoCompareMode);

        SetAngleSelectedFromDataFilter(playerIndex, videoCompareSideBySideSettings.GameType == GameType.MultiPractice);

        // Both sides reload when the mode is AddCompareBoth or at least one playlist has no items.
        // For example, if the right playlist is empty and the mode targets the left, both sides
        // are still filled from these assets.
        if (videoCompareSideBySideSettings.VideoCompareMode == VideoCompareMode.AddCompareBoth || _playlists.All(a => a.Any()) == false)
        {
            _prerollServices.DoNow(ps => ps.SetDefaultPreroll(dataSourceType, videoCompareSideBySideSettings.PracticeType));

            ShowPickoffSwitchLeft = ShowPickoffSwitchRight = videoCompareSideBySideSettings.IsAtBatVideoMode
                                                             || videoCompareSideBySideSettings.IsFromSingleGame;
            // The pickoff toggles are overwritten by a report every time, and by any other call
            // only until the first non-report call. That call sets the flag, so later calls keep
            // the current toggles. A report call leaves the flag false, so the next call applies
            // its own ShowPickoffs.
            if (videoCompareSideBySideSettings.IsPickoffOrBaserunnersReport || _isInitializedShowPickoffs == false)
            {
                ShowPickoffLeft = ShowPickoffRight = videoCompareSideBySideSettings.ShowPickoffs;
                _isInitializedShowPickoffs = videoCompareSideBySideSettings.IsPickoffOrBaserunnersReport == false;
            }

            IsAtBatVideoLeftMode = IsAtBatVideoRightMode = videoCompareSideBySideSettings.IsAtBatVideoMode;
            IsFromSingleGameLeft = IsFromSingleGameRight = videoCompareSideBySideSettings.IsFromSingleGame;

            // A side's playlist name is replaced only when the incoming assets differ from that
            // side's data panel assets; otherwise the stored name is kept.
            if (!IsVideoAssetsEqual(videoCompareSideBySideSettings.Assets, _dataPanelAssets[0]))
                _playlistNames[0] = videoCompareSideBySideSettings.PlaylistName;
            if (!IsVideoAssetsEqual(videoCompareSideBySideSettings.Assets, _dataPanelAssets[1]))
                _playlistNames[1] = videoCompareSideBySideSettings.PlaylistName;
            LeftPlaylistText = _playlistNames[0];
            RightPlaylistText = _playlistNames[1];

            // The lambda ignores its player argument. pvIndex advances once per player, so each
            // call loads playlist pvIndex, and each side gets its own array of cloned assets.
            int pvIndex = 0;
            VideoPlayer.VideoPlayers.DoNow(d =>
            {
                var videoAssets = videoCompareSideBySideSettings.Assets.Select(a => a.Clone()).ToArray();
                CleanAndInitPlayList(videoAssets, pvIndex);
                var nextSelectedVideoIndex = GetIndexToSelect(videoCompareSideBySideSettings, pvIndex);
                SetSelectedVideoIndex(pvIndex, nextSelectedVideoIndex, true);
                pvIndex++;
            });

            SelectedPlayerIndex = 0;
        }
        else
        {
            // Only the targeted side gets a new preroll, name and flags. The other side's stored
            // selection is pushed back into its player so that side keeps showing its clip.
            _prerollServices[playerIndex].SetDefaultPreroll(dataSourceType, videoCompareSideBySideSettings.PracticeType);

            if (playerIndex == 0)
            {
                if (!IsVideoAssetsEqual(videoCompareSideBySideSettings.Assets, _dataPanelAssets[0]))
                    _playlistNames[0] = videoCompareSideBySideSettings.PlaylistName;
                LeftPlaylistText = _playlistNames[0];
                ShowPickoffSwitchLeft = videoCompareSideBySideSettings.IsAtBatVideoMode
                                        || videoCompareSideBySideSettings.IsFromSingleGame;
                ShowPickoffLeft = videoCompareSideBySideSettings.ShowPickoffs;
                
                IsAtBatVideoLeftMode = videoCompareSideBySideSettings.IsAtBatVideoMode;
                IsFromSingleGameLeft = videoCompareSideBySideSettings.IsFromSingleGame;
                SetVideoSelectedPlaylistIndexInVideoPlayer(1, _selectedPlayListVideoIndexes[1]);
            }

            if (playerIndex == 1)
            {
                if (!IsVideoAssetsEqual(videoCompareSideBySideSettings.Assets, _dataPanelAssets[1]))
                    _playlistNames[1] = videoCompareSideBySideSettings.PlaylistName;
                RightPlaylistText = _playlistNames[1];
                ShowPickoffSwitchRight = videoCompareSideBySideSettings.IsAtBatVideoMode
                                         || videoCompareSideBySideSettings.IsFromSingleGame;
                ShowPickoffRight = videoCompareSideBySideSettings.ShowPickoffs;

                IsAtBatVideoRightMode = videoCompareSideBySideSettings.IsAtBatVideoMode;
                IsFromSingleGameRight = videoCompareSideBySideSettings.IsFromSingleGame;
                SetVideoSelectedPlaylistIndexInVideoPlayer(0, _selectedPlayListVideoIndexes[0]);
            }

            // Unlike the both-sides branch, this passes the settings' assets directly without
            // cloning them.
            CleanAndInitPlayList(videoCompareSideBySideSettings.Assets, playerIndex);
            var nextSelectedVideoIndex = GetIndexToSelect(videoCompareSideBySideSettings, playerIndex);
            SetSelectedVideoIndex(playerIndex, nextSelectedVideoIndex, true);
            SelectedPlayerIndex = playerIndex;
        }

        // Runs after either branch so that the common playlist reflects both sides' new contents.
        RebuildAndLoadCommonPlaylist(false, true);
        RaisePropertiesChanged();
    }

    /// <summary>
    /// Telemetry for playlist changes is muted while the at-bat load runs. The finally block clears
    /// the flag and syncs the telemetry context once, even when the load throws.
    /// </summary>
    internal void VideoCompareAtBatSingleGame(VideoCompareSettingsAtBatSingleGame videoCompareSettingsAtBatSingleGame)
    {
        _suppressComparePlaylistTelemetry = true;
        try
        {
            VideoCompareAtBatSingleGameCore(videoCompareSettingsAtBatSingleGame);
        }
        finally
        {
            _suppressComparePlaylistTelemetry = false;
            SyncCompareVideoTelemetryContext();
        }
    }

    /// <summary>
    /// Loads the at-bat clips for a single-game event. The settings are kept in
    /// _videoCompareSettingsAtBatSingleGame, and both sides are always marked as at-bat,
    /// single-game and pickoff-switchable.
    /// </summary>
    private void VideoCompareAtBatSingleGameCore(VideoCompareSettingsAtBatSingleGame videoCompareSettingsAtBatSingleGame)
    {
        _videoCompareSettingsAtBatSingleGame = videoCompareSettingsAtBatSingleGame;
        _currentCompareMode = videoCompareSettingsAtBatSingleGame.VideoCompareMode;
        _isAlreadyInitializedFromPlayer = videoCompareSettingsAtBatSingleGame.IsInitializedFromPlayer;

        SetVideoQuality(ConfigurationProvider.DefaultVideoQuality);

        DataPanelVideo = false;
        SelectedItemLeftPlayList = null;
        SelectedItemRightPlayList = null;
        this.RaisePropertyChanged(nameof(IsPitcher));
        SendToEditorStatus = string.Empty;

        var playerIndex = VideoCompareModeToPlayerIndex(videoCompareSettingsAtBatSingleGame.VideoCompareMode);

        SetAngleSelectedFromDataFilter(playerIndex, false);

        videoCompareSettingsAtBatSingleGame.PlaylistName = IsNullOrEmpty(videoCompareSettingsAtBatSingleGame.PlaylistName);

        // The at-bat list stays empty when the event is not an IAtBatEvent, and then atBat ends up
        // null.
        var atBats = Enumerable.Empty<IReadOnlyAtBat>();


        // With IsPlayerAtBats set, the list holds the batter's at-bats as batter; otherwise it
        // holds every at-bat of the event's inning half.
        if (videoCompareSettingsAtBatSingleGame.IsPlayerAtBats && videoCompareSettingsAtBatSingleGame.VideoEvent is IAtBatEvent ev1)
        {
            atBats = ev1.BatterShift.GamePlayer.AtBatsAsBatter;
        }
        else if (videoCompareSettingsAtBatSingleGame.VideoEvent is IAtBatEvent ev2)
        {
            atBats = ev2.AtBat.InningHalf.AtBats;
        }
        // Picks the event's own at-bat out of that list. The result is null when the event has no
        // at-bat or the at-bat is not in the list.
        var atBat = atBats.FirstOrDefault(x => x == videoCompareSettingsAtBatSingleGame.VideoEvent?.AtBat);

        var assets = GetAtBatAssets(atBat);

        // practiceSessionType falls back to default(PracticeSessionType) when the game is not a
        // PracticeSession. The data source comes from the selected game only when the type equals
        // Unknown; any other type gives Practice.
        var practiceSession = atBat?.InningHalf.Inning.Game as PracticeSession;

        var practiceSessionType = practiceSession?.PracticeType ?? default;
        var dataSourceType = practiceSessionType == PracticeSessionType.Unknown ? _gameStateProvider.SelectedGame.GetCurrentOrDefault()?.Item2 : DataSourceType.Practice;

        if (videoCompareSettingsAtBatSingleGame.VideoCompareMode == VideoCompareMode.AddCompareBoth || _playlists.All(a => a.Any()) == false)
        {
            _prerollServices.DoNow(x => x.SetDefaultPreroll(dataSourceType, practiceSessionType));


            // Pickoff toggles are applied only on the first load after _isInitializedShowPickoffs
            // is cleared. Unlike the general path, the flag is then set unconditionally.
            if (_isInitializedShowPickoffs == false)
            {
                ShowPickoffLeft = ShowPickoffRight = videoCompareSettingsAtBatSingleGame.ShowPickoffs;
                _isInitializedShowPickoffs = true;
            }

            ShowPickoffSwitchLeft = ShowPickoffSwitchRight = true;
            IsAtBatVideoLeftMode = IsAtBatVideoRightMode = true;
            IsFromSingleGameLeft = IsFromSingleGameRight = true;

            // Both names are replaced with no asset comparison, unlike the general path.
            _playlistNames[0] = videoCompareSettingsAtBatSingleGame.PlaylistName;
            _playlistNames[1] = videoCompareSettingsAtBatSingleGame.PlaylistName;
            LeftPlaylistText = _playlistNames[0];
            RightPlaylistText = _playlistNames[1];

            // Same counter pattern as the general path, but both sides receive the same assets
            // sequence.
            int playerIndex2 = 0;
            VideoPlayer.VideoPlayers.DoNow(d =>
            {
                CleanAndInitPlayList(assets, playerIndex2);
                // Unlike the general path, the previous selection index of each side is reused. If
                // it is out of range for the new playlist, the first clip is selected instead.
                var nextSelectVideoIndex = _selectedPlayListVideoIndexes[playerIndex2];
                if (nextSelectVideoIndex >= _playlists[playerIndex2].Count)
                    nextSelectVideoIndex = 0;

                SetSelectedVideoIndex(playerIndex2, nextSelectVideoIndex, true);
                playerIndex2++;
            });
            SelectedPlayerIndex = 0;
        }
        else
        {
            // vindex equals playerIndex above. As in the general path, the opposite side's stored
            // selection is reapplied to its player.
            var vindex = VideoCompareModeToPlayerIndex(videoCompareSettingsAtBatSingleGame.VideoCompareMode);
            _prerollServices[vindex].SetDefaultPreroll(dataSourceType, practiceSessionType);
            _playlistNames[vindex] = videoCompareSettingsAtBatSingleGame.PlaylistName;
            if (vindex == 0)
            {
                LeftPlaylistText = _playlistNames[0];
                ShowPickoffLeft = videoCompareSettingsAtBatSingleGame.ShowPickoffs;
                ShowPickoffSwitchLeft = true;
                IsFromSingleGameLeft = true;
                IsAtBatVideoLeftMode = true;
                SetVideoSelectedPlaylistIndexInVideoPlayer(1, _selectedPlayListVideoIndexes[1]);
            }

            if (vindex == 1)
            {
                RightPlaylistText = _playlistNames[1];
                ShowPickoffRight = videoCompareSettingsAtBatSingleGame.ShowPickoffs;
                ShowPickoffSwitchRight = true;
                IsFromSingleGameRight = true;
                IsAtBatVideoRightMode = true;
                SetVideoSelectedPlaylistIndexInVideoPlayer(0, _selectedPlayListVideoIndexes[0]);
            }

            CleanAndInitPlayList(assets, vindex);
            // The side that was reloaded selects the clip of the requested at-bat event. If none
            // matches, IndexOf gives -1 and the selection is left as it was.
            SetSelectedVideoIndex(vindex, _playlists[vindex].IndexOf(x => Equals(x.Parent, videoCompareSettingsAtBatSingleGame.VideoEvent)), true);
            SelectedPlayerIndex = vindex;
        }

        RebuildAndLoadCommonPlaylist(false, true);
        RaisePropertiesChanged();
    }

    /// <summary>
    /// Applies a move, zoom or opacity step. index Left or Right forces that one side. null or None
    /// uses the IsAdjustLeftVideo and IsAdjustRightVideo toggles.
    /// </summary>
    private void AdjustVideos(SideBySidePlayerIndex? index, double step, AdjustVideo adjustVideo)
    {
        var adjustLeftTemp = false;
        var adjustRightTemp = false;

        if (index == null || index == SideBySidePlayerIndex.None)
        {
            adjustLeftTemp = IsAdjustLeftVideo;
            adjustRightTemp = IsAdjustRightVideo;
        }

        if (index == SideBySidePlayerIndex.Left)
        {
            adjustLeftTemp = true;
            adjustRightTemp = false;
        }

        if (index == SideBySidePlayerIndex.Right)
        {
            adjustLeftTemp = false;
            adjustRightTemp = true;
        }


        // Opacity always goes to the right player only, whatever sides are selected. It records
        // its own telemetry and returns before TrackCompareOverlayAdjust.
        if (adjustVideo == AdjustVideo.Opacity)
        {
            var player = VideoPlayer.VideoPlayers[1];

            player.OpacityVideoCommand.Execute(Tuple.Create(false, step));
            TrackCompareOverlayOpacityFinal(player.OpacityOverlayVideo);
            return;
        }

        if (adjustLeftTemp)
        {
            switch (adjustVideo)
            {
                case AdjustVideo.LeftOrRight:
                    VideoPlayer.VideoPlayers[0].LeftOrRightMoveVideoCommand.Execute(step);
                    break;
                case AdjustVideo.UpOrDown:
                    VideoPlayer.VideoPlayers[0].UpOrDownMoveVideoCommand.Execute(step);
                    break;
                case AdjustVideo.Zoom:
                {
                    // The displayed percentage is read after the zoom command runs, so it shows
                    // the zoom from this step.
                    if (step > 0)
                        VideoPlayer.VideoPlayers[0].IncreaseVideoZoomCommand.Execute(step);
                    else
                        VideoPlayer.VideoPlayers[0].DecreaseVideoZoomCommand.Execute(step);

                    VideoZoomPercentage = VideoPlayer.VideoPlayers[0].ZoomOverlayVideo;
                    break;
                }
            }
        }

        if (adjustRightTemp)
        {
            switch (adjustVideo)
            {
                case AdjustVideo.LeftOrRight:
                    // The right side's horizontal step is negated. A step of 5 moves the left
                    // video by +5 and the right by -5, so the two sides move as mirror images.
                    VideoPlayer.VideoPlayers[1].LeftOrRightMoveVideoCommand.Execute(-step);
                    break;
                case AdjustVideo.UpOrDown:
                    VideoPlayer.VideoPlayers[1].UpOrDownMoveVideoCommand.Execute(step);
                    break;
                case AdjustVideo.Zoom:
                {
                    if (step > 0)
                        VideoPlayer.VideoPlayers[1].IncreaseVideoZoomCommand.Execute(step);
                    else
                        VideoPlayer.VideoPlayers[1].DecreaseVideoZoomCommand.Execute(step);

                    // When both sides are adjusted, this runs after the left side, so
                    // VideoZoomPercentage ends up showing the right player's zoom.
                    VideoZoomPercentage = VideoPlayer.VideoPlayers[1].ZoomOverlayVideo;
                    break;
                }
            }
        }

        // Reached only when index is null or None and both toggles are off. Zoom is then applied
        // to both players and the percentage is read from the left one; moves do nothing in this
        // case.
        if (adjustLeftTemp == false && adjustRightTemp == false)
        {
            if (adjustVideo == AdjustVideo.Zoom)
            {
                if (step > 0)
                {
                    VideoPlayer.VideoPlayers[0].IncreaseVideoZoomCommand.Execute(step);
                    VideoPlayer.VideoPlayers[1].IncreaseVideoZoomCommand.Execute(step);
                }
                else
                {
                    VideoPlayer.VideoPlayers[0].DecreaseVideoZoomCommand.Execute(step);
                    VideoPlayer.VideoPlayers[1].DecreaseVideoZoomCommand.Execute(step);
                }

                VideoZoomPercentage = VideoPlayer.VideoPlayers[0].ZoomOverlayVideo;
            }
        }

        // Every adjustment except opacity is recorded here, including steps that changed nothing.
        TrackCompareOverlayAdjust(index, adjustVideo, step);
    }

    /// <summary>
    /// Forwards the command's CanExecuteChanged as a property change so the bound CanExecute
    /// property is read again.
    /// </summary>
    private void ResetAllParamsOverlayPlayerCommand_CanExecuteChanged(object sender, EventArgs e)
    {
        this.RaisePropertyChanged(nameof(CanExecuteResetAllOverlayCommand));
    }

    private void IncreaseVideoZoomCommand_CanExecuteChanged(object sender, EventArgs e)
    {
        this.RaisePropertyChanged(nameof(CanExecuteIncreaseZoomOverlayCommand));
    }

    private void DecreaseVideoZoomCommand_CanExecuteChanged(object sender, EventArgs e)
    {
        this.RaisePropertyChanged(nameof(CanExecuteDecreaseZoomOverlayCommand));
    }

    /// <summary>
    /// Player 0 maps to the left toggle and 1 to the right; any other id returns false.
    /// </summary>
    private bool GetPickoffPlayListSide(int playerId)
    {
        if (playerId == 0) return ShowPickoffLeft;
        if (playerId == 1) return ShowPickoffRight;
        return false;
    }

    /// <summary>
    /// _skipReloadPlaylist stays true while asset types and prerolls are rebuilt, so code that
    /// reads it during these two steps sees the flag set.
    /// </summary>
    private void UpdateAndSetDefaultVideoAssetTypesAndPrerolls(IConfigurationProvider configurationProvider)
    {
        _skipReloadPlaylist = true;
        BuildDefaultVideoAssetTypes(configurationProvider);
        _prerollServices.DoNow(p => p.BuildVideoPrerolls());
        _skipReloadPlaylist = false;
    }

    private IObservable<bool> InPlaylistRenameMode()
    {
        // Emits true only while neither side is renaming, and emits again whenever either flag
        // changes.
        return this.WhenAnyValue(vm => vm.IsLeftInRenameMode, vm => vm.IsRightInRenameMode).Select(s => s.Item1 == false && s.Item2 == false);
    }

    private void SetIsInRenameMode(SideBySidePlayerIndex playListSide)
    {
        // At most one side is in rename mode at a time; None turns both off.
        IsLeftInRenameMode = playListSide == SideBySidePlayerIndex.Left;
        IsRightInRenameMode = SideBySidePlayerIndex.Right == playListSide;
    }

    /// <summary>
    /// Wraps the index around the playlist. With 5 items, 5 becomes 0 and -1 becomes 4. With no
    /// items the index becomes 0, and SetSelectedVideoIndex then returns early.
    /// </summary>
    private void SetNextSelectedVideoIndex(int playerId, int nextSelectedIndex)
    {
        if (nextSelectedIndex >= _playlists[playerId].Count)
            nextSelectedIndex = 0;

        if (nextSelectedIndex < 0)
            nextSelectedIndex = _playlists[playerId].Count - 1;

        SetSelectedVideoIndex(playerId, nextSelectedIndex);
    }

    /// <summary>
    /// Returns without changes for -1 or an empty playlist. Other indexes are not range-checked
    /// here. skip=true updates the player and the stored index but leaves the SelectedVideoIndex
    /// property untouched; the load paths pass true.
    /// </summary>
    private void SetSelectedVideoIndex(int playerId, int selectedVideoIndex, bool skip = false)
    {
        if (selectedVideoIndex == -1 || _playlists[playerId].Any() == false)
        {
            return;
        }

        SelectedPlayerIndex = playerId;

        var asset = _playlists[playerId][selectedVideoIndex];

        // The index is stored under _selectedPlayerIndex, which is read after SelectedPlayerIndex
        // has been assigned playerId above.
        _selectedPlayListVideoIndexes[_selectedPlayerIndex] = selectedVideoIndex;

        SetVideoSelectedPlaylistIndexInVideoPlayer(playerId, selectedVideoIndex);

        if (skip == false)
        {
            SelectedVideoIndex = _selectedPlayListVideoIndexes[_selectedPlayerIndex];
        }

        SelectedAssetChanged(asset, playerId);
    }

    /// <summary>
    /// Reloads the asset types while keeping the previous selection when its model is still listed.
    /// Otherwise it falls back to the configured default type, then hands the list to the video
    /// player.
    /// </summary>
    private void BuildDefaultVideoAssetTypes(IConfigurationProvider configurationProvider)
    {
        var prevSelected = VideoAssetTypes.Selected;
        VideoAssetTypes.Load();
        VideoAssetTypes.Selected = VideoAssetTypes.FirstOrDefault(s => s.Model == prevSelected?.Model)
                                   ?? VideoAssetTypes.FirstOrFirstOrDefault(x => x.Model == configurationProvider.DefaultVideoAssetType);
        VideoPlayer.LoadVideoAssets(VideoAssetTypes);
    }

    private void SetVideoPlayerMode(PlayersLayout mode)
    {
        ScreenModeSelected = mode;
    }

    private void SetVideoQuality(VideoQuality videoQuality)
    {
        // Both load paths call this with ConfigurationProvider.DefaultVideoQuality before loading
        // any clips.
        VideoPlayer.VideoQuality = videoQuality;
    }
}
