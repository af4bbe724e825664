/*
 * Binds the generic scraped-data client to softball players, with BaseballPlayer as the entity
 * type.
 */
using Pelberia.Client.Web.Transport;
using LanvaLix.Scraped.Softball;
using LanvaLix.Sport;

namespace Pelberia.Client.Web.Scraped
{
    using Player = LanvaLix.Scraped.Softball.Player;
    public class SoftballPlayerScrapedDataCommands : ScrapedDataCommands<Player, BaseballPlayer>
    {
        /// <summary>
        /// Fixes the URL suffix, so requests go under &lt;scraped base&gt;/softball/players.
        /// </summary>
        public SoftballPlayerScrapedDataCommands(IWebApiClient webApiClient, IWebClientSettings settings, IUriBuilder uriBuilder) : base("softball/players", webApiClient, settings, uriBuilder)
        {
        }
    }
}
