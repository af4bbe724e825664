/*
 * Groups the scraped data command interfaces: rules, entity endpoints, typed scraped data commands
 * for players, games and game players, agents, requests and boxscores. Every property has a
 * setter, so the instances can be replaced after creation.
 */
using LanvaLix.Sport;
using LanvaLix.Sport.Baseball;

namespace Pelberia.Api.Commands.Scraped
{
    public interface IScrapedCommandsContainer
    {
        IRulesCommands Rules { get; set; }
        IEntityEndpointsCommands EntityEndpoints { get; set; }

        /// <summary>
        /// The type arguments pair the scraped type with the sport entity it maps to.
        /// </summary>
        IScrapedDataCommands<LanvaLix.Scraped.Baseball.Player, BaseballPlayer> BaseballPlayers { get; set; }

        /// <summary>
        /// Softball players map to BaseballPlayer, the same entity type as baseball players.
        /// </summary>
        IScrapedDataCommands<LanvaLix.Scraped.Softball.Player, BaseballPlayer> SoftballPlayers { get; set; }

        IScrapedDataCommands<LanvaLix.Scraped.Baseball.Game, BaseballGame> BaseballGames { get; set; }

        IScrapedDataCommands<LanvaLix.Scraped.Baseball.GamePlayer, LanvaLix.Sport.GamePlayer<BaseballPlayer>> BaseballGamePlayers { get; set; }

        IScrapingAgentCommands Agents { get; set; }

        IScrapingRequestCommands Requests { get; set; }

        IBaseballBoxscoreCommands Boxscores { get; set; }
    }
}
