/*
 * Downloads images for a list of text overlay data asynchronously. Cancellation is optional and
 * defaults to none.
 */
using Pelberia.Client.Controls.TextOverlay.Serialization.Persistence;

namespace Pelberia.Editor.Services.TextOverlay
{
    public interface ITextOverlayImageDownloader
    {
        Task DownloadImages(List<TextOverlayData> textOverlays,
                            CancellationToken cancellationToken = default);
    }
}
