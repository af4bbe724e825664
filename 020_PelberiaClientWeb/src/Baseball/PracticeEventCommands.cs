/*
 * Sends practice-event requests to the baseball web API and returns the typed responses from the
 * injected web API client. Each method builds a URL from UrlPath, or from the settings' base
 * address, plus path segments. It may then add query and paging parameters before making one GET,
 * POST, PUT or DELETE call. The class passes the client and URI builder to ReadWriteCommands and
 * also keeps its own references to them. Restore instead uses the inherited UriBuilder and
 * WebApiClient members. The injected collaborators are the only state it holds.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Pelberia.Api.Commands;
using Pelberia.Api.Commands.Baseball;
using LanvaLix;
using LanvaLix.Baseball;
using LanvaLix.Baseball.Consolidated.Source;
using LanvaLix.Baseball.Practice;
using Pelberia.Client.Web.Transport;

namespace Pelberia.Client.Web.Baseball
{
    public class PracticeEventCommands : ReadWriteCommands<PracticeEventEntity>, IPracticeEventCommands
    {
        private readonly IWebApiClient webApiClient;
        private readonly IWebClientSettings settings;
        private readonly IUriBuilder uriBuilder;

        public PracticeEventCommands(IWebApiClient webApiClient, IWebClientSettings settings, IUriBuilder uriBuilder)
            : base(webApiClient, uriBuilder)
        {
            this.webApiClient = webApiClient;
            this.settings = settings;
            this.uriBuilder = uriBuilder;
        }

        /// <summary>
        /// Every URL in this class except the merge-summary one starts here: with base address B,
        /// the path is B/practice-events.
        /// </summary>
        protected override string UrlPath => $"{settings.BaseballBaseAddress}/practice-events";

        public async Task<PagedResponse<PracticeEventEntity>> GetByPracticeSession(
            string sessionId,
            Datasource source,
            bool? onlyAtbats = null,
            int? skip = null,
            int? take = null,
            CancellationToken cancellationToken = default(CancellationToken))
        {
            // The Datasource enum contributes its member name through ToString, giving segments
            // session/{sessionId}/{source name}.
            var url = uriBuilder.Create(UrlPath, "session", sessionId, source.ToString());
            // The flag is sent only when the caller sets it, so a null value leaves the choice to
            // the server.
            if (onlyAtbats != null)
            {
                // bool.ToString yields "True" or "False"; lowercasing turns them into "true" and
                // "false" in the query.
                url = uriBuilder.AppendQueryParameters(url, new KeyValuePair<string, string>("onlyAtbats",
                    onlyAtbats.Value.ToString().ToLower()));
            }

            // Paging is appended after the optional filter, so both can appear on the same URL.
            url = uriBuilder.AppendPagingParameters(url, skip, take);
            return await webApiClient.Get<PagedResponse<PracticeEventEntity>>(url, cancellationToken);
        }

        public async Task Restore(IEnumerable<string> ids, CancellationToken cancellationToken = default(CancellationToken))
        {
            // The ids travel in the PUT body, not the URL, so any number of them fits in one
            // request.
            var url = UriBuilder.Create(UrlPath, "restore", "bulk");
            await WebApiClient.Put(url, ids, cancellationToken);
        }

        /// <summary>
        /// delete all practice events within a session
        /// </summary>
        public async Task DeleteBySessionAndSource(string sessionId, Datasource datasource, CancellationToken cancellationToken = default(CancellationToken))
        {
            // Same URL shape as GetByPracticeSession, but with no filter or paging, and sent as a
            // DELETE.
            var url = uriBuilder.Create(UrlPath, "session", sessionId, datasource.ToString());
            await webApiClient.Delete(url, cancellationToken);
        }

        /// <summary>
        ///     Returns the merge session summaries for the player.
        /// </summary>
        public async Task<Response<IEnumerable<MergePlayerSessionSummary>>> GetMergePlayerSessionSummaries(string playerId,
            Datasource datasource,
            string sportId = null,
            CancellationToken cancellationToken = default(CancellationToken))
        {
            // With sportId "s1" this gives "?sportId=s1", and with null it gives nothing; the text
            // is joined into the last path segment by hand rather than added through
            // AppendQueryParameters.
            var queryString = sportId == null
                ? string.Empty
                : "?sportId=" + sportId;

            // Rooted at the base address, not UrlPath, so practice-events does not appear in this
            // path.
            var url = uriBuilder.Create(settings.BaseballBaseAddress, $"player/{datasource}/{playerId}/mergesessionsummaries{queryString}");
            return await webApiClient.Get<Response<IEnumerable<MergePlayerSessionSummary>>>(url, cancellationToken);
        }

        public async Task<PagedResponse<PracticeEventEntity>> GetSubstitutions(
            IEnumerable<string> sessionIds,
            Datasource datasource,
            int? skip = null,
            int? take = null,
            CancellationToken cancellationToken = default(CancellationToken))
        {
            // Uses POST so the session id list, the datasource and the paging values can all go in
            // the request body.
            var url = uriBuilder.Create(UrlPath, "sessions", "substitutions");
            return await webApiClient.Post<GetSubstitutionsRequest, PagedResponse<PracticeEventEntity>>(url, new GetSubstitutionsRequest
            {
                SessionIds = sessionIds,
                Datasource = datasource,
                Skip = skip,
                Take = take
            }, cancellationToken);
        }

        public Task<List<string>> SavePracticeSessionEvents(
            IEnumerable<string> eventIdsToDelete,
            IEnumerable<PracticeEventEntity> eventsToUpdate,
            IEnumerable<PracticeEventEntity> eventsToInsert,
            CancellationToken cancellationToken = default(CancellationToken))
        {
            // No await: the client's task is returned directly, so any failure surfaces when the
            // caller awaits it.
            var url = uriBuilder.Create(UrlPath, "save");
            // Each sequence is enumerated once by ToList; a null argument makes Enumerable.ToList
            // throw ArgumentNullException before any request is sent.
            var request = new LanvaLix.Baseball.Consolidated.SavePracticeSessionEventsRequest()
            {
                EventIdsToDelete = eventIdsToDelete.ToList(),
                EventsToUpdate = eventsToUpdate.ToList(),
                EventsToInsert = eventsToInsert.ToList()
            };

            return webApiClient.Put<LanvaLix.Baseball.Consolidated.SavePracticeSessionEventsRequest, List<string>>(url, request, cancellationToken);
        }
    }
}
