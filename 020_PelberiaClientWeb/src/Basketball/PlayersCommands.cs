using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Pelberia.Api.Commands.Basketball;
using Pelberia.Client.Web.Transport;
using LanvaLix;
using LanvaLix.Basketball;

namespace Pelberia.Client.Web.Basketball
{
    /// <summary>
    /// Synergy API players commands 
    /// </summary>
    public class PlayersCommands : ReadWriteCommands<BasketballPlayer>, IPlayersCommands
    {
        /// <summary>
        /// These copies match the ones handed to the base class and serve the player queries below.
        /// </summary>
        private readonly IWebApiClient webApiClient;
        private readonly IWebClientSettings settings;
        private readonly IUriBuilder uriBuilder;

        /// <inheritdoc/>
        public PlayersCommands(IWebApiClient webApiClient, IWebClientSettings settings, IUriBuilder uriBuilder) : base(webApiClient, uriBuilder)
        {
            this.webApiClient = webApiClient;
            this.settings = settings;
            this.uriBuilder = uriBuilder;
        }

        /// <summary>
        /// <para>
        /// Gets collection of basketball players with defensive stats for the specified team
        /// </para>
        /// </summary>
        /// <param name="leagueid">League id</param>
        /// <param name="competitionid">Competition id</param>
        /// <param name="teamid">Team id</param>
        /// <param name="seasonid">Season id</param>
        /// <param name="offense">The offense flag</param>
        /// <param name="cancellationToken">An optional cancellation token</param>
        /// <returns>A task with collection of basketball players with defensive stats for the specified team</returns>
        /// <exception cref="Exceptions.ApiCommandsWebErrorException">API error code: 401 - The session token is expired or is not authenticated. Synergy error code: 521</exception>
        /// <exception cref="Exceptions.ApiCommandsWebErrorException">API error code: 403 - The user is not allowed to access the requested resource. Synergy error code: 520</exception>
        /// <exception cref="Exceptions.ApiCommandsWebErrorException">API error code: 404 - The specified league, competition, team or season is not valid. Synergy error code: 1002</exception>
        /// <exception cref="Exceptions.ApiCommandsWebErrorException">API error code: 500 - The api unexpected error occurred, Synergy error code: 901</exception>
        public Task<List<BasketballPlayer>> GetDefensivePlayersAsync(string leagueid, string competitionid, string teamid, string seasonid, bool offense, 
            CancellationToken cancellationToken = default)
        {
            // With no competition id, the competitions/{competitionid} segment is dropped and the
            // call is scoped to the whole league.
            var uri = string.IsNullOrEmpty(competitionid)
                ? uriBuilder.Create(settings.BasketballBaseAddress, "leagues", leagueid, "teams", teamid, "defensiveplayers")
                : uriBuilder.Create(settings.BasketballBaseAddress, "leagues", leagueid, "competitions", competitionid, "teams", teamid, "defensiveplayers");

            // bool.ToString sends "True" or "False" with a capital first letter.
            uri = uriBuilder.AppendQueryParameters(uri, 
                new KeyValuePair<string, string>("seasonid", seasonid),
                new KeyValuePair<string, string>("offense", offense.ToString()));

            return webApiClient.Get<List<BasketballPlayer>>(uri, cancellationToken);
        }

        /// <summary>
        /// <para>
        /// Gets collection of basketball players with offensive stats for the specified team
        /// </para>
        /// </summary>
        /// <param name="leagueid">League id</param>
        /// <param name="competitionid">Competition id</param>
        /// <param name="teamid">Team id</param>
        /// <param name="seasonid">Season id</param>
        /// <param name="offense">The offense flag</param>
        /// <param name="cancellationToken">An optional cancellation token</param>
        /// <returns>A task with collection of basketball players with offensive stats for the specified team</returns>
        /// <exception cref="Exceptions.ApiCommandsWebErrorException">API error code: 401 - The session token is expired or is not authenticated. Synergy error code: 521</exception>
        /// <exception cref="Exceptions.ApiCommandsWebErrorException">API error code: 403 - The user is not allowed to access the requested resource. Synergy error code: 520</exception>
        /// <exception cref="Exceptions.ApiCommandsWebErrorException">API error code: 404 - The specified league, competition, team or season is not valid. Synergy error code: 1002</exception>
        /// <exception cref="Exceptions.ApiCommandsWebErrorException">API error code: 500 - The api unexpected error occurred, Synergy error code: 901</exception>
        public Task<List<BasketballPlayer>> GetPlayersWithStatsAsync(string leagueid, string competitionid, string teamid, string seasonid, bool offense, CancellationToken cancellationToken = default)
        {
            // The same competition-or-league address choice as GetDefensivePlayersAsync, ending in
            // "playerswithstats".
            var uri = string.IsNullOrEmpty(competitionid) 
                ? uriBuilder.Create(settings.BasketballBaseAddress, "leagues", leagueid, "teams", teamid, "playerswithstats")
                : uriBuilder.Create(settings.BasketballBaseAddress, "leagues", leagueid, "competitions", competitionid, "teams", teamid, "playerswithstats");

            uri = uriBuilder.AppendQueryParameters(uri,
                new KeyValuePair<string, string>("seasonid", seasonid),
                new KeyValuePair<string, string>("offense", offense.ToString()));

            return webApiClient.Get<List<BasketballPlayer>>(uri, cancellationToken);
        }

        /// <summary>
        /// <para>
        /// Gets a collection of players for a particular team
        /// </para>
        /// </summary>
        /// <param name="teamid">The team ID</param>
        /// <param name="skip">The number of items to skip</param>
        /// <param name="take">The number of items to take</param>
        /// <param name="cancellationToken">An optional cancellation token.</param>
        /// <returns>A task with paged response containing paged response for basketball team players</returns>
        /// <exception cref="Exceptions.ApiCommandsWebErrorException">API error code: 401 - The session token is expired or is not authenticated. Synergy error code: 521</exception>
        /// <exception cref="Exceptions.ApiCommandsWebErrorException">API error code: 403 - The user is not allowed to access the requested resource. Synergy error code: 520</exception>
        /// <exception cref="Exceptions.ApiCommandsWebErrorException">API error code: 404 - The specified team is not valid. Synergy error code: 1002</exception>
        /// <exception cref="Exceptions.ApiCommandsWebErrorException">API error code: 500 - The api unexpected error occurred, Synergy error code: 901</exception>
        public Task<PagedResponse<BasketballPlayer>> GetByTeam(string teamid, int? skip = null, int? take = null, CancellationToken cancellationToken = default)
        {
            // The address is teams/{teamid}/players, with skip and take passed straight to Create
            // as paging.
            var uri = uriBuilder.Create(settings.BasketballBaseAddress, new[] { "teams", teamid, "players" }, skip, take);
            return webApiClient.Get<PagedResponse<BasketballPlayer>>(uri, cancellationToken);
        }

        /// <inheritdoc/>
        protected override string UrlPath => settings.BasketballBaseAddress + "/players";
    }
}
