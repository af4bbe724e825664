/*
 * Handles a running capture. Pausing hides the preview URLs. Stopping the capture either switches
 * to a network-stream preview with no local server, or starts a local preview server and waits for
 * its URLs. If starting that server fails, the preview state is cleared, the manager moves to
 * WaitingForDeviceState, and the error is rethrown.
 */
using System.Threading.Tasks;
using Pelberia.Asset.EncodeClient;
using Pelberia.SourceManager.VMS.Services.Extensions;
using Pelberia.SourceManager.VMS.Services.Interfaces;
namespace Pelberia.SourceManager.VMS.Services.LivePreview
{
    internal class CaptureRunningState : LivePreviewStateBase
    {
        internal override Task HandlePause(LivePreviewManager context)
        {
            // The URLs stay in CaptureMonitor, so CapturePreviewPausedState.HandleResume can bring
            // them back.
            context.PreviewUrls = null;
            context.State = new CapturePreviewPausedState();
            return Task.CompletedTask;
        }
        internal override async Task HandleCaptureStopped(IPreviewDeviceSet devices, LivePreviewManager context)
        {
            context.CaptureMonitor = null;
            try
            {
                // A network-stream video gets no local preview server, so no monitor or URLs are
                // kept and the preview is marked unavailable.
                if (devices.Video.IsNetworkStream())
                {
                    context.PreviewDevices = devices;
                    context.PreviewMonitor = null;
                    context.PreviewUrls = null;
                    context.IsPreviewAvailable = false;
                    context.State = new PreviewRunningState();
                    return;
                }
                // The server is started from context.PreviewDevices, the devices recorded earlier,
                // not from the devices argument.
                var notifier = new MonitorPreviewStartedNotifier(
                    VidSdkEncoder.StartLFVServer(context.PreviewDevices.Video, context.PreviewDevices.Audio, logLevel: context.VidSdkLogLevel));
                // Context fields change only after this await succeeds; if it throws, control goes
                // straight to the catch block.
                var previewUrl = await notifier.StartAndWaitForPreviewCreated();
                context.PreviewUrls = null;
                context.PreviewUrls = previewUrl;
                context.PreviewMonitor = notifier.Monitor;
                context.IsPreviewAvailable = true;
                context.State = new PreviewRunningState();
            }
            catch
            {
                // The failure path resets the preview fields and devices, so a new device set must
                // arrive before a preview can start again. The exception is then rethrown to the
                // caller.
                context.PreviewUrls = null;
                context.PreviewMonitor = null;
                context.PreviewDevices = null;
                context.IsPreviewAvailable = true;
                context.State = new WaitingForDeviceState();
                throw;
            }
        }
    }
}
