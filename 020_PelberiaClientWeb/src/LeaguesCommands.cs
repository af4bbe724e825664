/*
 * Client for leagues under the sport base address that inherits the CRUD calls on /leagues and
 * adds three paged GET lookups by sport. Each lookup nests under sports/{sportId} and ends in
 * leagues, leagues/userscoped or publicleagues. Skip and take go to the URI builder along with the
 * path segments. Each method awaits the web client and returns its paged response unchanged.
 */
using Pelberia.Api.Commands.Sport;
using Pelberia.Client.Web.Transport;
using LanvaLix.Sport;
using System.Threading;
using System.Threading.Tasks;

namespace Pelberia.Client.Web
{
    public class LeaguesCommands : ReadWriteCommands<League>, ILeaguesCommands
    {
        private readonly IWebApiClient webApiClient;
        private readonly IWebClientSettings settings;
        private readonly IUriBuilder uriBuilder;

        public LeaguesCommands(IWebApiClient webApiClient, IWebClientSettings settings, IUriBuilder uriBuilder) : base(webApiClient, uriBuilder)
        {
            this.webApiClient = webApiClient;
            this.settings = settings;
            this.uriBuilder = uriBuilder;
        }

        protected override string UrlPath => settings.SportBaseAddress + "/leagues";

        public async Task<LanvaLix.PagedResponse<League>> GetBySport(string sportId, int? skip = null, int? take = null, CancellationToken cancellationToken = default)
        {
            return await webApiClient.Get<LanvaLix.PagedResponse<League>>(uriBuilder.Create(settings.SportBaseAddress, new string[] { "sports", sportId, "leagues" }, skip, take), cancellationToken);
        }

        /// <summary>
        /// Differs from GetBySport only by the trailing userscoped segment; the method itself sends
        /// no further parameter.
        /// </summary>
        public async Task<LanvaLix.PagedResponse<League>> GetBySportUserScoped(string sportId, int? skip = null, int? take = null, CancellationToken cancellationToken = default)
        {
            return await webApiClient.Get<LanvaLix.PagedResponse<League>>(uriBuilder.Create(settings.SportBaseAddress, new string[] { "sports", sportId, "leagues", "userscoped" }, skip, take), cancellationToken);
        }

        /// <summary>
        /// Uses a single publicleagues segment rather than a suffix under leagues.
        /// </summary>
        public async Task<LanvaLix.PagedResponse<League>> GetPublicBySport(string sportId, int? skip = null, int? take = null, CancellationToken cancellationToken = default)
        {
            return await webApiClient.Get<LanvaLix.PagedResponse<League>>(uriBuilder.Create(settings.SportBaseAddress, new string[] { "sports", sportId, "publicleagues" }, skip, take), cancellationToken);
        }
    }
}
