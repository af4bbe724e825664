/*
 * Fetches a clip's text overlay by clip id, and an image's raw bytes by image id.
 */
using LanvaLix.Editor;

namespace Pelberia.Data.Queries;

public interface IDataTextOverlaysProvider
{
    Task<TextOverlay> Get(string clipId, CancellationToken cancellation = default);
    Task<byte[]> GetImage(string imageId, CancellationToken cancellation = default);
}
