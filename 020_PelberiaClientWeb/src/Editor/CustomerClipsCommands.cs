/*
 * Sends the editor's clip requests to the web API. Each method builds a route under the editor
 * base address and "clips", adds paging or query values where needed, and passes the call to the
 * web API client with GET, PUT or POST. The class derives from ReadWriteCommands, hands it the
 * same client and URI builder, and overrides UrlPath with the clips route. It keeps no state
 * beyond its three injected dependencies, so its methods can be called in any order.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading;
using System.Threading.Tasks;
using Pelberia.Api.Commands;
using Pelberia.Api.Commands.Editor;
using Pelberia.Client.Web.Transport;
using LanvaLix;
using LanvaLix.Editor;

namespace Pelberia.Client.Web.Editor
{
    public class CustomerClipsCommands : ReadWriteCommands<CustomerClip>, ICustomerClipsCommands
    {
        /// <summary>
        /// These hold the same client and URI builder instances passed to the base constructor,
        /// plus the settings that supply EditorBaseAddress.
        /// </summary>
        private readonly IWebApiClient webApiClient;
        private readonly IWebClientSettings settings;
        private readonly IUriBuilder uriBuilder;

        public CustomerClipsCommands(IWebApiClient webApiClient,
            IWebClientSettings settings,
            IUriBuilder uriBuilder) : base(webApiClient, uriBuilder)
        {
            this.webApiClient = webApiClient;
            this.settings = settings;
            this.uriBuilder = uriBuilder;
        }

        public Task<Response<EditorPlaylist>> GetPlaylist(string editID, int? skip = null, int? take = null, CancellationToken cancellationToken = default(CancellationToken))
        {
            // The route comes out as {EditorBaseAddress}/clips/GetPlaylist/{editID}. Skip and take
            // go to AppendPagingParameters unchanged, even when they are null.
            var uri = uriBuilder.Create(settings.EditorBaseAddress, "clips", "GetPlaylist", editID);
            var uriWithPaging = uriBuilder.AppendPagingParameters(uri, skip, take);
            return webApiClient.Get<Response<EditorPlaylist>>(uriWithPaging, cancellationToken);
        }

        /// <summary>
        /// Deletion is sent as a PUT to the Delete action, with the id list as the body rather than
        /// in the URL.
        /// </summary>
        public Task<Response> Delete(IEnumerable<string> ids,CancellationToken cancellationToken = default(CancellationToken))
        {
            var uri = uriBuilder.Create(settings.EditorBaseAddress, "clips", "Delete");
            return webApiClient.Put<IEnumerable<string>, Response>(uri, ids, cancellationToken);
        }

        /// <summary>
        /// The editID goes in the path and the whole dictionary of string keys and uint values
        /// becomes the PUT body.
        /// </summary>
        public Task<Response> Reorder(string editID, IDictionary<string, uint> items, CancellationToken cancellationToken = default(CancellationToken))
        {
            var uri = uriBuilder.Create(settings.EditorBaseAddress, "clips", "Reorder", editID);
            return webApiClient.Put<IDictionary<string, uint>, Response>(uri, items, cancellationToken);
        }

        public Task<Response<CustomerClipRef>> AddSlideToEdit(CustomerClip item, string fileName, Stream slide,
            CancellationToken cancellationToken = default(CancellationToken))
        {
            var uri = uriBuilder.Create(settings.EditorBaseAddress, "clips", "AddSlideToEdit");

            // StreamContent reads the slide stream only when the request body is written, so the
            // stream must stay open until the returned task completes.
            var content = new StreamContent(slide);
            // The form-data disposition with FileName tells the receiving side what name the
            // uploaded slide part carries.
            content.Headers.ContentDisposition = new ContentDispositionHeaderValue("form-data")
            {
                FileName = fileName,
            };

            // The clip metadata and the slide content are passed together as one argument array to
            // a POST. Invoke decides how the two are put on the wire.
            return webApiClient.Invoke<Response<CustomerClipRef>>(uri, HttpMethods.Post, new object[] { item, content }, cancellationToken);
        }

        public async Task<Response<BinaryContent>> GetSlide(Guid id, CancellationToken cancellationToken = default(CancellationToken))
        {
            var uri = uriBuilder.Create(settings.EditorBaseAddress, "clips", "GetSlide", id.ToString());
            // The raw body is read as content, not as a Response envelope, and is wrapped in a new
            // Response here after the await.
            var content = await webApiClient.GetContent(uri, cancellationToken);
            return new Response<BinaryContent>(content);
        }

        public Task<Response<EditorPlaylist>> ProcessEditInvitation(string inviteID, int? skip, int? take, CancellationToken cancellationToken)
        {
            // UrlPath already holds the "clips" segment, so only the action and inviteID are
            // added. Unlike GetPlaylist, this method has no defaults, so callers must pass skip,
            // take and a token.
            var uri = uriBuilder.Create(UrlPath, "ProcessEditInvitation", inviteID);
            var uriWithPaging = uriBuilder.AppendPagingParameters(uri, skip, take);
            return webApiClient.Get<Response<EditorPlaylist>>(uriWithPaging, cancellationToken);
        }

        /// <summary>
        /// The clip methods below build their routes from this path.
        /// </summary>
        protected override string UrlPath => settings.EditorBaseAddress + "/clips";

        public async Task<Response> SetIsFlagged(IEnumerable<string> clipIds, bool isFlagged, CancellationToken cancellationToken = default(CancellationToken))
        {
            var uri = uriBuilder.Create(UrlPath, "setisflagged");
            // bool.ToString yields "True" or "False", so lowering it sends isFlagged=true or
            // isFlagged=false.
            uri = uriBuilder.AppendQueryParameters(uri, new KeyValuePair<string, string>("isFlagged", isFlagged.ToString().ToLower()));
            return await webApiClient.Put<IEnumerable<string>, Response>(uri, clipIds, cancellationToken);
        }

        public async Task<Response> SetWatched(ClipWatched[] clipData, CancellationToken cancellationToken = default(CancellationToken))
        {
            var uri = uriBuilder.Create(UrlPath, "setwatched");
            // The whole array of watch records is sent in one POST body.
            return await webApiClient.Post<ClipWatched[], Response>(uri, clipData, cancellationToken);
        }

        public async Task<Response<List<ClipEnhancedData>>> GetClipsEnhancedData(ClipEnhancedDataRequest request, CancellationToken cancellationToken = default(CancellationToken))
        {
            var uri = uriBuilder.Create(UrlPath, "GetClipsEnhancedData");
            return await webApiClient.Post<ClipEnhancedDataRequest, Response<List<ClipEnhancedData>>>(uri, request, cancellationToken);
        }

        public async Task<Response<List<string>>> GetPlaylistClipsIds(string editId, CancellationToken cancellationToken = default(CancellationToken))
        {
            var uri = uriBuilder.Create(UrlPath, "GetPlaylistClipsIds", editId);
            // The server body is read as a bare string list and only then wrapped in a Response.
            var response = await webApiClient.Get<List<string>>(uri, cancellationToken);
            return new Response<List<string>>(response);
        }

        public async Task<Response<List<CustomerClip>>> GetClipsByEditId(string editId, CancellationToken cancellationToken = default(CancellationToken))
        {
            var uri = uriBuilder.Create(UrlPath, "GetClipsByEditId", editId);
            return await webApiClient.Get<Response<List<CustomerClip>>>(uri, cancellationToken);
        }

        // The contract asks for it, but neither the URL's form nor its encryption stand in the source, and
        // nothing calls it.
        public string GenerateEncryptedUrl(string assetId, ulong start, ulong end, string quality, string clipName, string authToken = null)
        {
            // Every call throws, so no code path returns a URL.
            throw new NotSupportedException("Encrypted clip URLs are not built by this client.");
        }
    }
}
