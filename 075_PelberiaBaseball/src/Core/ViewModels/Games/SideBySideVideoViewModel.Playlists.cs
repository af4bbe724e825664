/*
 * Maintains the two per-side playlists of the side-by-side compare view, with index 0 as the left
 * player and 1 as the right. Saved data-panel assets are filtered by each player's asset type,
 * given a preroll and written into _playlistWithPickoffs. One asset per side, taken at that side's
 * selected index in _playlists, is then loaded into the shared video player. The shared per-side
 * arrays (_playlists, _selectedPlayListVideoIndexes, _lastSelectedVideos, _playlistNames) are
 * indexed by that same player number. Selection changes also refresh the at-bat result labels, the
 * preroll, the playlist names, pickoff visibility and overlay settings.
 */
using Avalonia;
using ReactiveUI;
using Pelberia.Api.Commands;
using Pelberia.Baseball.Core.Services;
using Pelberia.Baseball.Core.Services.Telemetry;
using Pelberia.Baseball.Data.Contracts;
using Pelberia.Baseball.Model.Games;
using Pelberia.Baseball.Model.Practice;
using Pelberia.Baseball.Resources.Core;
using Pelberia.Baseball.Video;
using Pelberia.Common;
using Splat;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Linq;
using System.Threading.Tasks;
using Pelberia.Baseball.UIModel;
using Pelberia.Common.ViewModels;

namespace Pelberia.Baseball.Core.ViewModels.Games;

public sealed partial class SideBySideVideoViewModel : RoutableViewModelBase, IRootViewModel
{
    /// <summary>
    /// Declared async void, so callers such as OnShowPickoff cannot await it and continue before
    /// the reload finishes. It does nothing while _skipReloadPlaylist is set, or when no asset type
    /// or selected playlist exists.
    /// </summary>
    private async void ReloadPlaylistAndKeepSelection(IVideoPlayer player)
    {
        if (_skipReloadPlaylist || VideoAssetTypes.Selected is null || SelectedPlayList is null)
        {
            return;
        }

        // The player's position in VideoPlayers becomes the side number used to index every
        // per-side array below.
        var playerId = VideoPlayer.VideoPlayers.IndexOf(player);
        var savedPlayList = GetSavedPlayList(playerId);
        UpdatePlaylist(savedPlayList, player);

        // An index of -1 means the side has no selection, so it falls back to the first clip;
        // _lastSelectedVideos gets null when that playlist is empty.
        var selectedVideoIndex = _selectedPlayListVideoIndexes[playerId];
        if (selectedVideoIndex is -1)
        {
            selectedVideoIndex = 0;
            _selectedPlayListVideoIndexes[playerId] = 0;
            _lastSelectedVideos[playerId] = _playlists[playerId].FirstOrDefault();
        }

        if (playerId is 0)
        {
            this.RaisePropertyChanged(nameof(LeftSelectedVideo));
            this.RaisePropertyChanged(nameof(LeftPlayListSelectedIndex));
        }

        if (playerId is 1)
        {
            this.RaisePropertyChanged(nameof(RightSelectedVideo));
            this.RaisePropertyChanged(nameof(RightPlayListSelectedIndex));
        }

        // The combined playlist is rebuilt only when the selected playlist has items; otherwise
        // only the bindings above are refreshed.
        if (SelectedPlayList.Any())
        {
            await RebuildAndLoadCommonPlaylist(reload: true);
        }

        // The selected player and video index are published only after the combined playlist has
        // been loaded.
        SelectedPlayerIndex = playerId;
        SelectedVideoIndex = selectedVideoIndex;
    }

    /// <summary>
    /// Needs every side's playlist to be non-empty, so that each selected index can be read from
    /// it.
    /// </summary>
    private async Task RebuildAndLoadCommonPlaylist(bool reload = false, bool init = false)
    {
        if (!_playlists.All(p => p.Any()))
        {
            return;
        }

        var playerIndex = 0;
        // Takes one asset per side at that side's selected index; for example, indexes [2, 0] give
        // [_playlists[0][2], _playlists[1][0]]. The counter inside the lambda depends on Select
        // running in order while ToArray enumerates.
        var playlist = _selectedPlayListVideoIndexes.Select(i => _playlists[playerIndex++][i]).ToArray();
        // On init no previous asset is passed; otherwise the left side's currently selected asset
        // is sent as the previous selection.
        var previousSelectedAsset = init ? null : _playlists[0][_selectedPlayListVideoIndexes[0]];
        await VideoPlayer.LoadPlaylistUnsynced(playlist, reload, VideoPlayer.VideoQuality, previousSelectedAsset);
    }

