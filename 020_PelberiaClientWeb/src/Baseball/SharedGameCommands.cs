/*
 * Sends shared-game requests under the shared-games path of the base address. The two list queries
 * target the current user's team, one with by/currentuserteam and one with to/currentuserteam.
 * Both add query parameters and paging, then POST an id list as the body. Copying is available for
 * one game, for many games in bulk, and as a lookup of a copy request by its id. Each method makes
 * a single client call and returns its result.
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
    public class SharedGameCommands : ReadWriteCommands<SharedGame>, ISharedGameCommands
    {
        private readonly IWebApiClient webApiClient;
        private readonly IWebClientSettings settings;
        private readonly IUriBuilder uriBuilder;

        public SharedGameCommands(IWebApiClient webApiClient, IWebClientSettings settings, IUriBuilder uriBuilder)
            : base(webApiClient, uriBuilder)
        {
            this.webApiClient = webApiClient;
            this.settings = settings;
            this.uriBuilder = uriBuilder;
        }

        protected override string UrlPath => $"{settings.BaseballBaseAddress}/shared-games";

        public Task<PagedResponse<SharedGame>> GetSharedGamesByMyTeam(
            string sportId,
            IEnumerable<string> gameIds = null,
            int? skip = null, int? take = null,
            CancellationToken cancellationToken = default(CancellationToken))
        {
            // gameIds defaults to null, and that value is still passed as the POST body.
            var url = uriBuilder.Create(UrlPath, "by", "currentuserteam");
            // sportId is always appended, before paging.
            url = uriBuilder.AppendQueryParameters(url, new KeyValuePair<string, string>("sportId", sportId));
            url = uriBuilder.AppendPagingParameters(url, skip, take);
            return webApiClient.Post<IEnumerable<string>, PagedResponse<SharedGame>>(url, gameIds, cancellationToken);
        }

        /// <summary>
        /// The request object carries the filters, the paging values, the team ids and the
        /// cancellation token, so this method has no separate token parameter.
        /// </summary>
        public Task<PagedResponse<SharedGame>> GetSharedGamesToMe(GetSharedGamesToMeRequest request)
        {
            var url = uriBuilder.Create(UrlPath, "to", "currentuserteam");
            url = uriBuilder.AppendQueryParameters(url, new KeyValuePair<string, string>("SportId", request.SportId));
            // Each optional filter is added only when it is non-empty, so null and "" both leave
            // it out of the query.
            if (!string.IsNullOrEmpty(request.LeagueId))
                url = uriBuilder.AppendQueryParameters(url, new KeyValuePair<string, string>("LeagueId", request.LeagueId));
            if (!string.IsNullOrEmpty(request.SeasonId))
                url = uriBuilder.AppendQueryParameters(url, new KeyValuePair<string, string>("SeasonId", request.SeasonId));
            if (!string.IsNullOrEmpty(request.CompetitionId))
                url = uriBuilder.AppendQueryParameters(url, new KeyValuePair<string, string>("CompetitionId", request.CompetitionId));

            url = uriBuilder.AppendPagingParameters(url, request.Skip, request.Take);
            // request.TeamIds becomes the POST body, and request.CancellationToken is used for the
            // call.
            return webApiClient.Post<IEnumerable<string>, PagedResponse<SharedGame>>(url, request.TeamIds, request.CancellationToken);
        }

        public async Task<string> CopyGame(string sharedGameId, CancellationToken cancellationToken = default(CancellationToken))
        {
            // The game id comes before "copy" here, giving {sharedGameId}/copy; the POST body is
            // an empty string.
            var url = uriBuilder.Create(UrlPath, sharedGameId, "copy");
            return await webApiClient.Post(url, string.Empty, cancellationToken);
        }

        public async Task<string> BulkCopySharedGames(IEnumerable<string> sharedGameIds, CancellationToken cancellationToken = default(CancellationToken))
        {
            // All ids are sent in one POST body, and the string reply is returned unchanged.
            var url = uriBuilder.Create(UrlPath, "bulk", "copy");
            return await webApiClient.Post<IEnumerable<string>, string>(url, sharedGameIds, cancellationToken);
        }

        public async Task<CopySharedGamesRequestEntity> GetCopySharedGamesRequest(string requestId, CancellationToken cancellationToken = default(CancellationToken))
        {
            // Path copyrequest/{requestId}/get returns the matching CopySharedGamesRequestEntity.
            var url = uriBuilder.Create(UrlPath, "copyrequest", requestId, "get");
            return await webApiClient.Get<CopySharedGamesRequestEntity>(url, cancellationToken);
        }
    }
}
