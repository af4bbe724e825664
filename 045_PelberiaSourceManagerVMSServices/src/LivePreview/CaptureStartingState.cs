/*
 * Waits for a capture to start while the preview is active. On start, it stores the monitor with
 * its URLs, publishes those URLs as the preview, and moves to CaptureRunningState. A stop before
 * that returns to InitialState.
 */
using System.Threading.Tasks;
using Pelberia.Asset.EncodeClient;
using Pelberia.SourceManager.VMS.Services.Interfaces;
namespace Pelberia.SourceManager.VMS.Services.LivePreview
{
    internal class CaptureStartingState : LivePreviewStateBase
    {
        internal override Task HandleCaptureStarted(EncodeProcessMonitor monitor, IPreviewUrlsSet previewUrls, LivePreviewManager context)
        {
            context.CaptureMonitor = new EncodeMonitorPreviewUrlDecorator(monitor, previewUrls);
            // Unlike the paused variant, the capture's URLs are published at once, because the
            // preview is not paused.
            context.PreviewUrls = previewUrls;
            context.IsPreviewAvailable = true;
            context.State = new CaptureRunningState();
            return Task.CompletedTask;
        }
        internal override Task HandleCaptureStopped(IPreviewDeviceSet devices, LivePreviewManager context)
        {
            context.CaptureMonitor = null;
            // This is a fresh InitialState instance, so its _isInitialized flag is false and a
            // later resume or device change can start the preview again.
            context.State = new InitialState();
            return Task.CompletedTask;
        }
    }
}
