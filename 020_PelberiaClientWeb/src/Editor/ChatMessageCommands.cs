/*
 * Wraps the editor web API's chat message calls on top of the generic read/write commands, adding
 * a mark-as-read PUT and a paged search POST. Both calls build their URI from UrlPath with the
 * UriBuilder and WebApiClient passed to the base constructor. Only the settings object is kept
 * here, to derive that path.
 */
using Pelberia.Api.Commands.Editor;
using Pelberia.Client.Web.Transport;
using LanvaLix;
using LanvaLix.Editor;
using System;
using System.Threading;
using System.Threading.Tasks;

namespace Pelberia.Client.Web.Editor
{
    public class ChatMessageCommands : ReadWriteCommands<ChatMessage>, IChatMessageCommands
    {
        private IWebClientSettings _settings;
        public ChatMessageCommands(IWebApiClient webApiClient, IWebClientSettings settings, IUriBuilder uriBuilder)
            : base(webApiClient, uriBuilder)
        {
            this._settings = settings;
        }

        public Task<Response> MarkAsRead(MarkAsReadRequest request, CancellationToken cancellationToken = default(CancellationToken))
        {
            var url = UriBuilder.Create(UrlPath, "markAsRead");
            return WebApiClient.Put<MarkAsReadRequest, Response>(url, request, cancellationToken);
        }

        public Task<PagedResponse<ChatMessage>> Search(ChatMessagesSearchCriteria searchParams, int? skip = null, int? take = null, CancellationToken cancellationToken = default(CancellationToken))
        {
            var searchUrl = UriBuilder.Create(UrlPath, "search");
            // Paging goes on the query string while the criteria travel in the POST body; null
            // skip or take are handed to AppendPagingParameters as given.
            searchUrl = UriBuilder.AppendPagingParameters(searchUrl, skip, take);
            return WebApiClient.Post<ChatMessagesSearchCriteria, PagedResponse<ChatMessage>>(searchUrl, searchParams, cancellationToken);
        }

        protected override string UrlPath
        {
            // Read on every access, so a changed EditorBaseAddress applies to the next call.
            get { return _settings.EditorBaseAddress + "/chatmessages"; }
        }
    }
}
