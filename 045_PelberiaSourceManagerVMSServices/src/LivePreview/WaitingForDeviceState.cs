/*
 * State with no preview device. A device change always moves to PreviewRunningState. A
 * network-stream device is recorded with no monitor or URLs, and any other device is started as a
 * preview whose URLs are awaited first.
 */
using Pelberia.Asset.EncodeClient;
using Pelberia.SourceManager.VMS.Services.Extensions;
using Pelberia.SourceManager.VMS.Services.Interfaces;

namespace Pelberia.SourceManager.VMS.Services.LivePreview;

internal class WaitingForDeviceState : LivePreviewStateBase
{
    internal override async Task HandlePreviewDeviceChanged(IPreviewDeviceSet devices, LivePreviewManager context)
    {
        if (devices.Video.IsNetworkStream())
        {
            context.PreviewDevices = devices;
            context.PreviewMonitor = null;
            context.PreviewUrls = null;
            context.IsPreviewAvailable = false;
            context.State = new PreviewRunningState();
        }
        else
        {
            // Devices are stored only after the preview reports its URLs, so if starting throws,
            // the manager keeps waiting with no devices recorded.
            var monitorNotifier = new MonitorPreviewStartedNotifier(
                VidSdkEncoder.StartLFVServer(
                    devices.Video,
                    devices.Audio,
                    null,
                    null,
                    context.VidSdkLogLevel));
            
            var previewUrls = await monitorNotifier.StartAndWaitForPreviewCreated();
            context.PreviewDevices = devices;
            context.PreviewMonitor = monitorNotifier.Monitor;
            context.PreviewUrls = previewUrls;
            context.IsPreviewAvailable = true;
            context.State = new PreviewRunningState();
        }
    }
}
