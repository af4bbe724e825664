/*
 * Thin gate in front of TelemetryVideoEvents. Each method returns at once when
 * TelemetrySettings.IsTelemetryEnabled is false, and otherwise forwards its arguments unchanged.
 * The setting is read on every call, so switching telemetry off takes effect on the next call. The
 * class holds no state of its own, so any order needed between the update, sync and clear calls is
 * kept by the caller and TelemetryVideoEvents, not here.
 */
using Pelberia.Baseball.Core.Services.Telemetry;
using Pelberia.Infrastructure.Telemetry;

namespace Pelberia.Baseball.App.Services.Telemetry;

public sealed class VideoTelemetry : IVideoTelemetry
{
    /// <summary>
    /// visibleAnglesLayout is optional. When omitted, null is forwarded as is.
    /// </summary>
    public void TrackVideoPlayerOpened(
        string assetType,
        int prerollSeconds,
        string viewArea,
        string? visibleAnglesLayout = null)
    {
        if (!TelemetrySettings.IsTelemetryEnabled)
        {
            return;
        }

        TelemetryVideoEvents.TrackVideoPlayerOpened(
            assetType,
            prerollSeconds,
            viewArea,
            visibleAnglesLayout);
    }

    public void TrackVideoAssetTypeChanged(string assetType, string viewArea)
    {
        if (!TelemetrySettings.IsTelemetryEnabled)
        {
            return;
        }

        TelemetryVideoEvents.TrackVideoAssetTypeChanged(assetType, viewArea);
    }

    public void TrackVideoPrerollChanged(int prerollSeconds, string viewArea)
    {
        if (!TelemetrySettings.IsTelemetryEnabled)
        {
            return;
        }

        TelemetryVideoEvents.TrackVideoPrerollChanged(prerollSeconds, viewArea);
    }

    public void UpdateVideoAngleCount(string visibleAnglesLayout)
    {
        if (!TelemetrySettings.IsTelemetryEnabled)
        {
            return;
        }

        TelemetryVideoEvents.UpdateVideoAngleCount(visibleAnglesLayout);
    }

    public void UpdateSelectedAngles(string selectedAngles)
    {
        if (!TelemetrySettings.IsTelemetryEnabled)
        {
            return;
        }

        TelemetryVideoEvents.UpdateSelectedAngles(selectedAngles);
    }

    /// <summary>
    /// Unlike the single-value methods, the compare view passes preroll as a string along with the
    /// other composite values. Nothing is parsed or checked here.
    /// </summary>
    public void SyncCompareVideoContext(
        string compositeAssetType,
        string compositePreroll,
        string compositeSelectedAngles)
    {
        if (!TelemetrySettings.IsTelemetryEnabled)
        {
            return;
        }

        TelemetryVideoEvents.SyncCompareVideoContext(
            compositeAssetType,
            compositePreroll,
            compositeSelectedAngles);
    }

    /// <summary>
    /// viewArea is optional here, and a null is forwarded to TelemetryVideoEvents unchanged.
    /// </summary>
    public void TrackUserAction(
        string activityName,
        string description,
        string actionContext,
        string? viewArea = null)
    {
        if (!TelemetrySettings.IsTelemetryEnabled)
        {
            return;
        }

        TelemetryVideoEvents.TrackUserAction(activityName, description, actionContext, viewArea);
    }

    /// <summary>
    /// Clearing is also skipped while telemetry is disabled, so a clear made then does nothing.
    /// </summary>
    public void ClearVideoContext()
    {
        if (!TelemetrySettings.IsTelemetryEnabled)
        {
            return;
        }

        TelemetryVideoEvents.ClearVideoContext();
    }
}
