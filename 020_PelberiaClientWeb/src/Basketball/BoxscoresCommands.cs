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
    /// Synergy API basketball boxscores commands.
    /// </summary>
    public class BoxscoresCommands : ReadWriteCommands<Boxscore>, IBoxscoresCommands
    {
        /// <summary>
        /// These copies match the ones handed to the base class and serve the report queries below.
        /// </summary>
        private readonly IWebApiClient webApiClient;
        private readonly IWebClientSettings settings;
        private readonly IUriBuilder uriBuilder;

        /// <inheritdoc/>
        public BoxscoresCommands(IWebApiClient webApiClient, IWebClientSettings settings, IUriBuilder uriBuilder) : base(webApiClient, uriBuilder)
        {
            this.webApiClient = webApiClient;
            this.settings = settings;
            this.uriBuilder = uriBuilder;
        }

        /// <summary>
        /// <para>
        /// Gets a collection of basketball boxscores for the specified team
        /// </para>
        /// </summary>
        /// <param name="teamid">Team id</param>
        /// <param name="seasonid">Optional. Season id</param>
        /// <param name="competitionid">Optional. Competition id</param>
        /// <param name="cancellationToken">An optional cancellation token</param>
        /// <returns>A task with paged response containing the boxscore information for the specified team. Null if the specified team can not be found or some other error</returns>
        /// <exception cref="Exceptions.ApiCommandsWebErrorException">API error code: 400 - The skip or take parameters are not valid, Synergy error code: 903</exception>
        /// <exception cref="Exceptions.ApiCommandsWebErrorException">API error code: 500 - The api unexpected error occurred, Synergy error code: 901</exception>
        public Task<PagedResponse<Boxscore>> GetByTeam(string teamid, string seasonid, string competitionid, CancellationToken cancellationToken = default)
        {
            // The address is the basketball base address, then teams/{teamid}/reports/boxscores;
            // this call sends no paging parameters.
            var uri = uriBuilder.Create(settings.BasketballBaseAddress, "teams", teamid, "reports", "boxscores");
            // The season and competition ids are passed even when null; whether those are dropped
            // is up to the address builder.
            uri = uriBuilder.AppendQueryParameters(uri,
                new KeyValuePair<string, string>("seasonid", seasonid),
                new KeyValuePair<string, string>("competitionid", competitionid));

            return webApiClient.Get<PagedResponse<Boxscore>>(uri, cancellationToken);
        }

        /// <summary>
        /// <para>
        /// Gets a collection of basketball boxscores for the specified game and team
        /// </para>
        /// </summary>
        /// <param name="teamid">Team id</param>
        /// <param name="gameid">Game id</param>
        /// <param name="seasonid">Optional. Season id</param>
        /// <param name="competitionid">Optional. Competition id</param>
        /// <param name="cancellationToken">An optional cancellation token</param>
        /// <returns>A task with paged response containing the boxscore information for the specified game and team. Null if the specified game or team can not be found or some other error</returns>
        /// <exception cref="Exceptions.ApiCommandsWebErrorException">API error code: 400 - The skip or take parameters are not valid, Synergy error code: 903</exception>
        /// <exception cref="Exceptions.ApiCommandsWebErrorException">API error code: 500 - The api unexpected error occurred, Synergy error code: 901</exception>
        public Task<PagedResponse<Boxscore>> GetByGameAndTeam(string teamid, string gameid, string seasonid, string competitionid, CancellationToken cancellationToken = default)
        {
            // The address nests the game under the team, as
            // teams/{teamid}/games/{gameid}/reports/boxscores.
            var uri = uriBuilder.Create(settings.BasketballBaseAddress, "teams", teamid, "games", gameid, "reports", "boxscores");
            uri = uriBuilder.AppendQueryParameters(uri,
                new KeyValuePair<string, string>("seasonid", seasonid),
                new KeyValuePair<string, string>("competitionid", competitionid));

            return webApiClient.Get<PagedResponse<Boxscore>>(uri, cancellationToken);
        }

        /// <summary>
        /// <para>
        /// Gets a page of basketball player boxscores for the specified game ids
        /// </para>
        /// </summary>
        /// <param name="gameIds">Collection of game ids to get player boxscores for</param>
        /// <param name="skip">Optional. The number of items to skip</param>
        /// <param name="take">Optional. The number of items to take</param>
        /// <param name="cancellationToken">An optional cancellation token.</param>
        /// <returns> A task with paged response containing collecion of player box scores for the specified games. Null if the specified game can not be found or some other error.</returns>
        /// <exception cref="Exceptions.ApiCommandsWebErrorException">API error code: 401 - The session token is expired or is not authenticated. Synergy error code: 521</exception>
        /// <exception cref="Exceptions.ApiCommandsWebErrorException">API error code: 403 - The user is not allowed to access the requested resource. Synergy error code: 520</exception>
        /// <exception cref="Exceptions.ApiCommandsWebErrorException">API error code: 500 - The api unexpected error occurred, Synergy error code: 901</exception>
        public Task<PagedResponse<PlayerBoxscore>> GetPlayerBoxscores(string[] gameIds, int? skip = null, int? take = null, CancellationToken cancellationToken = default)
        {
            // The paging parameters go in the query string, while the game ids go in the POST
            // body.
            var uri = uriBuilder.Create(settings.BasketballBaseAddress, "playerboxscores", "search");
            uri = uriBuilder.AppendPagingParameters(uri, skip, take);

            // The game ids are sent as the request body, so a long list does not lengthen the
            // address.
            return webApiClient.Post<string[], PagedResponse<PlayerBoxscore>>(uri, gameIds, cancellationToken);
        }

        /// <inheritdoc/>
        protected override string UrlPath => settings.BasketballBaseAddress + "/boxscores";
    }
}
