/*
 * Manages the side-by-side compare video view: it loads playlists, keeps camera angles in sync
 * with the chart's data filter, closes and restarts the players around navigation, and sends
 * logging and telemetry for user actions. ClosePlayerAsync saves and clears the overlay adjust
 * flags and sets IsClosing. ReturnToGame and GoToPlayerView call it before sending their
 * navigation messages. RestartPlayer reloads the playlists and restores those flags, and
 * OnNavigateTo clears IsClosing. Two per-chart dictionaries hold the last camera angles and
 * main-filter hash, so the player is told only when a chart's filter has really changed. Telemetry
 * stays off until TrackVideoPlayerDisplayed turns on _videoTelemetryActive.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reactive.Concurrency;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Threading.Tasks;
using DynamicData;
using DynamicData.Binding;
using ReactiveUI;
using Splat;
using Pelberia.Baseball.Core.Services;
using Pelberia.Baseball.Core.UIModel;
using Pelberia.Baseball.Model.Games;
using Pelberia.Baseball.Resources;
using Pelberia.Baseball.UIModel;
using Pelberia.Baseball.Video;
using Pelberia.Common;

using FilterModel = Pelberia.Baseball.Model.DataFilters;
using MultiGameModel = Pelberia.Baseball.Model.MultiGame;
using static Pelberia.Baseball.Core.Services.Telemetry.VideoTelemetryValues;
using SystemModel = System.Drawing;
using VideoModel = Pelberia.Baseball.Model.Games;
using BaseballAppResources = Pelberia.Baseball.Resources.Core;
using Pelberia.Common.ViewModels;

namespace Pelberia.Baseball.Core.ViewModels.Games;

public sealed partial class SideBySideVideoViewModel : RoutableViewModelBase, IRootViewModel
{
    /// <summary>
    /// Replaces the data panel list for one side with the given assets, sorted by game and by order
    /// within the game, with assets that have no video removed. It then resets that side's selected
    /// index to the first item and pushes the saved playlist for that side to the matching child
    /// player.
    /// </summary>
    void CleanAndInitPlayList(IEnumerable<VideoAsset> assets, int playerIndex)
    {
        _dataPanelAssets[playerIndex].Clear();
        _dataPanelAssets[playerIndex].AddRange(assets.SortByGameAndOrderInGame().RemoveNoVideoAssets().assets);

        // The selection is reset to 0 because the old index may point past the end of the new,
        // shorter list.
        _selectedPlayListVideoIndexes[playerIndex] = 0;

        IChildVideoPlayer player = VideoPlayer.VideoPlayers[playerIndex];
        VideoAsset[] assetPlayList = GetSavedPlayList(playerIndex);

        UpdatePlaylist(assetPlayList, player);
    }

    /// <summary>
    /// Reads the chart picked for video from the multi-practice or the multi-game state provider.
    /// It works out the label of the first ordered camera angle and tells the player whether the
    /// main filter or the angle selection changed since this chart hash was last seen. It then
    /// caches the current values for the next comparison.
    /// </summary>
    void SetAngleSelectedFromDataFilter(int playerId, bool isMultiPractice = false)
    {
        MultiGameModel.ZoneSprayChart<IAtBatEventEx>? chart = isMultiPractice
            ? _multiPracticeStateProvider.SelectedChartToPlayVideo.GetCurrentOrDefault()
            : _multiGameStateProvider.SelectedChartToPlayVideo.GetCurrentOrDefault();

        // A missing chart gives hash 0. That flows through the change checks and is never stored,
        // because of the chartHash > 0 test below.
        var chartHash = chart?.GetHashCode() ?? 0;
        var dataFilter = chart?.DataFilter;
        var angleFilter = dataFilter?.CameraAngleFilter;
        VideoCameraAngle[]? angles = angleFilter?.OrderedSelected.ToArray();
        // The label is empty unless the filter has at least one selected angle. When it has one,
        // the first entry of OrderedSelected is localized. If that array is somehow empty, the
        // default enum value 0 is localized.
        string name = angleFilter?.Selected?.Any() == true
            ? _localizationService.Localize(angles?.FirstOrDefault() ?? 0)
            : "";

        bool mainFilterChanged = IsMainFilterChanged(chartHash, chart?.DataFilter.MainPlayerFilter, out int filterHash);
        bool angleFilterChanged = IsCameraAngleFilterSelectionChanged(chartHash, angles);
        VideoPlayer.UpdateAngleSelectedFromDataFilter(
            chartHash,
            name,
            mainFilterChanged || angleFilterChanged,
            playerId);

        // Only positive hashes are cached. A chart with a zero or negative hash keeps reporting a
        // change on every call, because TryGetValue never finds it.
        if (chartHash > 0)
        {
            _selectedCameraAngleFilterAnglesPerChart[chartHash] = angles;
            _mainFilterPerChart[chartHash] = filterHash;
        }

        // Gives the player the localized name of every ordered angle, or null when the chart has
        // no angle filter.
        VideoPlayer.DataFilterSelectedAngles = angles
            ?.Select(a => _localizationService.Localize(a))
            .ToArray();
    }

    /// <summary>
    /// Change check on the cached angles for one chart. An unseen chart counts as changed. Two
    /// nulls count as unchanged, and exactly one null counts as changed. Otherwise the order
    /// matters: [A,B] compared with [B,A] counts as changed.
    /// </summary>
    bool IsCameraAngleFilterSelectionChanged(int chartHash, VideoCameraAngle[]? currentAngles)
    {
        if (!_selectedCameraAngleFilterAnglesPerChart.TryGetValue(chartHash, out VideoCameraAngle[]? previousAngles))
            return true;

        if (previousAngles == null && currentAngles == null)
            return false;

        if ((previousAngles == null && currentAngles != null) ||
            (previousAngles != null && currentAngles == null))
            return true;

        return !previousAngles.AsSpan().SequenceEqual(currentAngles);
    }

    /// <summary>
    /// A null main filter always counts as changed and leaves filterHash at 0. Otherwise the hash
    /// is computed and compared with the cached value for this chart. A chart with no cached value
    /// counts as changed.
    /// </summary>
    bool IsMainFilterChanged(int chartHash,
                             FilterModel.PlayerFilter? mainFilter,
                             out int filterHash)
    {
        filterHash = 0;
        if (mainFilter == null)
            return true;

        filterHash = CalculateMainFilterHash(mainFilter);

        if (!_mainFilterPerChart.TryGetValue(chartHash, out int currentFilterHash))
            return true;

        return filterHash != currentFilterHash;
    }

    public bool IsFullScreen => true;

    /// <summary>
    /// Clears IsClosing when the view is shown again, so the ReturnToGame and GoToPlayerView guards
    /// let commands through after a return.
    /// </summary>
    public void OnNavigateTo(IRootViewModel nextViewModel)
    {
        IsClosing = false;
    }

    public void OnNavigateFrom(IRootViewModel previousViewModel)
    {
    }

    public bool IsClosing
    {
        get => _isClosing;
        private set => this.RaiseAndSetIfChanged(ref _isClosing, value);
    }

    public bool IsInEditMode
    {
        get => _isInEditMode;
        // IsInPlaybackMode is derived from this field, so its change is raised by hand after each
        // set.
        private set
        {
            this.RaiseAndSetIfChanged(ref _isInEditMode, value);
            this.RaisePropertyChanged(nameof(IsInPlaybackMode));
        }
    }

    public bool IsInPlaybackMode => !_isInEditMode;

    /// <summary>
    /// Ignored while the player is disabled or already closing, so a repeated tap cannot close
    /// twice. Overlay is turned off before closing, and the return message is sent only after the
    /// player has finished closing.
    /// </summary>
    async void ReturnToGame()
    {
        if (!VideoPlayer.IsEnabled || IsClosing)
            return;

        VideoPlayer.IsOverlay = false;

        await ClosePlayerAsync();
        _stateProvider.ReturnBackFromVideoView.Send();
    }

    async void GoToPlayerView()
    {
        if (!VideoPlayer.IsEnabled || IsClosing)
            return;

        // Overlay parameters are captured before ClosePlayerAsync because that call sets
        // IsAdjustLeftVideo and IsAdjustRightVideo to false, and CreateOverlayParameters reads
        // both.
        OverlayParameters? overlayParameters = CreateOverlayParameters();
        await ClosePlayerAsync();
        ShowVideoAssetsOptions showVideoAssetsOptions;
        // In single-game compare mode the multi-angle view opens from the right player (index 1)
        // with the right-side mode flags. In every other mode it opens from the left player (index
        // 0). In both cases the at-bat settings get the parent event of that side's last selected
        // video.
        if (_currentCompareMode == VideoCompareMode.SingleGame)
        {
            if (_videoCompareSettingsAtBatSingleGame != null)
            {
                _videoCompareSettingsAtBatSingleGame.VideoEvent = _lastSelectedVideos[1]?.Parent;
            }

            showVideoAssetsOptions = new ShowVideoAssetsOptions
            {
                VideoAssetsList = _dataPanelAssets[1],
                VideoAssetSelected = _lastSelectedVideos[1],
                IsAtBatVideoMode = _isAtBatVideoRightMode,
                ShowPickoff = _showPickoffRight,
                OverlayParameters = overlayParameters,
                VideoCompareSettingsAtBatSingleGame = _videoCompareSettingsAtBatSingleGame,
                IsAlreadyInitializedFromPlayer = _isAlreadyInitializedFromPlayer
            };
        }
        else
        {
            if (_videoCompareSettingsAtBatSingleGame != null)
            {
                _videoCompareSettingsAtBatSingleGame.VideoEvent = _lastSelectedVideos[0]?.Parent;
            }

            showVideoAssetsOptions = new ShowVideoAssetsOptions
            {
                VideoAssetsList = _dataPanelAssets[0],
                VideoAssetSelected = _lastSelectedVideos[0],
                IsAtBatVideoMode = IsAtBatVideoLeftMode,
                ShowPickoff = ShowPickoffLeft,
                OverlayParameters = overlayParameters,
                VideoCompareSettingsAtBatSingleGame = _videoCompareSettingsAtBatSingleGame,
                IsAlreadyInitializedFromPlayer = _isAlreadyInitializedFromPlayer
            };
        }
        _stateProvider.OpenMultiangleVideoView.Send(showVideoAssetsOptions);
    }

    /// <summary>
    /// Returns null when overlay is off. Otherwise it takes a snapshot of each player's adjust
    /// flag, X/Y offset, opacity and zoom, so the multi-angle view can rebuild the overlay.
    /// </summary>
    OverlayParameters? CreateOverlayParameters()
    {
        if (!VideoPlayer.IsOverlay)
            return null;

        return new OverlayParameters
        {
            LeftPlayer = new OverlayParametersByPlayer
            {
                IsAdjustVideo = IsAdjustLeftVideo,
                MoveLeftOrRight = VideoPlayer.VideoPlayers[0].MoveToLeftOrRightOverlayVideo,
                MoveUpOrDown = VideoPlayer.VideoPlayers[0].MoveToUpOrDownOverlayVideo,
                Opacity = VideoPlayer.VideoPlayers[0].OpacityOverlayVideo,
                Zoom = VideoPlayer.VideoPlayers[0].ZoomOverlayVideo
            },
            RightPlayer = new OverlayParametersByPlayer
            {
                IsAdjustVideo = IsAdjustRightVideo,
                MoveLeftOrRight = VideoPlayer.VideoPlayers[1].MoveToLeftOrRightOverlayVideo,
                MoveUpOrDown = VideoPlayer.VideoPlayers[1].MoveToUpOrDownOverlayVideo,
                Opacity = VideoPlayer.VideoPlayers[1].OpacityOverlayVideo,
                Zoom = VideoPlayer.VideoPlayers[1].ZoomOverlayVideo
            }
        };
    }

    /// <summary>
    /// Saves the adjust flags for RestartPlayer to restore, then clears them and sets IsClosing
    /// before closing the player. The asset selection is cleared last, after the player has closed.
    /// </summary>
    public async Task ClosePlayerAsync()
    {
        _isAdjustLeftVideoBackup = IsAdjustLeftVideo;
        _isAdjustRightVideoBackup = IsAdjustRightVideo;

        IsAdjustLeftVideo = false;
        IsAdjustRightVideo = false;

        IsClosing = true;
        await VideoPlayer.ClosePlayer();
        // Clearing the selection keeps the videos in sync when they are reloaded after closing the player.
        await VideoPlayer.SetSelectedAsset(null, true, true);
    }

    /// <summary>
    /// Turns on compare telemetry and records the view area that later events use. The opened event
    /// reports only the left player's preroll, taking zero when none is selected. It then sends the
    /// full left/right context.
    /// </summary>
    internal void TrackVideoPlayerDisplayed(string viewArea)
    {
        _videoTelemetryActive = true;
        _videoTelemetryViewArea = viewArea;

        _videoTelemetry.TrackVideoPlayerOpened(
            BuildCompareAssetTypesContext(),
            MapPrerollSeconds(_prerollServices[0].VideoPrerolls.Selected?.Model ?? TimeSpan.Zero),
            viewArea,
            MapScreenMode(VideoPlayer.VideoScreenMode));

        SyncCompareVideoTelemetryContext();
    }

    /// <summary>
    /// Reloads each child player's playlist while keeping its selection. It then restores the
    /// adjust flags that ClosePlayerAsync saved and marks the state as already initialized from the
    /// player, which GoToPlayerView passes on to the next view.
    /// </summary>
    public void RestartPlayer()
    {
        VideoPlayer.VideoPlayers.DoNow(ReloadPlaylistAndKeepSelection);

        IsAdjustLeftVideo = _isAdjustLeftVideoBackup;
        IsAdjustRightVideo = _isAdjustRightVideoBackup;
        _isAlreadyInitializedFromPlayer = true;
    }
    public bool IsStripVisible
    {
        get => _isStripVisible;
        private set => this.RaiseAndSetIfChanged(ref _isStripVisible, value);
    }

    public string BipResult
    {
        get => _bipResult;
        private set => this.RaiseAndSetIfChanged(ref _bipResult, value);
    }

    public string BipType
    {
        get => _bipType;
        private set => this.RaiseAndSetIfChanged(ref _bipType, value);
    }

    public string NonBipResult
    {
        get => _nonBipResult;
        private set => this.RaiseAndSetIfChanged(ref _nonBipResult, value);
    }

    public bool ShowSprayChart
    {
        get => _showSprayChart;
        private set => this.RaiseAndSetIfChanged(ref _showSprayChart, value);
    }

    public bool ShowPitchChart
    {
        get => _showPitchChart;
        private set => this.RaiseAndSetIfChanged(ref _showPitchChart, value);
    }

    public int SelectedPlayerIndex
    {
        get => _selectedPlayerIndex;
        private set => this.RaiseAndSetIfChanged(ref _selectedPlayerIndex, value);
    }

    /// <summary>
    /// Looked up on each read, so it follows whichever side SelectedPlayerIndex currently points
    /// at.
    /// </summary>
    public IReactiveDerivedList<VideoAsset> SelectedPlayList => _playlists[_selectedPlayerIndex];
    
    /// <summary>
    /// Built as the localized velocity label followed by the unit text in parentheses.
    /// </summary>
    public string VelocityMeasureText => BaseballAppResources.Master.Velocity + " (" + _localizationService.MeasureVelocityText + ")";

    void OnCurrentAngleChanged(string angle)
    {
        FilterModel.DataFilter? dataFilter = _dataFilterStateProvider.FilterApplied.GetCurrentOrDefault();
        this.LogInformation("VideoPlayer", "TeamId: {@teamId}, PlayerId: {@playerId}, Selected Current Angle: {@CurrentAngle}",
            dataFilter?.MainPlayerFilter?.TeamId.Id, dataFilter?.MainPlayerFilter?.PlayerId.Id, angle);
    }

    /// <summary>
    /// The log line is always written. The telemetry events and the context sync run only once
    /// compare telemetry is active.
    /// </summary>
    void OnSelectedAssetTypeChangedLogging(VideoAssetType value, int playerIndex)
    {
        FilterModel.DataFilter? dataFilter = _dataFilterStateProvider.FilterApplied.GetCurrentOrDefault();
        this.LogInformation("VideoPlayer", "TeamId: {@teamId}, PlayerId: {@playerId}, Selected Video Asset Type: {@VideoAssetTypeSelected}",
            dataFilter?.MainPlayerFilter?.TeamId.Id, dataFilter?.MainPlayerFilter?.PlayerId.Id, value.ToString());

        if (!_videoTelemetryActive)
            return;

        string mappedAssetType = MapAssetType(value);
        string actionContext = FormatPlayerActionContext(playerIndex, mappedAssetType);

        _videoTelemetry.TrackVideoAssetTypeChanged(mappedAssetType, _videoTelemetryViewArea);
        _videoTelemetry.TrackUserAction(
            "app.videoAssetTypeChanged",
            "User changed compare video asset type",
            actionContext,
            _videoTelemetryViewArea);

        SyncCompareVideoTelemetryContext();
    }

    void OnSelectedPreRollChangedLogging(
        TimeSpan value,
        int playerIndex)
    {
        FilterModel.DataFilter? dataFilter = _dataFilterStateProvider.FilterApplied.GetCurrentOrDefault();
        // The TimeSpan format "ss" writes the two-digit seconds component, so a 5-second preroll
        // is logged as "05 sec".
        this.LogInformation("VideoPlayer", "TeamId: {@teamId}, PlayerId: {@playerId}, Selected Video Preroll: {@VideoPrerollSelected}",
            dataFilter?.MainPlayerFilter?.TeamId.Id, dataFilter?.MainPlayerFilter?.PlayerId.Id, value.ToString("ss") + " sec");

        if (!_videoTelemetryActive)
            return;

        int prerollSeconds = MapPrerollSeconds(value);
        string actionContext = FormatPlayerActionContext(playerIndex, prerollSeconds.ToString());

        _videoTelemetry.TrackVideoPrerollChanged(prerollSeconds, _videoTelemetryViewArea);
        _videoTelemetry.TrackUserAction(
            "app.videoPrerollChanged",
            "User changed compare video preroll",
            actionContext,
            _videoTelemetryViewArea);

        SyncCompareVideoTelemetryContext();
    }

    void LogSendPlaylistToEditor(string angle)
    {
        FilterModel.DataFilter? dataFilter = _dataFilterStateProvider.FilterApplied.GetCurrentOrDefault();
        this.LogInformation(LogAreaBaseballClient.SendPlaylistToEditor,
            "Send Playlist to Editor: Send Source: {@SendSource}, TeamId: {@teamId}, PlayerId: {@playerId}, Current Angle: {@Angle}",
            defaultSideBySidePlayerString, dataFilter?.MainPlayerFilter?.TeamId.Id, dataFilter?.MainPlayerFilter?.PlayerId.Id,
            angle);
    }

    /// <summary>
    /// Refreshes the player's angle context first, so the synced context holds the current angles
    /// together with both sides' asset types and prerolls.
    /// </summary>
    void SyncCompareVideoTelemetryContext()
    {
        if (!_videoTelemetryActive)
            return;

        VideoPlayer.RefreshSelectedAnglesTelemetryContext();

        _videoTelemetry.SyncCompareVideoContext(
            BuildCompareAssetTypesContext(),
            BuildComparePrerollsContext(),
            VideoPlayer.BuildSelectedAnglesContextForTelemetry());
    }

    /// <summary>
    /// A side with no asset type selected is reported as Video.
    /// </summary>
    string BuildCompareAssetTypesContext()
    {
        string leftAssetType = MapAssetType(GetAssetType(0)?.Model ?? VideoAssetType.Video);
        string rightAssetType = MapAssetType(GetAssetType(1)?.Model ?? VideoAssetType.Video);
        return FormatCompareValue(leftAssetType, rightAssetType);
    }

    /// <summary>
    /// A side with no preroll selected is reported as zero seconds.
    /// </summary>
    string BuildComparePrerollsContext()
    {
        string leftPreroll = MapPrerollSeconds(_prerollServices[0].VideoPrerolls.Selected?.Model ?? TimeSpan.Zero).ToString();
        string rightPreroll = MapPrerollSeconds(_prerollServices[1].VideoPrerolls.Selected?.Model ?? TimeSpan.Zero).ToString();
        return FormatCompareValue(leftPreroll, rightPreroll);
    }

    void TrackCompareUserAction(string activityName, string description, string actionContext)
    {
        if (!_videoTelemetryActive)
            return;

        _videoTelemetry.TrackUserAction(activityName, description, actionContext, _videoTelemetryViewArea);
    }

    /// <summary>
    /// The header and controls sources get the from-player activity name, and every other source
    /// gets the general one. Only the controls source with a known player uses a
    /// "controls:"-prefixed per-player context. A controls source with a null playerId falls back
    /// to the editor context format.
    /// </summary>
    void TrackSendToEditorAttempt(string angle, int? playerId, string source)
    {
        if (!_videoTelemetryActive)
            return;

        string activityName = source == "playerHeader" || source == "playerControls"
            ? "app.videoSendToEditorFromPlayer"
            : "app.videoSendToEditor";
        string description = GetSendToEditorDescription(source);
        string actionContext = source == "playerControls" && playerId != null
            ? "controls:" + FormatPlayerActionContext(playerId.Value, angle)
            : FormatSendToEditorContext(source, angle, playerId);

        TrackCompareUserAction(activityName, description, actionContext);
    }

    /// <summary>
    /// Any source not listed, including an empty string, is described as sent from the footer.
    /// </summary>
    static string GetSendToEditorDescription(string source) =>
        source switch
        {
            "fullscreen" => "User sent video to editor from fullscreen",
            "playerHeader" => "User sent video to editor from player header",
            "playerControls" => "User sent video to editor from player controls",
            _ => "User sent video to editor from footer"
        };

    void TrackCompareToggle(string activityName, string description, bool isEnabled)
    {
        TrackCompareUserAction(activityName, description, isEnabled ? "on" : "off");
    }

    /// <summary>
    /// Skipped while playlist telemetry is suppressed, or when the player id or list index is out
    /// of range. A selection on an empty or out-of-range list therefore never produces an event.
    /// </summary>
    void TrackComparePlaylistSelection(int playerId, int playlistIndex)
    {
        if (!_videoTelemetryActive || _suppressComparePlaylistTelemetry)
            return;

        if (!_playlists.Any() || playerId < 0 || playerId >= _playlists.Count)
            return;

        ReactiveUI.IReactiveDerivedList<VideoAsset> playlist = _playlists[playerId];
        // Count() enumerates the derived list to check the upper bound.
        if (playlistIndex < 0 || playlistIndex >= playlist.Count())
            return;

        TrackCompareUserAction(
            "app.videoEventSelected",
            "User selected event from compare playlist",
            FormatPlayerActionContext(playerId, FormatPlaylistListIndex(playlistIndex)));
    }

    /// <summary>
    /// Any step below zero is reported as "prev". Zero and positive steps are reported as "next".
    /// </summary>
    void TrackCompareClipNavigation(int playerId, int step) =>
        TrackCompareUserAction(
            "app.videoClipNavigation",
            "User navigated compare video clip",
            FormatPlayerActionContext(playerId, step < 0 ? "prev" : "next"));

    /// <summary>
    /// Reported only while overlay is on and adjust telemetry is not suppressed. Without an
    /// explicit index, the side comes from the adjust selection ("left", "right" or "off").
    /// </summary>
    void TrackCompareOverlayAdjust(
        SideBySidePlayerIndex? index,
        AdjustVideo adjustVideo,
        double step)
    {
        if (!_videoTelemetryActive || !VideoPlayer.IsOverlay || _suppressOverlayAdjustTelemetry)
            return;

        string playerContext = index != null
            ? MapPlayerSide((int)index.Value)
            : ResolveOverlayAdjustVideoSelection();

        // Zoom is written with up to two decimals in the invariant culture, so 1.256 becomes
        // "zoom:1.26". Move steps give only a direction: a step of 0.5 gives "moveX+", and a step
        // of 0 gives "moveX-". Any other AdjustVideo value falls back to its enum name.
        string actionContext = adjustVideo switch
        {
            AdjustVideo.Zoom =>
                playerContext + ":zoom:" + ResolveOverlayZoomPercentage(index).ToString("0.##", CultureInfo.InvariantCulture),
            AdjustVideo.LeftOrRight =>
                playerContext + ":" + (step > 0 ? "moveX+" : "moveX-"),
            AdjustVideo.UpOrDown =>
                playerContext + ":" + (step > 0 ? "moveY+" : "moveY-"),
            _ => $"{playerContext}:{adjustVideo}"
        };

        TrackCompareUserAction(
            "app.videoOverlayAdjust",
            "User adjusted compare overlay video",
            actionContext);
    }

    /// <summary>
    /// An explicit side wins. Otherwise the zoom comes from the single side being adjusted. When
    /// both sides or neither side is being adjusted, the left player's zoom is used.
    /// </summary>
    double ResolveOverlayZoomPercentage(SideBySidePlayerIndex? index)
    {
        if (index == SideBySidePlayerIndex.Left)
            return VideoPlayer.VideoPlayers[0].ZoomOverlayVideo;
        if (index == SideBySidePlayerIndex.Right)
            return VideoPlayer.VideoPlayers[1].ZoomOverlayVideo;
        if (IsAdjustLeftVideo && !IsAdjustRightVideo)
            return VideoPlayer.VideoPlayers[0].ZoomOverlayVideo;
        if (IsAdjustRightVideo && !IsAdjustLeftVideo)
            return VideoPlayer.VideoPlayers[1].ZoomOverlayVideo;
        return VideoPlayer.VideoPlayers[0].ZoomOverlayVideo;
    }

    void TrackCompareOverlayAdjustVideoSelection()
    {
        if (!_videoTelemetryActive || !VideoPlayer.IsOverlay || _suppressOverlayAdjustTelemetry)
            return;

        TrackCompareUserAction(
            "app.videoOverlayAdjust",
            "User changed compare overlay adjust video selection",
            "selection:" + ResolveOverlayAdjustVideoSelection());
    }

    /// <summary>
    /// Drops a report whose formatted opacity equals the last one sent. Two finals at 0.5 therefore
    /// produce one event, and 0.501 and 0.504 both round to "opacity:0.5".
    /// </summary>
    void TrackCompareOverlayOpacityFinal(double opacity)
    {
        if (!_videoTelemetryActive || !VideoPlayer.IsOverlay || _suppressOverlayAdjustTelemetry)
            return;

        string actionContext = "opacity:" + opacity.ToString("0.##", CultureInfo.InvariantCulture);
        if (actionContext == _lastOverlayOpacityTelemetryContext)
            return;

        _lastOverlayOpacityTelemetryContext = actionContext;

        TrackCompareUserAction(
            "app.videoOverlayAdjust",
            "User adjusted compare overlay video opacity",
            actionContext);
    }

    /// <summary>
    /// Skips the suppression flag check. It stores the current opacity as the last reported
    /// context, so a following final opacity that matches the value after the reset is not sent
    /// again.
    /// </summary>
    void TrackCompareOverlayResetAll()
    {
        if (!_videoTelemetryActive || !VideoPlayer.IsOverlay)
            return;

        _lastOverlayOpacityTelemetryContext = FormatOverlayOpacityTelemetryContext(VideoPlayer.VideoOpacity);
        TrackCompareUserAction(
            "app.videoOverlayAdjust",
            "User reset compare overlay video adjustments",
            "resetAll");
    }

    /// <summary>
    /// Must produce the same string as TrackCompareOverlayOpacityFinal builds, because the
    /// duplicate check compares the two strings exactly.
    /// </summary>
    static string FormatOverlayOpacityTelemetryContext(double opacity) =>
        "opacity:" + opacity.ToString("0.##", CultureInfo.InvariantCulture);

    /// <summary>
    /// Left takes priority when both sides are flagged for adjusting.
    /// </summary>
    string ResolveOverlayAdjustVideoSelection()
    {
        if (IsAdjustLeftVideo)
            return "left";

        if (IsAdjustRightVideo)
            return "right";

        return "off";
    }

    /// <summary>
    /// Turns off overlay adjust telemetry while the action runs. The finally block turns it back on
    /// even if the action throws.
    /// </summary>
    void RunWithoutOverlayAdjustTelemetry(Action action)
    {
        _suppressOverlayAdjustTelemetry = true;
        try
        {
            action();
        }
        finally
        {
            _suppressOverlayAdjustTelemetry = false;
        }
    }
}