    private void SelectedAssetChanged(VideoAsset selectedAsset, int playerIndex = -1)
    {
        // Video controls are enabled only while an asset is selected.
        VideoPlayer.AreVideoControlsEnabled = selectedAsset is not null;

        if (selectedAsset is not null)
        {
            if (selectedAsset.Parent is not null)
            {
                // Labels are cleared first so that values from the previously selected at-bat
                // cannot remain.
                BipResult = NonBipResult = BipType = string.Empty;
                if (selectedAsset.Parent.AtBat.HitTrajectory is not HitTrajectory.None)
                {
                    BipType = _localizationService.Localize(selectedAsset.Parent.AtBat.HitTrajectory);
                }

                // The localized result lands in BipResult for balls in play and in NonBipResult
                // for non-ball-in-play results. For a pitcher, a swinging strikeout instead shows
                // DataFilter.StrikeoutPitcher.
                var result = _localizationService.Localize(selectedAsset.Parent.AtBat.Result);
                if (selectedAsset.Parent.AtBat.Result.IsBallInPlay())
                {
                    BipResult = result;
                }

                if (selectedAsset.Parent.AtBat.Result.IsNonBallInPlay())
                {
                    NonBipResult = selectedAsset.Parent.AtBat.Result is AtBatResult.StrikeoutSwinging && IsPitcher ?
                        DataFilter.StrikeoutPitcher : NonBipResult = result;
                }

                // A playerIndex of -1 means the caller did not name a side, so the currently
                // selected player is used.
                playerIndex = playerIndex is -1 ? SelectedPlayerIndex : playerIndex;
                // The previous selection's auto-created flag is read before it is overwritten, so
                // the preroll service can compare the old selection with the new one.
                var isPreviouslySelectedEventAutomatic = _lastSelectedVideos[playerIndex]?.Parent?.IsAutomaticallyCreated;

                _lastSelectedVideos[playerIndex] = selectedAsset;
                if (selectedAsset.Parent is IAutoCreatableEvent autoCreatedEvent)
                {
                    SetPrerollValueAutomatically(autoCreatedEvent.IsAutomaticallyCreated, isPreviouslySelectedEventAutomatic, playerIndex);
                }
            }

            this.RaisePropertyChanged(nameof(LeftSelectedVideo));
            this.RaisePropertyChanged(nameof(RightSelectedVideo));
        }
    }

    private void ShowPlaylistView(bool isVisible)
    {
        IsBottomShowPlayListViewMode = isVisible;
    }

    /// <summary>
    /// Leaves rename mode for the given side and stores its edited text as that side's name. Any
    /// other enum value returns before telemetry and notifications.
    /// </summary>
    private void SavePlayListName(SideBySidePlayerIndex param)
    {
        string playlistName;
        switch (param)
        {
            case SideBySidePlayerIndex.Left:
                IsLeftInRenameMode = false;
                playlistName = LeftPlaylistText;
                _playlistNames[0] = playlistName;
                break;
            case SideBySidePlayerIndex.Right:
                IsRightInRenameMode = false;
                playlistName = RightPlaylistText;
                _playlistNames[1] = playlistName;
                break;
            default:
                return;
        }

        // The telemetry value joins the mapped side and the name with a colon.
        TrackCompareUserAction("app.videoComparePlaylistNameSaved", "User saved compare playlist name", $"{VideoTelemetryValues.MapPlayerSide((int)param)}:{playlistName}");
        this.RaisePropertyChanged(nameof(LeftPlaylistName));
        this.RaisePropertyChanged(nameof(RightPlaylistName));
    }

    private Dictionary<VideoCompareMode, string> GetDictionaryPlayList()
    {
        // Maps each add-to-side compare mode to that side's current playlist name.
        Dictionary<VideoCompareMode, string> result = new()
        {
            { VideoCompareMode.AddCompareToLeft, _playlistNames[0] },
            { VideoCompareMode.AddCompareToRight, _playlistNames[1] }
        };

        return result;
    }

    private void SelectNextVideo(string param, int step)
    {
        // param carries the player index as text, and non-numeric input is ignored. step may be
        // negative to move backwards, and the target index is previous + step.
        if (int.TryParse(param, out var playerIndex))
        {
            var previousIndex = _selectedPlayListVideoIndexes[playerIndex];
            TrackCompareClipNavigation(playerIndex, step);
            SetNextSelectedVideoIndex(playerIndex, previousIndex + step);
        }
    }

