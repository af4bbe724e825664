/*
 * State messages that drive navigation between views. They cover at-bat and data-panel video,
 * multi-angle and side-by-side views, switching views, settings and going back. They also save
 * scroll positions and the video compare mode.
 */
using Pelberia.Baseball.Model.Games;
using Pelberia.Common;

namespace Pelberia.Baseball.Core.Services;

public interface INavigationStateProvider
{
    IStateMessage<IReadOnlyAtBatVideoEvent, AtBatVideoOptions> GoToAtBatVideo { get; }
    /// <summary>
    /// Carries three values in order: the assets to play, the pitch event and the display options.
    /// </summary>
    IStateMessage<IEnumerable<VideoAsset>, IPitchEvent, ShowVideoOptions> GoToDataPanelVideo { get; }
    IStateMessage ReturnToPreviousView { get; }
    IStateMessage SwitchToMultiGame { get; }
    IStateMessage SwitchToDataPanel { get; }
    IStateMessage ShowInfoCache { get; }
    IStateMessage OpenSettings { get; }
    IStateMessage<ShowVideoAssetsOptions> OpenMultiangleVideoView { get; }
    IStateMessage<ShowVideoAssetsOptions> OpenSideBySidePlayView { get; }
    IStateMessage ReturnBackFromVideoView { get; }
    IStateMessage<double?> SaveHorizontalPositionScrollTabs { get; }
    IStateMessage<DataFilterScrollPositionParameters> SaveDataFilterScrollVerticalPosition { get; }
    IStateMessage<VideoCompareMode> VideoCompareModeState { get; }
}
