/*
 * Exposes the scraping command objects through one IScrapedCommandsContainer: rules, agents,
 * requests, entity endpoints, boxscores and typed scraped-data commands. Each typed command pairs
 * a scraped record type with a LanvaLix.Sport type. The aliases Baseball, Softball and Sport are
 * declared inside the namespace block, so in this file those names refer to the LanvaLix
 * namespaces before lookup reaches Pelberia.Api.Commands, which also holds the imported Baseball
 * namespace. Every property has a public setter, so the constructor only provides starting values.
 */
using Pelberia.Api.Commands.Baseball;
using LanvaLix.Scraped;
using LanvaLix.Scraped.Core;

namespace Pelberia.Api.Commands.Scraped
{
    using Baseball = LanvaLix.Scraped.Baseball;
    using Softball = LanvaLix.Scraped.Softball;
    using Sport = LanvaLix.Sport;

    /// <summary>
    /// <include file='../Commands.Common/client-docs.xml' path='docs/container[@name="ScrapedCommandsContainer"]/*'/>
    /// </summary>
    public class ScrapedCommandsContainer : IScrapedCommandsContainer
    {
        /// <inheritdoc/>
        public IRulesCommands Rules { get; set; }
        /// <inheritdoc/>
        public IScrapedDataCommands<Baseball.Player, Sport.BaseballPlayer> BaseballPlayers { get; set; }
        /// <inheritdoc/>
        public IScrapedDataCommands<Softball.Player, Sport.BaseballPlayer> SoftballPlayers { get; set; }
        /// <inheritdoc/>
        public IScrapedDataCommands<Baseball.Game, Sport.Baseball.BaseballGame> BaseballGames { get; set; }
        /// <inheritdoc/>
        public IScrapedDataCommands<Baseball.GamePlayer, Sport.GamePlayer<Sport.BaseballPlayer>> BaseballGamePlayers { get; set; }
        /// <inheritdoc/>
        public IScrapedDataCommands<Team, Sport.Team> BaseballTeams { get; set; }
        /// <inheritdoc/>
        public IScrapingAgentCommands Agents { get; set; }
        /// <inheritdoc/>
        public IScrapingRequestCommands Requests { get; set; }
        /// <inheritdoc/>
        public IEntityEndpointsCommands EntityEndpoints { get; set; }

        /// <inheritdoc/>
        public IBaseballBoxscoreCommands Boxscores { get; set; }

        /// <summary>
        /// Each scraped-data argument is a distinct closed generic type, so a resolver can supply a
        /// separate implementation for players, games, game players and teams.
        /// </summary>
        public ScrapedCommandsContainer(
            IEntityEndpointsCommands entityEndpoints,
            IRulesCommands rules,
            IScrapedDataCommands<Baseball.Player, Sport.BaseballPlayer> baseballPlayers,
            IScrapedDataCommands<Softball.Player, Sport.BaseballPlayer> softballPlayers,
            IScrapedDataCommands<Baseball.Game, Sport.Baseball.BaseballGame> baseballGames,
            IScrapedDataCommands<Baseball.GamePlayer, Sport.GamePlayer<Sport.BaseballPlayer>> baseballGamePlayers,
            IScrapedDataCommands<Team, Sport.Team> baseballTeams,
            IScrapingAgentCommands agentCommands,
            IScrapingRequestCommands requestCommands,
            IBaseballBoxscoreCommands boxscores)
        {
            // The assignment order differs from the parameter order, which has no effect because
            // each assignment names its own property.
            EntityEndpoints = entityEndpoints;
            Rules = rules;
            BaseballGames = baseballGames;
            BaseballGamePlayers = baseballGamePlayers;
            BaseballPlayers = baseballPlayers;
            // SoftballPlayers maps softball scraped players to the same Sport.BaseballPlayer type
            // that BaseballPlayers uses.
            SoftballPlayers = softballPlayers;
            BaseballTeams = baseballTeams;
            Agents = agentCommands;
            Requests = requestCommands;
            Boxscores = boxscores;
        }
    }
}
