/*
 * Adds image upload and download to the read-write commands for TextOverlay.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using LanvaLix;
using LanvaLix.Editor;

namespace Pelberia.Api.Commands.Editor
{
    public interface ITextOverlaysCommands : IReadWriteCommands<TextOverlay>
    {
        /// <summary>
        /// imageID is optional; the upload returns a string wrapped in a Response.
        /// </summary>
        Task<Response<string>> AddImage(string fileName, System.IO.Stream overlayImage, Guid? imageID = null, CancellationToken cancellationToken = default);
        /// <summary>
        /// Images are fetched by Guid and returned as BinaryContent.
        /// </summary>
        Task<Response<BinaryContent>> GetImage(Guid id, CancellationToken cancellationToken = default);
    }
}
