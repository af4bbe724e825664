/*
 * Client for scraping agents under <scraped base>/agents. To the inherited read-write operations
 * it adds a search, optionally filtered by sport, and a lookup of the default agent for a sport,
 * league and team.
 */
using Pelberia.Api.Commands.Scraped;
using Pelberia.Client.Web.Transport;
using LanvaLix;
using LanvaLix.Scraped;
using LanvaLix.Scraped.Core;
using System.Threading;
using System.Threading.Tasks;

namespace Pelberia.Client.Web.Scraped
{
    public class ScrapingAgentCommands : ReadWriteCommands<Agent>, IScrapingAgentCommands
    {
        private readonly IWebApiClient webApiClient;
        private readonly IWebClientSettings settings;
        private readonly IUriBuilder uriBuilder;

        public ScrapingAgentCommands(IWebApiClient webApiClient, IWebClientSettings settings, IUriBuilder uriBuilder)
            : base(webApiClient, uriBuilder)
        {
            this.webApiClient = webApiClient;
            this.settings = settings;
            this.uriBuilder = uriBuilder;
        }

        protected override string UrlPath => settings.ScrapedBaseAddress + "/agents";

        /// <summary>
        /// Searches under UrlPath, and takes no cancellation token.
        /// </summary>
        public Task<PagedResponse<Agent>> Search(string sportId = null, int? skip = default, int? take = default)
        {
            // A sport id is carried as path segments rather than a query key, so sportId "3" gives
            // .../agents/search/sportId/3; a null or empty sportId gives .../agents/search. skip
            // and take are passed into Create itself.
            var url = string.IsNullOrEmpty(sportId) ? uriBuilder.Create(UrlPath, new[] { "search" }, skip, take) :
                                                      uriBuilder.Create(UrlPath, new[] { "search", "sportId", sportId }, skip, take);

            return webApiClient.Get<PagedResponse<Agent>>(url, CancellationToken.None);
        }

        public Task<Response<Agent>> GetDefaultAgent(string sportId, string leagueId, string teamId, string entityType = null)
        {
            // Built on ScrapedBaseAddress rather than UrlPath, so the request goes to <scraped
            // base>/default, outside /agents.
            var url = uriBuilder.Create(settings.ScrapedBaseAddress, "default");

            // All four pairs are always passed, entityType possibly null; AppendQueryParameters
            // decides how a null value is written.
            url = uriBuilder.AppendQueryParameters(url,
                new System.Collections.Generic.KeyValuePair<string, string>("sportId", sportId),
                new System.Collections.Generic.KeyValuePair<string, string>("leagueId", leagueId),
                new System.Collections.Generic.KeyValuePair<string, string>("teamId", teamId),
                new System.Collections.Generic.KeyValuePair<string, string>("entityType", entityType));

            return webApiClient.Get<Response<Agent>>(url, CancellationToken.None);
        }
    }
}
