using System.Threading;
using System.Threading.Tasks;
using Pelberia.Api.Commands.Basketball;
using Pelberia.Client.Web.Transport;
using LanvaLix;
using LanvaLix.Basketball;
using System.Collections.Generic;

namespace Pelberia.Client.Web.Basketball
{
    /// <summary>
    /// Synergy API basketball competitions commands 
    /// </summary>
    public class BasketballCompetitionsCommands : ReadWriteCommands<BasketballCompetition>, IBasketballCompetitionsCommands
    {
        /// <summary>
        /// The transport, settings and address builder are also handed to the base class, which
        /// keeps its own copies; these fields let the list queries below build their own addresses.
        /// </summary>
        private readonly IWebApiClient webApiClient;
        private readonly IWebClientSettings settings;
        private readonly IUriBuilder uriBuilder;

        /// <inheritdoc/>
        public BasketballCompetitionsCommands(IWebApiClient webApiClient, IWebClientSettings settings, IUriBuilder uriBuilder) : base(webApiClient, uriBuilder)
        {
            this.webApiClient = webApiClient;
            this.settings = settings;
            this.uriBuilder = uriBuilder;
        }


        /// <summary>
        /// <para>
        /// Gets a collection of basketball competitions for the specified league
        /// </para>
        /// </summary>
        /// <param name="leagueId">The league ID</param>
        /// <param name="skip">Optional. The number of items to skip</param>
        /// <param name="take">Optional. The number of items to take</param>
        /// <param name="cancellationToken">An optional cancellation token</param>
        /// <returns>A task with paged response containing basketball competitions for the specified league. Null if the specified league can not be found or some other error</returns>
        /// <exception cref="Exceptions.ApiCommandsWebErrorException">API error code: 400 - The skip or take parameters are not valid, Synergy error code: 903</exception>
        /// <exception cref="Exceptions.ApiCommandsWebErrorException">API error code: 500 - The api unexpected error occurred, Synergy error code: 901</exception>
        public Task<PagedResponse<BasketballCompetition>> GetByLeague(string leagueId, int? skip = null, int? take = null, CancellationToken cancellationToken = default)
        {
            // The address is the basketball base address, then leagues/{leagueId}/competitions,
            // with skip and take added as paging parameters only when they have values.
            var uri = uriBuilder.Create(settings.BasketballBaseAddress, new[] { "leagues", leagueId, "competitions" }, skip, take);
            return webApiClient.Get<PagedResponse<BasketballCompetition>>(uri, cancellationToken);
        }

        /// <summary>
        /// <para>
        /// Gets a collection of basketball competitions for the specified league ids
        /// </para>
        /// </summary>
        /// <param name="leagueIds">The league ids</param>
        /// <param name="skip">Optional. The number of items to skip</param>
        /// <param name="take">Optional. The number of items to take</param>
        /// <param name="cancellationToken">An optional cancellation token</param>
        /// <returns>A task with paged response containing basketball competitions for the specified leagues. Null if the specified leagues can not be found or some other error</returns>
        /// <exception cref="Exceptions.ApiCommandsWebErrorException">API error code: 400 - The skip or take parameters are not valid, Synergy error code: 903</exception>
        /// <exception cref="Exceptions.ApiCommandsWebErrorException">API error code: 500 - The api unexpected error occurred, Synergy error code: 901</exception>
        public Task<PagedResponse<BasketballCompetition>> GetByLeagueList(string[] leagueIds, int? skip = null, int? take = null, CancellationToken cancellationToken = default)
        {
            // The list stays empty when no league ids are given, and then no query string is
            // appended ahead of the paging parameters.
            var queryParams = new List<KeyValuePair<string, string>>();

            // FillPairs is inherited from the base class and adds the league ids under the
            // "leagueids" key.
            FillPairs(queryParams, "leagueids", leagueIds);

            // Built on UrlPath, so the address is the base address plus "/competitions", with no
            // further path segment.
            var uri = uriBuilder.Create(UrlPath);
            if (queryParams.Count > 0)
            {
                uri = uriBuilder.AppendQueryParameters(uri, queryParams.ToArray());
            }
            // Paging goes after the filters, so skip and take always come last in the query
            // string.
            uri = uriBuilder.AppendPagingParameters(uri, skip, take);

            return webApiClient.Get<PagedResponse<BasketballCompetition>>(uri, cancellationToken);

        }

        /// <inheritdoc/>
        protected override string UrlPath => settings.BasketballBaseAddress + "/competitions";

        /// <summary>
        /// <para>
        /// Gets a collection of basketball competitions for the specified sport
        /// </para>
        /// </summary>
        /// <param name="sportId">The sport ID</param>
        /// <param name="skip">Optional. The number of items to skip</param>
        /// <param name="take">Optional. The number of items to take</param>
        /// <param name="cancellationToken">An optional cancellation token</param>
        /// <returns>A task with paged response containing basketball competitions for the specified sport. Null if the specified sport can not be found or some other error</returns>
        /// <exception cref="Exceptions.ApiCommandsWebErrorException">API error code: 400 - The skip or take parameters are not valid, Synergy error code: 903</exception>
        /// <exception cref="Exceptions.ApiCommandsWebErrorException">API error code: 500 - The api unexpected error occurred, Synergy error code: 901</exception>
        /// <remarks>Requires API version >= 2025.15.2.0</remarks>
        public Task<PagedResponse<BasketballCompetition>> GetBySport(string sportId, int? skip = null, int? take = null, CancellationToken cancellationToken = default)
        {
            // This mirrors GetByLeague but is rooted at sports/{sportId}.
            var uri = uriBuilder.Create(settings.BasketballBaseAddress, new[] { "sports", sportId, "competitions" }, skip, take);
            return webApiClient.Get<PagedResponse<BasketballCompetition>>(uri, cancellationToken);
        }

    }
}
