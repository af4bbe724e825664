/*
 * Implements IVideoTelemetry with every method left empty. Video player code can report player
 * openings, asset type and preroll changes, angle layouts, compare context and user actions
 * without anything being recorded.
 */
using Pelberia.Baseball.Core.Services.Telemetry;

namespace Pelberia.Baseball.Core.Services.Telemetry;

public sealed class NullVideoTelemetry : IVideoTelemetry
{
    /// <summary>
    /// Arguments are ignored, so null strings and any preroll value are accepted.
    /// </summary>
    public void TrackVideoPlayerOpened(string assetType, int prerollSeconds, string viewArea, string visibleAnglesLayout = null)
    {
    }

    public void TrackVideoAssetTypeChanged(string assetType, string viewArea)
    {
    }

    public void TrackVideoPrerollChanged(int prerollSeconds, string viewArea)
    {
    }

    public void UpdateVideoAngleCount(string visibleAnglesLayout)
    {
    }

    public void UpdateSelectedAngles(string selectedAngles)
    {
    }

    public void SyncCompareVideoContext(string compositeAssetType, string compositePreroll, string compositeSelectedAngles)
    {
    }

    public void TrackUserAction(string activityName, string description, string actionContext, string viewArea = null)
    {
    }

    /// <summary>
    /// Nothing is stored by this class, so there is no context to clear.
    /// </summary>
    public void ClearVideoContext()
    {
    }
}
