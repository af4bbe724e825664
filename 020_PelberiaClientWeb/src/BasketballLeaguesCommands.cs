/*
 * Client for basketball leagues: the inherited CRUD calls go to the basketball base address plus
 * /basketballleagues, and GetAll fetches a paged list from the all segment below it.
 */
using Pelberia.Client.Web.Transport;
using LanvaLix;
using LanvaLix.Basketball;
using System.Threading;
using System.Threading.Tasks;

namespace Pelberia.Client.Web
{
    public class BasketballLeaguesCommands : ReadWriteCommands<BasketballLeague>, Api.Commands.Basketball.IBasketballLeaguesCommands
    {
        private readonly IWebApiClient webApiClient;
        private readonly IWebClientSettings settings;
        private readonly IUriBuilder uriBuilder;

        public BasketballLeaguesCommands(IWebApiClient webApiClient, IWebClientSettings settings, IUriBuilder uriBuilder) : base(webApiClient, uriBuilder)
        {
            this.webApiClient = webApiClient;
            this.settings = settings;
            this.uriBuilder = uriBuilder;
        }

        protected override string UrlPath => settings.BasketballBaseAddress + "/basketballleagues";

        /// <summary>
        /// Uses an explicit all segment instead of the inherited paged Get, which requests the bare
        /// collection path. Skip and take go through the same paging arguments.
        /// </summary>
        public Task<PagedResponse<BasketballLeague>> GetAll(int? skip = null, int? take = null, CancellationToken cancellationToken = default)
        {
            return webApiClient.Get<PagedResponse<BasketballLeague>>(uriBuilder.Create(settings.BasketballBaseAddress, new string[] { "basketballleagues", "all" }, skip, take), cancellationToken);
        }
    }
}
