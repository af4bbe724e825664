/*
 * Client for conferences under the general sport base address, combining the inherited CRUD calls
 * on /conferences with lookups by league and by sport. A lookup for a single league or sport is a
 * GET on a nested path, with paging handed to the URI builder. The multi-league lookups POST a
 * GetByLeaguesRequest instead, so the ids and the skip and take values travel in the request body.
 * The public variant differs only in its publicconferences segment.
 */
using Pelberia.Api.Commands.Sport;
using Pelberia.Client.Web.Transport;
using LanvaLix;
using LanvaLix.Sport;
using LanvaLix.Sport.Request;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace Pelberia.Client.Web
{
    public class ConferencesCommands : ReadWriteCommands<Conference>, IConferencesCommands
    {
        private readonly IWebApiClient webApiClient;
        private readonly IWebClientSettings settings;
        private readonly IUriBuilder uriBuilder;

        public ConferencesCommands(IWebApiClient webApiClient, IWebClientSettings settings, IUriBuilder uriBuilder) : base(webApiClient, uriBuilder)
        {
            this.webApiClient = webApiClient;
            this.settings = settings;
            this.uriBuilder = uriBuilder;
        }

        public Task<PagedResponse<Conference>> GetByLeague(string leagueId, int? skip = null, int? take = null, CancellationToken cancellationToken = default)
        {
            return webApiClient.Get<PagedResponse<Conference>>(uriBuilder.Create(settings.SportBaseAddress, new string[] { "leagues", leagueId, "conferences" }, skip, take), cancellationToken);
        }

        public async Task<PagedResponse<Conference>> GetByLeagues(IEnumerable<string> leagueIds, int? skip = null, int? take = null, CancellationToken cancellationToken = default)
        {
            // Paging is carried only in the request body, so the URI is built without skip or
            // take, unlike the GET lookups in this class.
            return await webApiClient.Post<GetByLeaguesRequest, PagedResponse<Conference>>(uriBuilder.Create(settings.SportBaseAddress, new string[] { "leagues", "conferences" }), new GetByLeaguesRequest { LeagueIds = leagueIds, Skip = skip, Take = take }, cancellationToken);
        }

        public async Task<PagedResponse<Conference>> GetPublicByLeagueList(IEnumerable<string> leagueIds, int? skip = null, int? take = null, CancellationToken cancellationToken = default)
        {
            // Uses the same body shape as GetByLeagues and changes only the last path segment, so
            // both calls must change together if the request type changes.
            return await webApiClient.Post<GetByLeaguesRequest, PagedResponse<Conference>>(uriBuilder.Create(settings.SportBaseAddress, new string[] { "leagues", "publicconferences" }), new GetByLeaguesRequest { LeagueIds = leagueIds, Skip = skip, Take = take }, cancellationToken);
        }

        protected override string UrlPath => settings.SportBaseAddress + "/conferences";

        public Task<PagedResponse<Conference>> GetBySport(string sportId, int? skip = null, int? take = null, CancellationToken cancellationToken = default)
        {
            return webApiClient.Get<PagedResponse<Conference>>(uriBuilder.Create(settings.SportBaseAddress, new string[] { "sports", sportId, "conferences" }, skip, take), cancellationToken);
        }
    }
}
