using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;

using Pelberia.Api.Commands.Sport;
using Pelberia.Client.Web.Transport;
using LanvaLix;
using LanvaLix.Sport;

namespace Pelberia.Client.Web.Sport {

    /// <summary>
    /// Client side proxy for server side upload commands api
    /// </summary>
    /// <seealso cref="Synergy.Api.Commands.Sport.IUploadCommands" />
    /// <utmdoc primaryGroup="Upload Image" functionType="general" group="Commands">Client commands that should be used to upload an image to a server.</utmdoc>
    public class UploadCommands : IUploadCommands
    {
        /// <summary>
        /// Kept here because this class has no base class and sends its requests directly.
        /// </summary>
        private readonly IWebApiClient webApiClient;
        private readonly IWebClientSettings settings;
        private readonly IUriBuilder uriBuilder;

        /// <summary>Initializes a new instance of the <see cref="UploadCommands"/> class.</summary>
        /// <param name="webApiClient">The web API client.</param>
        /// <param name="settings">The settings.</param>
        /// <param name="uriBuilder">The URI builder.</param>
        public UploadCommands(IWebApiClient webApiClient, IWebClientSettings settings, IUriBuilder uriBuilder)
        {
            this.webApiClient = webApiClient;
            this.settings = settings;
            this.uriBuilder = uriBuilder;
        }

        /// <summary>Uploads the image.</summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="entityId">The entity identifier.</param>
        /// <param name="stream">The stream.</param>
        /// <param name="cancellationToken"></param>
        /// <returns></returns>
        /// <utmdoc primaryGroup="Nahrání Obrázků" group="Client commands" functionType="post" name="Upload the image not from gallery">
        /// This command uploads the image that is not selected from the gallery.<br/>
        /// The client side implementation just triggers POST /api/sport/upload/imagebase64/{modelName}/{entityId}<br/>
        /// and sends as HTTP request body the image bytes encoded as a Base64 string.
        /// </utmdoc>
        public async Task UploadImage<T>(string entityId, Stream stream, CancellationToken cancellationToken = default)
            where T : IApiEntity
        {
            // Only Team and Player are accepted, because the type name in lower case becomes the
            // model segment of the route.
            if (typeof(T) != typeof(Team) && typeof(T) != typeof(Player))
            {
                // The check runs before the stream is read, so an unsupported type leaves the
                // stream untouched.
                throw new ArgumentException($"Unsupported entity type : {typeof(T).Name}.");
            }

            // The whole stream is loaded into memory, so it must be seekable and support Length.
            // The cast to int below limits the size to int.MaxValue bytes.
            var fileBytes = new byte[stream.Length];
            // Rewinds first, so a stream the caller has already read from is still sent in full.
            stream.Seek(0, SeekOrigin.Begin);
            // A single ReadAsync may return fewer bytes than asked for, so the buffer is read
            // until it is full.
            await stream.ReadExactlyAsync(fileBytes, 0, fileBytes.Length, cancellationToken);
            // The image is sent as a Base64 string, which is about a third larger than the raw
            // bytes; for example, 3 bytes become 4 characters.
            var fileEncoded = Convert.ToBase64String(fileBytes);

            // Route: {SportBaseAddress}/upload/imagebase64/{team|player}/{entityId}.
            await webApiClient.Post(uriBuilder.Create(settings.SportBaseAddress + "/upload", "imagebase64", typeof(T).Name.ToLower(), entityId), fileEncoded, cancellationToken);
        }

        /// <summary>Deletes the image.</summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="entityId">The entity identifier.</param>
        /// <param name="cancellationToken"></param>
        /// <returns></returns>
        /// <utmdoc primaryGroup="Upload Image" group="Commands" functionType="delete" name="Delete the client image">
        /// This metoda is used for deleting the image that does not relate to the portal gallery.<br/>
        /// Also this method is used for unsetting the image of an entity.<br/>
        /// The client side implementation just triggers DELETE /api/sport/upload/image/{modelName}/{entityId} that deletes the image and entity reference to it.
        /// </utmdoc>
        public async Task DeleteImage<T>(string entityId, CancellationToken cancellationToken = default)
            where T : IApiEntity
        {
            // The same type check as UploadImage, so the route segment can only be "team" or
            // "player".
            if (typeof(T) != typeof(Team) && typeof(T) != typeof(Player))
            {
                throw new ArgumentException($"Unsupported entity type : {typeof(T).Name}.");
            }

            // Route: {SportBaseAddress}/upload/image/{team|player}/{entityId}.
            await webApiClient.Delete(uriBuilder.Create(settings.SportBaseAddress + "/upload", "image", typeof(T).Name.ToLower(), entityId), cancellationToken);
        }

    }
}
