/*
 * Client for venues under the sport base address, with the inherited CRUD calls on /venues and a
 * paged lookup by sport.
 */
using Pelberia.Api.Commands.Sport;
using Pelberia.Client.Web.Transport;
using LanvaLix;
using LanvaLix.Sport;
using System.Threading;
using System.Threading.Tasks;

namespace Pelberia.Client.Web
{
    public class VenuesCommands : ReadWriteCommands<Venue>, IVenuesCommands
    {
        private readonly IWebApiClient webApiClient;
        private readonly IWebClientSettings settings;
        private readonly IUriBuilder uriBuilder;

        public VenuesCommands(IWebApiClient webApiClient, IWebClientSettings settings, IUriBuilder uriBuilder) : base(webApiClient, uriBuilder)
        {
            this.webApiClient = webApiClient;
            this.settings = settings;
            this.uriBuilder = uriBuilder;
        }

        protected override string UrlPath => settings.SportBaseAddress + "/venues";

        /// <summary>
        /// Builds sports/{sportid}/venues from the base address rather than from UrlPath, so the
        /// lookup sits under the sport resource. Skip and take go to the URI builder with the
        /// segments.
        /// </summary>
        public Task<PagedResponse<Venue>> GetBySport(string sportid, int? skip = null, int? take = null, CancellationToken cancellationToken = default)
        {
            return webApiClient.Get<PagedResponse<Venue>>(uriBuilder.Create(settings.SportBaseAddress, new string[] { "sports", sportid, "venues" }, skip, take), cancellationToken);
        }
    }
}
