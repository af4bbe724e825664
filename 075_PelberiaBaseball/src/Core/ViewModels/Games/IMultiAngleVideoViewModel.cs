/*
 * Declares the contract for a video view model that exposes a multi-angle player and a settable
 * view context. It can restart the player, show video for one at-bat, or show a playlist of video
 * assets.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Pelberia.Baseball.Core.Services;
using Pelberia.Baseball.Model;
using Pelberia.Baseball.Model.Games;
using Pelberia.Baseball.Video;

namespace Pelberia.Baseball.Core.ViewModels.Games;

public enum VideoViewContextMode
{
    Unknown,
    SingleGame,
    Practice,
    MultiGame,
    Reports,
    MultiPractice
}

public interface IMultiAngleVideoViewModel : IRootViewModel
{
    IMultiAngleVideoPlayer VideoPlayer { get; }

    VideoViewContext ViewContext { get; set; }

    Task RestartPlayerAsync();

    Task ShowVideoAtBatSingleGameAsync(IReadOnlyAtBatVideoEvent videoEvent, bool isPlayerAtBats, bool showPickOffs, bool isInitializedFromSideBySide = false);

    /// <summary>
    /// Every parameter after showVideoOptions is optional. Leaving out overlayParameters passes
    /// null, so callers can omit it when they have no overlay.
    /// </summary>
    Task ShowVideoPlaylist(IEnumerable<VideoAsset> assets, ShowVideoOptions showVideoOptions, IPitchEvent preferredSelection = null, VideoAsset lastSelectedVideo = null, bool videoFromDataPanel = true, bool isAtBatVideoMode = false, bool isInitializedFromSideBySide = false, OverlayParameters? overlayParameters = default);
}
