/*
 * Starting state of the live preview. The first resume with devices starts the preview: a
 * network-stream video goes straight to PreviewRunningState with no local server, while other
 * devices start a local server and wait for its URLs. Device changes trigger the same start until
 * it succeeds. A capture can also begin from here, with or without devices.
 */
using System.Threading.Tasks;
using Pelberia.Asset.EncodeClient;
using Pelberia.SourceManager.VMS.Services.Extensions;
using Pelberia.SourceManager.VMS.Services.Interfaces;
namespace Pelberia.SourceManager.VMS.Services.LivePreview
{
    internal class InitialState : LivePreviewStateBase
    {
        /// <summary>
        /// The flag is per instance. It is set after a successful start or a capture start, and
        /// later resume and device-change calls are then ignored.
        /// </summary>
        private bool _isInitialized;
        internal override async Task HandleResume(IPreviewDeviceSet devices, LivePreviewManager context)
        {
            // Null devices and repeated calls return without changing anything.
            if (devices == null || _isInitialized)
            {
                return;
            }
            if (devices.Video.IsNetworkStream())
            {
                context.PreviewDevices = devices;
                context.PreviewMonitor = null;
                context.PreviewUrls = null;
                context.IsPreviewAvailable = false;
                context.State = new PreviewRunningState();
                _isInitialized = true;
                return;
            }
            // If starting the server or waiting for its URLs throws, no context field has been set
            // yet and the flag stays false, so a later call retries.
            var notifier = new MonitorPreviewStartedNotifier(
                VidSdkEncoder.StartLFVServer(devices.Video, devices.Audio, logLevel: context.VidSdkLogLevel));
            var previewUrl = await notifier.StartAndWaitForPreviewCreated();
            context.PreviewDevices = devices;
            context.PreviewMonitor = notifier.Monitor;
            context.PreviewUrls = previewUrl;
            context.IsPreviewAvailable = true;
            context.State = new PreviewRunningState();
            _isInitialized = true;
        }
        internal override Task HandlePreviewDeviceChanged(IPreviewDeviceSet devices, LivePreviewManager context)
        {
            // Before the first successful start, a device change behaves like a resume. After that
            // it is ignored.
            if (!_isInitialized)
            {
                return HandleResume(devices, context);
            }
            return Task.CompletedTask;
        }
        internal override Task HandleCaptureStarting(IPreviewDeviceSet? devices, LivePreviewManager context)
        {
            // A capture started here must name its devices; null throws an exception whose message
            // is just the parameter name.
            if (devices == null)
            {
                throw new System.InvalidOperationException("devices");
            }
            context.PreviewDevices = devices;
            context.State = new CaptureStartingState();
            _isInitialized = true;
            return Task.CompletedTask;
        }
        internal override Task HandleCaptureStartingFromEditor(LivePreviewManager context)
        {
            // No devices are recorded here. CaptureStartingPreviewPausedState accepts them through
            // a later HandleCaptureStarting call.
            context.State = new CaptureStartingPreviewPausedState();
            return Task.CompletedTask;
        }
    }
}
