/*
 * Read-write client for text overlays under the editor base address plus "/textOverlays". It adds
 * image upload and download. An upload sends the raw image stream as form-data content that
 * carries the file name. A download wraps the returned binary content in a response.
 */
using System;
using System.IO;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading;
using System.Threading.Tasks;
using Pelberia.Api.Commands.Editor;
using Pelberia.Client.Web.Transport;
using LanvaLix;
using LanvaLix.Editor;

namespace Pelberia.Client.Web.Editor
{
    public class TextOverlaysCommands : ReadWriteCommands<TextOverlay>, ITextOverlaysCommands
    {
        private readonly IWebApiClient webApiClient;
        private readonly IWebClientSettings settings;
        private readonly IUriBuilder uriBuilder;
        public TextOverlaysCommands(IWebApiClient webApiClient, IWebClientSettings settings, IUriBuilder uriBuilder)
            : base(webApiClient, uriBuilder)
        {
            this.webApiClient = webApiClient;
            this.settings = settings;
            this.uriBuilder = uriBuilder;
        }
        public Task<Response<string>> AddImage(string fileName, Stream overlayImage, Guid? imageID, CancellationToken cancellationToken)
        {
            var uri = this.uriBuilder.Create(this.UrlPath, "AddImage");
            // When an image id is given, it becomes one more segment after "AddImage", built on
            // the URI produced just before. With no id, the path ends at "AddImage".
            if (imageID != null)
            {
                uri = this.uriBuilder.Create(uri.OriginalString, imageID.Value.ToString());
            }
            // The stream is sent as it is, with no multipart wrapper; only the content disposition
            // header names the file.
            var request = new StreamContent(overlayImage);
            request.Headers.ContentDisposition = new ContentDispositionHeaderValue("form-data")
            {
                FileName = fileName
            };
            return this.webApiClient.Invoke<Response<string>>(uri, HttpMethods.Post, request, cancellationToken);
        }
        public async Task<Response<BinaryContent>> GetImage(Guid id, CancellationToken cancellationToken)
        {
            var uri = this.uriBuilder.Create(this.UrlPath, "GetImage", id.ToString());
            return new Response<BinaryContent>(await this.webApiClient.GetContent(uri, cancellationToken));
        }

        protected override string UrlPath => $"{settings.EditorBaseAddress}/textOverlays";
    }
}
