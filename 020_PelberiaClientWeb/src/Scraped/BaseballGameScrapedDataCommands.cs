/*
 * Binds the scraped baseball Game and BaseballGame to ScrapedDataCommands. The constructor only
 * hands the base the path segment "baseball/games" and the three services.
 */
using Pelberia.Api.Commands.Scraped;
using Pelberia.Api.Commands.Sport;
using Pelberia.Client.Web.Transport;
using LanvaLix.Scraped.Baseball;
using LanvaLix.Sport.Baseball;

namespace Pelberia.Client.Web.Scraped
{
    public class BaseballGameScrapedDataCommands : ScrapedDataCommands<Game, BaseballGame>
    {
        public BaseballGameScrapedDataCommands(IWebApiClient webApiClient, IWebClientSettings settings, IUriBuilder uriBuilder)
            : base("baseball/games", webApiClient, settings, uriBuilder)
        {
        }
    }
}
