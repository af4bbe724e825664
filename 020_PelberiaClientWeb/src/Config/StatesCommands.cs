/*
 * Read-only client for state records. It adds a lookup by country to the base class queries and
 * uses the config base address plus "/states" as its resource path.
 */
using System.Threading;
using System.Threading.Tasks;
using Pelberia.Api.Commands.Config;
using Pelberia.Client.Web.Transport;
using LanvaLix;
using LanvaLix.Config;

namespace Pelberia.Client.Web.Config
{
    public class StatesCommands : ReadOnlyCommands<State>, IStatesCommands
    {
        private readonly IWebApiClient webApiClient;
        private readonly IWebClientSettings settings;
        private readonly IUriBuilder uriBuilder;

        public StatesCommands(IWebApiClient webApiClient, IWebClientSettings settings, IUriBuilder uriBuilder)
            : base(webApiClient, uriBuilder)
        {
            this.webApiClient = webApiClient;
            this.settings = settings;
            this.uriBuilder = uriBuilder;
        }

        protected override string UrlPath => $"{settings.ConfigBaseAddress}/states";

        public Task<PagedResponse<State>> GetByCountry(string countryId, int? skip = null, int? take = null, CancellationToken cancellationToken = default(CancellationToken))
        {
            // Builds the path from UrlPath with "country" and the country id as further segments,
            // then gives skip and take to the base builder's paging helper.
            var url = UriBuilder.AppendPagingParameters(UriBuilder.Create(UrlPath, "country", countryId), skip, take);
            return WebApiClient.Get<PagedResponse<State>>(url, cancellationToken);
        }
    }
}
