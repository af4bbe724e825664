/*
 * Binds the scraped baseball Player and BaseballPlayer to ScrapedDataCommands. The constructor
 * passes the path segment "baseball/players" and the three services to the base, which holds all
 * behaviour.
 */
using Pelberia.Api.Commands.Scraped;
using Pelberia.Api.Commands.Sport;
using Pelberia.Client.Web.Transport;
using LanvaLix.Scraped.Baseball;
using LanvaLix.Sport;

namespace Pelberia.Client.Web.Scraped
{
    using Player = LanvaLix.Scraped.Baseball.Player;
    public class BaseballPlayerScrapedDataCommands : ScrapedDataCommands<Player, BaseballPlayer>
    {
        public BaseballPlayerScrapedDataCommands(IWebApiClient webApiClient, IWebClientSettings settings, IUriBuilder uriBuilder)
            : base("baseball/players", webApiClient, settings, uriBuilder)
        {
        }
    }
}
