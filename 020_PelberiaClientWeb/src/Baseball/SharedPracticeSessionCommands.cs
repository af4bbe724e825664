/*
 * Sends shared-practice-session requests under the shared-practices path of the base address. The
 * two list queries target the current user's team, one with by/currentuserteam and one with
 * to/currentuserteam. Both add query parameters and paging, then POST an id list as the body.
 * Copying is available for one session, for many sessions in bulk, and as a lookup of a copy
 * request by id. Only the single copy post-processes its reply; every other method returns the
 * client's result as is.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Pelberia.Api.Commands;
using Pelberia.Api.Commands.Baseball;
using LanvaLix;
using LanvaLix.Baseball;
using Pelberia.Client.Web.Transport;

namespace Pelberia.Client.Web.Baseball
{
    public class SharedPracticeSessionCommands : ReadWriteCommands<SharedPracticeSession>, ISharedPracticeSessionCommands
    {
        private readonly IWebApiClient webApiClient;
        private readonly IWebClientSettings settings;
        private readonly IUriBuilder uriBuilder;

        public SharedPracticeSessionCommands(IWebApiClient webApiClient, IWebClientSettings settings, IUriBuilder uriBuilder)
            : base(webApiClient, uriBuilder)
        {
            this.webApiClient = webApiClient;
            this.settings = settings;
            this.uriBuilder = uriBuilder;
        }

        /// <summary>
        /// With base address B, URLs here start at B/shared-practices.
        /// </summary>
        protected override string UrlPath => $"{settings.BaseballBaseAddress}/shared-practices";

        public Task<PagedResponse<SharedPracticeSession>> GetSharedPracticesByMyTeam(
            string sportId,
            IEnumerable<string> practiceSessionIds = null,
            int? skip = null, int? take = null,
            CancellationToken cancellationToken = default(CancellationToken))
        {
            var url = uriBuilder.Create(UrlPath, "by", "currentuserteam");
            // sportId is appended unconditionally; the practiceSessionIds body may be null, its
            // default.
            url = uriBuilder.AppendQueryParameters(url, new KeyValuePair<string, string>("sportId", sportId));
            url = uriBuilder.AppendPagingParameters(url, skip, take);
            return webApiClient.Post<IEnumerable<string>, PagedResponse<SharedPracticeSession>>(url, practiceSessionIds, cancellationToken);
        }

        /// <summary>
        /// The request bundles filters, paging, team ids and the cancellation token.
        /// </summary>
        public Task<PagedResponse<SharedPracticeSession>> GetSharedPracticesToMe(GetSharedPracticesToMeRequest request)
        {
            var url = uriBuilder.Create(UrlPath, "to", "currentuserteam");
            url = uriBuilder.AppendQueryParameters(url, new KeyValuePair<string, string>("SportId", request.SportId));
            // Filters are added only when non-empty, so null and "" both omit them; PlayerId
            // appears here in place of the games version's CompetitionId.
            if (!string.IsNullOrEmpty(request.LeagueId))
                url = uriBuilder.AppendQueryParameters(url, new KeyValuePair<string, string>("LeagueId", request.LeagueId));
            if (!string.IsNullOrEmpty(request.SeasonId))
                url = uriBuilder.AppendQueryParameters(url, new KeyValuePair<string, string>("SeasonId", request.SeasonId));
            if (!string.IsNullOrEmpty(request.PlayerId))
                url = uriBuilder.AppendQueryParameters(url, new KeyValuePair<string, string>("PlayerId", request.PlayerId));

            url = uriBuilder.AppendPagingParameters(url, request.Skip, request.Take);
            // request.TeamIds is the POST body and request.CancellationToken cancels the call.
            return webApiClient.Post<IEnumerable<string>, PagedResponse<SharedPracticeSession>>(url, request.TeamIds, request.CancellationToken);
        }

        public async Task<string> CopySharedPracticeSession(string sharedPracticeSessionId, CancellationToken cancellationToken = default(CancellationToken))
        {
            // Unlike the game copy, the id follows "copy" in the path:
            // copy/{sharedPracticeSessionId}.
            var url = uriBuilder.Create(UrlPath, "copy", sharedPracticeSessionId);
            var result = await webApiClient.Post(url, string.Empty, cancellationToken);
            // A blank or whitespace reply becomes null; otherwise every leading and trailing
            // double quote is stripped, so "\"x1\"" becomes x1.
            return string.IsNullOrWhiteSpace(result) ? null : result.Trim('"');
        }

        public async Task<string> BulkCopySharedPracticeSessions(IEnumerable<string> sharedPracticeSessionIds, CancellationToken cancellationToken = default(CancellationToken))
        {
            var url = uriBuilder.Create(UrlPath, "bulk", "copy");
            // The ids go in one POST body, and the reply is returned with no quote trimming.
            return await webApiClient.Post<IEnumerable<string>, string>(url, sharedPracticeSessionIds, cancellationToken);
        }

        public async Task<CopySharedPracticeSessionsRequestEntity> GetCopySharedPracticeSessionsRequest(string requestId, CancellationToken cancellationToken = default(CancellationToken))
        {
            // Path copyrequest/{requestId}/get returns the matching
            // CopySharedPracticeSessionsRequestEntity.
            var url = uriBuilder.Create(UrlPath, "copyrequest", requestId, "get");
            return await webApiClient.Get<CopySharedPracticeSessionsRequestEntity>(url, cancellationToken);
        }
    }
}
