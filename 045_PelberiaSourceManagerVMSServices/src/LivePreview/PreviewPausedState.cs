/*
 * Paused-preview state. Resume picks the next state from the stored devices. A capture start
 * records the new devices and moves to CaptureStartingState without starting a preview.
 */
using Pelberia.Asset.EncodeClient;
using Pelberia.SourceManager.VMS.Services.Extensions;
using Pelberia.SourceManager.VMS.Services.Interfaces;

namespace Pelberia.SourceManager.VMS.Services.LivePreview;

internal class PreviewPausedState : LivePreviewStateBase
{
    internal override async Task HandleResume(LivePreviewManager context)
    {
        // With no stored video device there is nothing to resume, so the preview is marked
        // unavailable and the manager waits for a device.
        if (context.PreviewDevices?.Video is null)
        {
            context.IsPreviewAvailable = false;
            context.State = new WaitingForDeviceState();
        }
        else if (context.PreviewDevices.Video.IsNetworkStream())
        {
            // Network-stream preview has no preview monitor or preview URLs.
            context.PreviewMonitor = null;
            context.PreviewUrls = null;
            context.IsPreviewAvailable = false;
            context.State = new PreviewRunningState();
        }
        else
        {
            // The state changes only after the monitor reports its preview URLs, so if that wait
            // throws, the manager stays paused with no monitor stored.
            var monitorNotifier = new MonitorPreviewStartedNotifier(
                VidSdkEncoder.StartLFVServer(
                    context.PreviewDevices!.Video!,
                    context.PreviewDevices.Audio,
                    (string?)null,
                    (string?)null,
                    context.VidSdkLogLevel));

            var previewUrls = await monitorNotifier.StartAndWaitForPreviewCreated();
            context.PreviewMonitor = monitorNotifier.Monitor;
            context.PreviewUrls = previewUrls;
            context.IsPreviewAvailable = true;
            context.State = new PreviewRunningState();
        }
    }
    
    internal override async Task HandleCaptureStarting(IPreviewDeviceSet devices, LivePreviewManager context)
    {
        context.PreviewDevices = devices;

        context.State = new CaptureStartingState();
    }
}
