/*
 * Sends the editor's edit requests to the web API. Each method builds a route under UrlPath, the
 * editor base address plus "/edits", adds paging or query values where needed, and sends the call
 * through the web API client. Request objects and id collections mostly travel as POST or PUT
 * bodies, and scalar flags and ids travel in the query string or path. The class derives from
 * ReadWriteCommands with the same client and URI builder, and holds no other state.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Pelberia.Api.Commands;
using Pelberia.Api.Commands.Editor;
using Pelberia.Client.Web.Transport;
using LanvaLix;
using LanvaLix.Editor;
using LanvaLix.Security;

namespace Pelberia.Client.Web.Editor
{
    public class  CustomerEditsCommands : ReadWriteCommands<CustomerEdit>, ICustomerEditsCommands
    {
        /// <summary>
        /// These are the same client and URI builder instances given to the base constructor, kept
        /// for direct use below.
        /// </summary>
        private readonly IWebApiClient webApiClient;
        private readonly IWebClientSettings settings;
        private readonly IUriBuilder uriBuilder;

        public CustomerEditsCommands(IWebApiClient webApiClient,
            IWebClientSettings settings,
            IUriBuilder uriBuilder) : base(webApiClient, uriBuilder)
        {
            this.webApiClient = webApiClient;
            this.settings = settings;
            this.uriBuilder = uriBuilder;
        }
        public Task SendEdit(SendEditRequest request, CancellationToken cancellationToken = default(CancellationToken))
        {
            // This route is built from the base address and an explicit "edits" segment, which
            // gives the same prefix that UrlPath holds.
            var uri = uriBuilder.Create(settings.EditorBaseAddress, "edits", "SendEdit");
            // The request is posted and only a bare Task comes back, so callers learn nothing of
            // the outcome beyond success or an exception.
            return webApiClient.Post(uri, request, cancellationToken);
        }

        public Task<IList<UserRef>> GetSendToUsers(CancellationToken cancellationToken = default(CancellationToken))
        {
            var uri = uriBuilder.Create(settings.EditorBaseAddress, "edits", "GetSendToUsers");
            return webApiClient.Get<IList<UserRef>>(uri,cancellationToken);
        }
        protected override string UrlPath => settings.EditorBaseAddress + "/edits";

        public Task<PagedResponse<CustomerEdit>> Get(ICollection<EditType> editTypes, int? skip, int? take,
            CancellationToken cancellationToken = default(CancellationToken))
        {
            // The edit types go in the POST body and the paging values go in the query string of
            // the GetByTypes route.
            var uri = uriBuilder.Create(UrlPath, "GetByTypes");
            uri = uriBuilder.AppendPagingParameters(uri, skip, take);
            return webApiClient.Post<ICollection<EditType>, PagedResponse<CustomerEdit>>(uri, editTypes, cancellationToken);
        }

        public Task<Response> Delete(ICollection<string> edits, CancellationToken cancellationToken = default(CancellationToken))
        {
            // Bulk deletion is a POST to BulkDelete, whereas clip deletion uses PUT.
            var uri = uriBuilder.Create(UrlPath, "BulkDelete");
            return webApiClient.Post<ICollection<string>, Response>(uri, edits, cancellationToken);
        }

        public Task<Response> Reorder(IDictionary<string, uint> edits, CancellationToken cancellationToken = default(CancellationToken))
        {
            var uri = uriBuilder.Create(UrlPath, "Reorder");
            return webApiClient.Post<IDictionary<string, uint>, Response>(uri, edits, cancellationToken);
        }

        public Task<PagedResponse<CustomerEdit>> Get(CustomerEditsRequest request, CancellationToken cancellationToken = default(CancellationToken))
        {
            // This overload of Get searches with a full request object posted to Search.
            var uri = uriBuilder.Create(UrlPath, "Search");
            return webApiClient.Post<CustomerEditsRequest, PagedResponse<CustomerEdit>>(uri, request, cancellationToken);
        }

        public Task<Response<string>> CreateInvite(string editID, CancellationToken cancellationToken = default(CancellationToken))
        {
            // The route puts the edit id before the action, as {UrlPath}/{editID}/invite, and is
            // fetched with GET.
            var uri = uriBuilder.Create(UrlPath, editID, "invite");
            return webApiClient.Get<Response<string>>(uri, cancellationToken);
        }

        public Task<PagedResponse<UserWithEditSummary>> GetUsersWithEditSummary(UsersWithEditSummaryRequest request, CancellationToken cancellationToken = default(CancellationToken))
        {
            var uri = uriBuilder.Create(UrlPath, "userseditsummary");
            var queryParams = new Dictionary<string, string>();

            // A null request makes request?.SportId null, so the SportId check fails first and
            // names SportId rather than the request. An empty string also raises
            // ArgumentNullException. The method is not async, so the exception is thrown to the
            // caller directly instead of being stored in the returned task.
            if (string.IsNullOrEmpty(request?.SportId))
            {
                throw new ArgumentNullException(nameof(request.SportId));
            }

            if (string.IsNullOrEmpty(request?.UserId))
            {
                throw new ArgumentNullException(nameof(request.UserId));
            }

            // nameof gives the literal keys "SportId" and "UserId". For example, sport "s1" and
            // user "u1" yield ?SportId=s1&UserId=u1, followed by the paging values.
            queryParams.Add(nameof(request.SportId), request.SportId);
            queryParams.Add(nameof(request.UserId), request.UserId);

            uri = uriBuilder.AppendQueryParameters(uri, queryParams.ToArray());
            uri = uriBuilder.AppendPagingParameters(uri, request.Skip, request.Take);

            return webApiClient.Get<PagedResponse<UserWithEditSummary>>(uri, cancellationToken);
        }

        public Task<Response> RestoreEdits(ICollection<string> edits, CancellationToken cancellationToken = default(CancellationToken))
        {
            // Restore and RestoreMine share the same shape and differ only in the action they post
            // the id list to.
            var uri = uriBuilder.Create(UrlPath, "Restore");
            return webApiClient.Post<ICollection<string>, Response>(uri, edits, cancellationToken);
        }

        public Task<Response> RestoreMyEdits(ICollection<string> ids, CancellationToken cancellationToken = default(CancellationToken))
        {
            var uri = uriBuilder.Create(UrlPath, "RestoreMine");
            return webApiClient.Post<ICollection<string>, Response>(uri, ids, cancellationToken);
        }

        public Task<Response<IEnumerable<string>>> CopyEdits(CopyEditsInternalRequest request, CancellationToken cancellationToken = default(CancellationToken))
        {
            // The server's reply is a Response holding an enumerable of strings.
            var uri = uriBuilder.Create(UrlPath, "Copy");
            return webApiClient.Post<CopyEditsInternalRequest, Response<IEnumerable<string>>>(uri, request, cancellationToken);
        }

        public Task SetFolder(string folderId, IEnumerable<string> editIds, CancellationToken cancellationToken = default(CancellationToken))
        {
            var uri = uriBuilder.Create(UrlPath, "setfolder");
            // A null or empty folderId sends no folderId parameter at all, and the edit ids are
            // still posted.
            if (!string.IsNullOrEmpty(folderId))
            {
                uri = uriBuilder.AppendQueryParameters(uri, new KeyValuePair<string, string>("folderId", folderId));
            }
            return webApiClient.Post(uri, editIds, cancellationToken);
        }

        public Task SetSegments(string editId, IEnumerable<Segment> segments, CancellationToken cancellationToken = default(CancellationToken))
        {
            var uri = uriBuilder.Create(UrlPath, "setsegments");
            // The edit id goes in the query string and the segments go in the POST body.
            uri = uriBuilder.AppendQueryParameters(uri, new KeyValuePair<string,string>("editId", editId));
            return webApiClient.Post(uri, segments, cancellationToken);
        }

        public Task SetBookmarks(string editId, IEnumerable<Bookmark> bookmarks, CancellationToken cancellationToken = default(CancellationToken))
        {
            var uri = uriBuilder.Create(UrlPath, "bookmarks");
            // Bookmarks use the same layout as segments: the editId is in the query and the list
            // is in the body.
            uri = uriBuilder.AppendQueryParameters(uri, new KeyValuePair<string, string>("editId", editId));
            return webApiClient.Post(uri, bookmarks, cancellationToken);
        }

        public Task SetIsNewSentToUser(string editId, bool isNewSentToUser, CancellationToken cancellationToken = default(CancellationToken))
        {
            var uri = uriBuilder.Create(UrlPath, "SetIsNewSentToUser");
            // The flag is lowered to "true" or "false" for the query, and the edit id itself is
            // the PUT body.
            uri = uriBuilder.AppendQueryParameters(uri, new KeyValuePair<string, string>("isNewSentToUser", isNewSentToUser.ToString().ToLower()));
            return webApiClient.Put<string, Response>(uri, editId, cancellationToken);
        }

        public Task<Response> SetSharedWith(SetSharedWithRequest request, CancellationToken cancellationToken = default(CancellationToken))
        {
            var uri = uriBuilder.Create(UrlPath, "SetSharedWith");
            // Sharing changes are sent with PUT, together with the removal below.
            return webApiClient.Put<SetSharedWithRequest, Response>(uri, request, cancellationToken);
        }

        public Task<Response> RemoveSharedWithMe(ICollection<string> edits, CancellationToken cancellationToken = default(CancellationToken))
        {
            var uri = uriBuilder.Create(UrlPath, "RemoveSharedWithMe");
            return webApiClient.Put<ICollection<string>, Response>(uri, edits, cancellationToken);
        }

        public Task<Response<List<string>>> GetEditsIdsList(EditIdsRequest request, CancellationToken cancellationToken = default(CancellationToken))
        {
            var uri = uriBuilder.Create(UrlPath, "GetEditsIdsList");
            // The id-list query is posted rather than fetched, because its criteria travel as a
            // request body.
            return webApiClient.Post<EditIdsRequest, Response<List<string>>>(uri, request, cancellationToken);
        }

        public async Task<PagedResponse<CustomerEdit>> MobileSearch(MobileSearchRequest request, CancellationToken cancellationToken = default(CancellationToken))
        {
            // Mobile search posts its request object and returns a paged result like the Search
            // overload of Get.
            var uri = uriBuilder.Create(UrlPath, "MobileSearch");
            return await webApiClient.Post<MobileSearchRequest, PagedResponse<CustomerEdit>>(uri, request, cancellationToken);
        }

        public async Task<Response> DeleteEditCopy(DeleteEditCopyRequest deleteCopyRequest, CancellationToken cancellationToken = default(CancellationToken))
        {
            // This method removes a copy by posting a request object, not by sending an id in the
            // path.
            var uri = uriBuilder.Create(UrlPath, "DeleteEditCopy");
            return await webApiClient.Post<DeleteEditCopyRequest, Response>(uri, deleteCopyRequest, cancellationToken);
        }

        public async Task<List<CustomerEdit>> GetFavoriteEdits(CancellationToken cancellationToken = default(CancellationToken))
        {
            // The favorites come back as a bare list, not wrapped in a Response.
            var uri = uriBuilder.Create(UrlPath, "GetFavoriteEdits");
            return await webApiClient.Get<List<CustomerEdit>>(uri, cancellationToken);
        }

        public async Task SetFavoriteEdits(SetFavoriteEditRequest request, CancellationToken cancellationToken = default(CancellationToken))
        {
            // The method awaits the POST and returns no result.
            var uri = uriBuilder.Create(UrlPath, "SetFavoriteEdits");
            await webApiClient.Post(uri, request, cancellationToken);
        }

        public Task<PagedResponse<CustomerEdit>> GetDeletedEdits(int? skip = default(int?), int? take = default(int?), CancellationToken cancellationToken = default(CancellationToken))
        {
            // The deleted list is fetched with GET and paged through the query string.
            var uri = uriBuilder.Create(UrlPath, "deleted");
            var uriWithPaging = uriBuilder.AppendPagingParameters(uri, skip, take);
            return webApiClient.Get<PagedResponse<CustomerEdit>>(uriWithPaging, cancellationToken);
        }

        public async Task<PagedResponse<CustomerEdit>> GetSentEdits(GetSentEditsRequest request, CancellationToken cancellationToken = default(CancellationToken))
        {
            // OriginEditId comes before the action, as {UrlPath}/{OriginEditId}/GetSentEdits. The
            // request must not be null, because its members are read directly.
            var uri = uriBuilder.Create(UrlPath, request.OriginEditId, "GetSentEdits");
            uri = uriBuilder.AppendPagingParameters(uri, request.Skip, request.Take);

            return await webApiClient.Get<PagedResponse<CustomerEdit>>(uri, cancellationToken);
        }
    }
}