    /// <summary>
    /// -1 means no side. A side reacts only when it came from a single game or is in at-bat video
    /// mode.
    /// </summary>
    private void OnShowPickoff(int playerId)
    {
        if (playerId is -1)
        {
            return;
        }

        var isReloadNecessary = false;
        var isVideoListener = false;
        if (playerId is 0)
        {
            isReloadNecessary = IsFromSingleGameLeft;
            isVideoListener = IsAtBatVideoLeftMode;
        }

        if (playerId is 1)
        {
            isReloadNecessary = IsFromSingleGameRight;
            isVideoListener = IsAtBatVideoRightMode;
        }

        if (!isReloadNecessary && !isVideoListener)
        {
            return;
        }

        TrackComparePickoffToggle(playerId, playerId is 0 ? ShowPickoffLeft : ShowPickoffRight);

        // Filtered data-panel assets are reset only for single-game sides, while the side's
        // playlist is always reset so that pickoff visibility is applied again.
        if (isReloadNecessary)
        {
            _filteredDataPanelAssets[playerId].Reset();
        }

        _playlists[playerId].Reset();

        if (playerId is 0)
        {
            // Looks up the last selected clip in the refreshed list and falls back to index 0 when
            // it is gone. A reload is needed only when the index moved, pickoffs are now hidden
            // and the current clip is a pickoff. shouldReload compares the old index because it is
            // computed before the assignment.
            var newIndex = _playlists[playerId].IndexOf(f => AssetComparator(f, _lastSelectedVideos[playerId]));
            var shouldReload = LeftPlayListSelectedIndex != newIndex &&
                               ShowPickoffLeft is false && LeftSelectedVideo?.Parent is IReadOnlyPickOffEvent;
            LeftPlayListSelectedIndex = newIndex is not -1 ? newIndex : 0;

            if (shouldReload)
            {
                ReloadPlaylistAndKeepSelection(VideoPlayer.VideoPlayers[playerId]);
            }

            this.RaisePropertyChanged(nameof(LeftPlayList));
            this.RaisePropertyChanged(nameof(LeftPlayListSelectedIndex));
            this.RaisePropertyChanged(nameof(LeftPlaylistName));
            this.RaisePropertyChanged(nameof(LeftSelectedVideo));
        }

        if (playerId is 1)
        {
            // Same steps as the left side, applied to the right player.
            var newIndex = _playlists[playerId].IndexOf(f => AssetComparator(f, _lastSelectedVideos[playerId]));
            var shouldReload = RightPlayListSelectedIndex != newIndex &&
                               ShowPickoffRight is false && RightSelectedVideo?.Parent is IReadOnlyPickOffEvent;
            RightPlayListSelectedIndex = newIndex is not -1 ? newIndex : 0;

            if (shouldReload)
            {
                ReloadPlaylistAndKeepSelection(VideoPlayer.VideoPlayers[playerId]);
            }

            this.RaisePropertyChanged(nameof(RightPlayList));
            this.RaisePropertyChanged(nameof(RightPlayListSelectedIndex));
            this.RaisePropertyChanged(nameof(RightPlaylistName));
            this.RaisePropertyChanged(nameof(RightSelectedVideo));
        }
    }

    private void SetPrerollValueAutomatically(bool isAutoCreatedEvent, bool? isPreviouslySelectedEventAutomatic,
        int playerIndex = -1)
    {
        // -1 applies the automatic preroll to both sides.
        if (playerIndex is 0 or -1)
        {
            _prerollServiceLeftPlayer.SetPrerollAutomatically(isAutoCreatedEvent, isPreviouslySelectedEventAutomatic);
        }

        if (playerIndex is 1 or -1)
        {
            _prerollServiceRightPlayer.SetPrerollAutomatically(isAutoCreatedEvent, isPreviouslySelectedEventAutomatic);
        }
    }

    /// <summary>
    /// True when pickoffs are shown or the asset's parent is not a pickoff event, meaning the asset
    /// stays visible.
    /// </summary>
    private bool IsPickoff(VideoAsset v, bool showPickoff) => showPickoff || v.Parent is not IReadOnlyPickOffEvent;

