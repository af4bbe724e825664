/*
 * Reads and writes baseball boxscores over the web API. The generic read and write operations come
 * from ReadWriteCommands, rooted at the boxscores collection under the scraped base address.
 * GetByGame adds a lookup for one game: it builds its own URL under the same base address and
 * sends a GET through the shared client.
 */
using Pelberia.Api.Commands.Scraped;
using Pelberia.Client.Web.Transport;
using LanvaLix;
using LanvaLix.Baseball;
using LanvaLix.Scraped;
using System.Threading;
using System.Threading.Tasks;

namespace Pelberia.Client.Web.Scraped
{
    public class BaseballBoxscoreCommands : ReadWriteCommands<BaseballBoxscore>, IBaseballBoxscoreCommands
    {
        private readonly IWebApiClient webApiClient;
        private readonly IWebClientSettings settings;
        private readonly IUriBuilder uriBuilder;

        /// <summary>
        /// Expression-bodied, so the settings value is read again on every access rather than fixed
        /// at construction.
        /// </summary>
        protected override string UrlPath => settings.ScrapedBaseAddress + "/boxscores";

        public BaseballBoxscoreCommands(IWebApiClient webApiClient, IWebClientSettings settings, IUriBuilder uriBuilder) : base(webApiClient, uriBuilder)
        {
            this.webApiClient = webApiClient;
            this.settings = settings;
            this.uriBuilder = uriBuilder;
        }

        public Task<Response<BaseballBoxscore>> GetByGame(string gameId, Source source, CancellationToken cancellationToken = default(CancellationToken))
        {
            var url = uriBuilder.Create(settings.ScrapedBaseAddress, "games", gameId, source.ToString(), "boxscore");
            return webApiClient.Get<Response<BaseballBoxscore>>(url, cancellationToken);
        }
    }
}
