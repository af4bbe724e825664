/*
 * Client for basketball conferences that reuses the inherited CRUD calls under the basketball base
 * address plus /conferences and adds filtered reads. The league and sport lookups build nested
 * paths from the base address, such as leagues/{id}/conferences, and pass paging to the URI
 * builder. The league-list lookup instead encodes the ids as indexed query parameters on the
 * conferences path, then adds paging.
 */
using Pelberia.Client.Web.Transport;
using LanvaLix;
using LanvaLix.Basketball;
using System.Threading;
using System.Threading.Tasks;

namespace Pelberia.Client.Web
{
    public class BasketballConferencesCommands : ReadWriteCommands<BasketballConference>, Api.Commands.Basketball.IBasketballConferencesCommands
    {
        private readonly IWebApiClient webApiClient;
        private readonly IWebClientSettings settings;
        private readonly IUriBuilder uriBuilder;

        public BasketballConferencesCommands(IWebApiClient webApiClient, IWebClientSettings settings, IUriBuilder uriBuilder) : base(webApiClient, uriBuilder)
        {
            this.webApiClient = webApiClient;
            this.settings = settings;
            this.uriBuilder = uriBuilder;
        }

        public Task<PagedResponse<BasketballConference>> GetByLeague(string leagueId, int? skip = null, int? take = null, CancellationToken cancellationToken = default)
        {
            return webApiClient.Get<PagedResponse<BasketballConference>>(uriBuilder.Create(settings.BasketballBaseAddress, new string[] { "leagues", leagueId, "conferences" }, skip, take), cancellationToken);
        }

        public Task<PagedResponse<BasketballConference>> GetByLeagueList(string[] leagueIds, int? skip = null, int? take = null, CancellationToken cancellationToken = default)
        {
            // Collects the query pairs: FillPairs turns ids {"x","y"} into leagueids[0]=x and
            // leagueids[1]=y, and adds nothing for a null array.
            var messages = new System.Collections.Generic.List<System.Collections.Generic.KeyValuePair<string, string>> { };
            FillPairs(messages, "leagueids", leagueIds);

            var uri = uriBuilder.Create(UrlPath);

            // With a null or empty id array no pairs exist, so the query-parameter step is skipped
            // and only paging is appended.
            if (messages.Count > 0)
            {
                uri = uriBuilder.AppendQueryParameters(uri, messages.ToArray());
            }

            var uriPageParameters = uriBuilder.AppendPagingParameters(uri, skip, take);

            return webApiClient.Get<PagedResponse<BasketballConference>>(uriPageParameters, cancellationToken);
        }

        /// <summary>
        /// The inherited CRUD methods and GetByLeagueList resolve against this path, not the bare
        /// base address that the other lookups use.
        /// </summary>
        protected override string UrlPath => settings.BasketballBaseAddress + "/conferences";

        public Task<PagedResponse<BasketballConference>> GetBySport(string sportId, int? skip = null, int? take = null, CancellationToken cancellationToken = default)
        {
            return webApiClient.Get<PagedResponse<BasketballConference>>(uriBuilder.Create(settings.BasketballBaseAddress, new string[] { "sports", sportId, "conferences" }, skip, take), cancellationToken);
        }
    }
}