    private int VideoCompareModeToPlayerIndex(VideoCompareMode mode)
    {
        // Any mode other than the two add-to-side modes maps to -1.
        return mode switch
        {
            VideoCompareMode.AddCompareToLeft => 0,
            VideoCompareMode.AddCompareToRight => 1,
            _ => -1
        };
    }

    private void UpdatePlaylist(VideoAsset[] playlist, IVideoPlayer player)
    {
        var playerIndex = VideoPlayer.VideoPlayers.IndexOf(player);
        // All() is true for an empty array, so an empty input or an all-SetPitcher session is
        // stored unfiltered and without any preroll change.
        if (playlist.All(p => p.Game.IsPracticeSessionOfType(PracticeSessionType.SetPitcher)))
        {
            _playlistWithPickoffs[playerIndex].Replace(playlist, false);
            return;
        }

        // The player's chosen type is matched by name, falling back to the first type; a null
        // player uses the globally selected type.
        var playerVideoAssetTypes = player is not null ?
            (VideoAssetTypes.FirstOrDefault(s => s.Name == player.SelectedVideoAssetType) ?? VideoAssetTypes.FirstOrDefault())?.Model
            : VideoAssetTypes.Selected.Model;
        var playerPlaylist = playlist.Where(x => x.AssetType == playerVideoAssetTypes).SortByGameAndOrderInGame().ToArray();
        // When nothing matches the type, the first asset of each parent event is kept, so every
        // event still gets one entry.
        if (!playerPlaylist.Any() && playlist.Any())
        {
            playerPlaylist = playlist.GroupBy(v => v.Parent).Select(v => v.First()).SortByGameAndOrderInGame().ToArray();
        }

        // A null player takes the selected preroll or zero; otherwise the preroll is matched by
        // the player's preroll name.
        var preRoll = player is null ? _prerollServices[playerIndex].VideoPrerolls.Selected?.Model ?? TimeSpan.Zero :
            _prerollServices[playerIndex].VideoPrerolls.FirstOrFirstOrDefault(s => s.Name == player.SelectedPreroll).Model;

        playerPlaylist.DoNow(asset => asset.SetPreRollTime(preRoll));
        // The stored list is replaced only when its contents differ from the new list.
        if (!_playlistWithPickoffs[playerIndex].IsEquivalentTo(playerPlaylist))
        {
            _playlistWithPickoffs[playerIndex].Replace(playerPlaylist, false);
        }
    }

    /// <summary>
    /// Returns a new array copy of that side's data-panel assets, with -1 resolving to the selected
    /// player.
    /// </summary>
    private VideoAsset[] GetSavedPlayList(int playerIndex = -1) =>
        _dataPanelAssets[playerIndex is -1 ? SelectedPlayerIndex : playerIndex].ToArray();

    /// <summary>
    /// A preferred selection overwrites LastSelectedVideo in the settings with its asset of the
    /// player's current type. That matched asset's parent event is then located in the side's
    /// playlist. SetPitcher sessions always pick 0, no last selection gives 0, and -1 comes back
    /// when the event is absent.
    /// </summary>
    private int GetIndexToSelect(VideoCompareSideBySideSettings videoCompareSideBySideSettings, int playerIndex)
    {
        int result;
        if (videoCompareSideBySideSettings.PreferredSelection is not null)
        {
            var type = GetAssetType(playerIndex);
            videoCompareSideBySideSettings.LastSelectedVideo = videoCompareSideBySideSettings.PreferredSelection?.Assets[type];
        }

        if (videoCompareSideBySideSettings.LastSelectedVideo is not null)
        {
            var selectedItem = videoCompareSideBySideSettings.Assets
                .Where(w => w.AssetType == videoCompareSideBySideSettings.LastSelectedVideo.AssetType)
                .FirstOrDefault(f => AssetComparator(f, videoCompareSideBySideSettings.LastSelectedVideo));
            result = videoCompareSideBySideSettings.LastSelectedVideo.Game.IsPracticeSessionOfType(PracticeSessionType.SetPitcher) ? 0 :
                _playlists[playerIndex].IndexOf(a => Equals(a.Parent, selectedItem?.Parent));
        }
        else
        {
            result = 0;
        }

        return result;
    }

    private bool IsVideoAssetsEqual(IEnumerable<VideoAsset> newAssets, IEnumerable<VideoAsset> oldAssets)
    {
        // Order is ignored and only membership is checked; for example, new [a, a] against old [a,
        // b] returns true.
        return newAssets.Count() == oldAssets.Count() && newAssets.All(value =>
            oldAssets.Contains(value, VideoAssetComparer));
    }

