/*
 * Binds the scraped baseball GamePlayer and the sport-level GamePlayer<BaseballPlayer> to
 * ScrapedDataCommands. The constructor only hands the base the path segment "baseball/gameplayers"
 * and the three services; the base supplies all behaviour.
 */
using Pelberia.Api.Commands.Scraped;
using Pelberia.Api.Commands.Sport;
using Pelberia.Client.Web.Transport;
using LanvaLix.Scraped.Baseball;
using LanvaLix.Sport;

namespace Pelberia.Client.Web.Scraped
{
    using GamePlayer = LanvaLix.Scraped.Baseball.GamePlayer;
    public class BaseballGamePlayersScrapedDataCommands : ScrapedDataCommands<GamePlayer, LanvaLix.Sport.GamePlayer<BaseballPlayer>>
    {
        public BaseballGamePlayersScrapedDataCommands(IWebApiClient webApiClient, IWebClientSettings settings, IUriBuilder uriBuilder) 
            : base("baseball/gameplayers", webApiClient, settings, uriBuilder)
        {
        }
    }
}
