/*
 * Handles a capture that is starting while the preview stays paused. The devices can arrive in a
 * separate call before the capture reports that it has started. Once it starts, its monitor and
 * URLs are kept together, but no preview URLs are published, and the manager moves to
 * CapturePreviewPausedState.
 */
using System;
using System.Threading.Tasks;
using Pelberia.Asset.EncodeClient;
using Pelberia.SourceManager.VMS.Services.Interfaces;
namespace Pelberia.SourceManager.VMS.Services.LivePreview
{
    internal class CaptureStartingPreviewPausedState : LivePreviewStateBase
    {
        internal override Task HandleCaptureStarting(
            IPreviewDeviceSet? devices,
            LivePreviewManager context)
        {
            // Passing null devices is rejected with an exception whose message is just the
            // parameter name.
            if (devices == null)
            {
                throw new InvalidOperationException("devices");
            }
            // Only the devices are recorded here; the state does not change.
            context.PreviewDevices = devices;
            return Task.CompletedTask;
        }
        internal override Task HandleCaptureStarted(
            EncodeProcessMonitor monitor,
            IPreviewUrlsSet previewUrls,
            LivePreviewManager context)
        {
            // The capture's URLs are stored only inside the decorator and are published later by
            // CapturePreviewPausedState.HandleResume.
            context.CaptureMonitor = new EncodeMonitorPreviewUrlDecorator(monitor, previewUrls);
            context.PreviewUrls = null;
            context.State = new CapturePreviewPausedState();
            return Task.CompletedTask;
        }
        internal override Task HandleCaptureStopped(
            IPreviewDeviceSet devices,
            LivePreviewManager context)
        {
            // Stopping before or after the start leaves the preview paused rather than restarting
            // it.
            context.CaptureMonitor = null;
            context.State = new PreviewPausedState();
            return Task.CompletedTask;
        }
    }
}
