/*
 * While a capture is starting, a started notification stores the capture's monitor and preview
 * URLs and moves to CaptureRunningState. A resume moves to CaptureStartingPreviewRunningState
 * without touching any monitor.
 */
using Pelberia.Asset.EncodeClient;
using Pelberia.SourceManager.VMS.Services.Interfaces;

namespace Pelberia.SourceManager.VMS.Services.LivePreview;

internal class CaptureStartingState : LivePreviewStateBase
{
    internal override async Task HandleCaptureStarted(LivePreviewManager context, EncodeProcessMonitor otherMonitor, IPreviewUrlsSet previewUrls)
    {
        context.OtherMonitor = otherMonitor;
        context.PreviewUrls = previewUrls;
        context.State = new CaptureRunningState();
    }
    
    internal override async Task HandleResume(LivePreviewManager context)
    {
        context.State = new CaptureStartingPreviewRunningState();
    }
}
