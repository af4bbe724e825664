/*
 * Holds the state where a capture is running but its preview is paused. Resuming republishes the
 * capture's own preview URLs and moves to CaptureRunningState. A capture stop drops the capture
 * monitor and falls back to PreviewPausedState.
 */
using System.Threading.Tasks;
using Pelberia.SourceManager.VMS.Services.Interfaces;
namespace Pelberia.SourceManager.VMS.Services.LivePreview
{
    internal class CapturePreviewPausedState : LivePreviewStateBase
    {
        internal override Task HandleResume(IPreviewDeviceSet devices, LivePreviewManager context)
        {
            // Both shown routes into this state set CaptureMonitor first, so its stored URLs are
            // there to restore the PreviewUrls that were cleared on pause.
            context.PreviewUrls = context.CaptureMonitor.PreviewUrls;
            context.State = new CaptureRunningState();
            return Task.CompletedTask;
        }
        internal override Task HandleCaptureStopped(IPreviewDeviceSet devices, LivePreviewManager context)
        {
            context.CaptureMonitor = null;
            context.State = new PreviewPausedState();
            return Task.CompletedTask;
        }
    }
}
