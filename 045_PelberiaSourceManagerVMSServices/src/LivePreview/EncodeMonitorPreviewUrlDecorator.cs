/*
 * Pairs an encode process monitor with the preview URLs it produced, so the capture states can
 * keep and restore them together.
 */
using System;
using Pelberia.Asset.EncodeClient;
using Pelberia.SourceManager.VMS.Services.Interfaces;
namespace Pelberia.SourceManager.VMS.Services.LivePreview
{
    internal class EncodeMonitorPreviewUrlDecorator
    {
        public EncodeMonitorPreviewUrlDecorator(EncodeProcessMonitor monitor, IPreviewUrlsSet previewUrl)
        {
            // Both values are required; a null throws ArgumentNullException naming that parameter.
            Monitor = monitor ?? throw new ArgumentNullException(nameof(monitor));
            PreviewUrls = previewUrl ?? throw new ArgumentNullException(nameof(previewUrl));
        }
        public EncodeProcessMonitor Monitor { get; }
        public IPreviewUrlsSet PreviewUrls { get; }
    }
}
