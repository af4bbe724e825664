/*
 * Running-preview state. Pause, capture start and capture start from the Editor each clear the
 * URLs, stop and dispose any preview monitor, then move to PreviewPausedState,
 * CaptureStartingState or CaptureStartingPreviewPausedState. Only the capture-start path keeps
 * devices; the Editor path clears them. A device change restarts the preview on the new devices
 * and stays in this state.
 */
using Pelberia.Asset.EncodeClient;
using Pelberia.SourceManager.VMS.Services.Extensions;
using Pelberia.SourceManager.VMS.Services.Interfaces;

namespace Pelberia.SourceManager.VMS.Services.LivePreview;

internal class PreviewRunningState : LivePreviewStateBase
{
    internal override async Task HandlePause(LivePreviewManager context)
    {
        context.PreviewUrls = null;

        if (context.PreviewMonitor != null)
        {
            await StopMonitor(context.PreviewMonitor);
            context.PreviewMonitor.Dispose();
            context.PreviewMonitor = null;
        }

        context.State = new PreviewPausedState();
    }

    internal override async Task HandleCaptureStarting(IPreviewDeviceSet devices, LivePreviewManager context)
    {
        context.PreviewUrls = null;

        if (context.PreviewMonitor != null)
        {
            await StopMonitor(context.PreviewMonitor);
            context.PreviewMonitor.Dispose();
            context.PreviewMonitor = null;
        }

        context.PreviewDevices = devices;
        context.State = new CaptureStartingState();
    }

    internal override async  Task HandlePreviewDeviceChanged(IPreviewDeviceSet devices, LivePreviewManager context)
    {
        // A device set with no video is ignored, and the current preview keeps running.
        if (devices?.Video is null)
            return;

        // Devices are matched by Name, and two missing audio devices count as equal, so a repeated
        // notification for the same pair returns without touching the running preview.
        if (devices.Video.Name == context.PreviewDevices.Video.Name && 
            devices.Audio?.Name == context.PreviewDevices.Audio?.Name)
        {
            return;
        }
        
        // The old monitor is stopped and disposed before the new devices are stored and a new
        // monitor is started.
        context.PreviewUrls = null;
            
        if (context.PreviewMonitor is not null)
        {
            await StopMonitor(context.PreviewMonitor);
            context.PreviewMonitor.Dispose();
            context.PreviewMonitor = null;
        }

        context.PreviewDevices = devices;

        if (devices.Video.IsNetworkStream())
        {
            // For a network stream, we don't want a monitor since this isn't
            // requesting a LFV setup.
            context.PreviewMonitor = null;
            context.IsPreviewAvailable = false;
        }
        else
        {
            try
            {
                var monitorNotifier = new MonitorPreviewStartedNotifier(
                    VidSdkEncoder.StartLFVServer(
                        devices.Video,
                        devices.Audio,
                        null,
                        null,
                        context.VidSdkLogLevel));
            
                var previewUrls = await monitorNotifier.StartAndWaitForPreviewCreated();
                context.PreviewMonitor = monitorNotifier.Monitor;
                context.PreviewUrls = previewUrls;
                context.IsPreviewAvailable = true;
            }
            catch
            {
                context.PreviewMonitor?.Dispose();
                context.PreviewUrls = null;
                context.PreviewDevices = null;
                context.IsPreviewAvailable = true;
                context.State = new WaitingForDeviceState();
                throw;
            }
        }
    }

    internal override async Task HandleCaptureStartingFromEditor(LivePreviewManager context)
    {
        context.PreviewUrls = null;

        if (context.PreviewMonitor != null)
        {
            await StopMonitor(context.PreviewMonitor);
            context.PreviewMonitor.Dispose();
            context.PreviewMonitor = null;
        }

        // Unlike HandleCaptureStarting, no devices are kept, because this path receives none.
        context.PreviewDevices = null;

        context.State = new CaptureStartingPreviewPausedState();
    }
}