    private NamedModel<VideoAssetType> GetAssetType(int playerIndex)
    {
        // A missing player or type name becomes an empty string, and FirstOrDefault returns null
        // when no type has that name.
        var selectedAssetTypeName = VideoPlayer.VideoPlayers[playerIndex]?.SelectedVideoAssetType ?? "";
        return VideoAssetTypes.FirstOrDefault(s => s.Name == selectedAssetTypeName);
    }

    private void SetOverlayParameters(OverlayParameters? overlayParameters)
    {
        // A null value only switches overlay mode off and leaves the per-player adjustments
        // unchanged. Otherwise left parameters go to player 0 and right parameters to player 1.
        RunWithoutOverlayAdjustTelemetry(() =>
        {
            VideoPlayer.IsOverlay = overlayParameters.HasValue;
            if (!overlayParameters.HasValue)
            {
                return;
            }

            IsAdjustLeftVideo = overlayParameters.Value.LeftPlayer.IsAdjustVideo;
            VideoPlayer.VideoPlayers[0].MoveToLeftOrRightOverlayVideo = overlayParameters.Value.LeftPlayer.MoveLeftOrRight;
            VideoPlayer.VideoPlayers[0].MoveToUpOrDownOverlayVideo = overlayParameters.Value.LeftPlayer.MoveUpOrDown;
            VideoPlayer.VideoPlayers[0].OpacityOverlayVideo = overlayParameters.Value.LeftPlayer.Opacity;
            VideoPlayer.VideoPlayers[0].ZoomOverlayVideo = overlayParameters.Value.LeftPlayer.Zoom;
            IsAdjustRightVideo = overlayParameters.Value.RightPlayer.IsAdjustVideo;
            VideoPlayer.VideoPlayers[1].MoveToLeftOrRightOverlayVideo = overlayParameters.Value.RightPlayer.MoveLeftOrRight;
            VideoPlayer.VideoPlayers[1].MoveToUpOrDownOverlayVideo = overlayParameters.Value.RightPlayer.MoveUpOrDown;
            VideoPlayer.VideoPlayers[1].OpacityOverlayVideo = overlayParameters.Value.RightPlayer.Opacity;
            VideoPlayer.VideoPlayers[1].ZoomOverlayVideo = overlayParameters.Value.RightPlayer.Zoom;
        });
    }

    /// <summary>
    /// Returns the given name, or the current game's playlist name when it is empty. As a side
    /// effect, either stored side name that is empty is filled with that same fallback.
    /// </summary>
    private string IsNullOrEmpty(string playlistName)
    {
        var presentPlaylistName = _gameStateProvider.SelectedGame.GetCurrentOrDefault()?.Item1?.GetPlaylistName() ?? string.Empty;
        if (string.IsNullOrEmpty(playlistName))
        {
            playlistName = presentPlaylistName;
        }

        if (string.IsNullOrEmpty(_playlistNames[0]))
        {
            _playlistNames[0] = presentPlaylistName;
        }

        if (string.IsNullOrEmpty(_playlistNames[1]))
        {
            _playlistNames[1] = presentPlaylistName;
        }

        return playlistName;
    }

    /// <summary>
    /// Notifies every playlist and selection binding for both sides in one call.
    /// </summary>
    private void RaisePropertiesChanged()
    {
        this.RaisePropertyChanged(nameof(SelectedPlayList));
        this.RaisePropertyChanged(nameof(SelectedVideoIndex));
        this.RaisePropertyChanged(nameof(LeftPlayList));
        this.RaisePropertyChanged(nameof(RightPlayList));
        this.RaisePropertyChanged(nameof(LeftPlayListSelectedIndex));
        this.RaisePropertyChanged(nameof(RightPlayListSelectedIndex));
        this.RaisePropertyChanged(nameof(LeftPlaylistName));
        this.RaisePropertyChanged(nameof(RightPlaylistName));
        this.RaisePropertyChanged(nameof(LeftSelectedVideo));
        this.RaisePropertyChanged(nameof(RightSelectedVideo));
    }

    /// <summary>
    /// Flattens the assets of every event in the at-bat, keeping only the assets component returned
    /// by RemoveNoVideoAssets.
    /// </summary>
    private VideoAsset[] GetAtBatAssets(IReadOnlyAtBat atBat) =>
        atBat.GetAtBatEvents().SelectMany(b => b.Assets.RemoveNoVideoAssets().assets).ToArray();
}
