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
    /// Synergy API basketball divisions commands 
    /// </summary>
    public class BasketballDivisionsCommands : ReadWriteCommands<BasketballDivision>, IBasketballDivisionsCommands
    {
        /// <summary>
        /// These copies match the ones handed to the base class and serve the list queries below.
        /// </summary>
        private readonly IWebApiClient webApiClient;
        private readonly IWebClientSettings settings;
        private readonly IUriBuilder uriBuilder;

        /// <inheritdoc/>
        public BasketballDivisionsCommands(IWebApiClient webApiClient, IWebClientSettings settings, IUriBuilder uriBuilder) : base(webApiClient, uriBuilder)
        {
            this.webApiClient = webApiClient;
            this.settings = settings;
            this.uriBuilder = uriBuilder;
        }


        /// <summary>
        /// <para>
        /// Gets a collection of basketball divisions for the specified league
        /// </para>
        /// </summary>
        /// <param name="leagueId">The league ID</param>
        /// <param name="skip">Optional. The number of items to skip</param>
        /// <param name="take">Optional. The number of items to take</param>
        /// <param name="cancellationToken">An optional cancellation token</param>
        /// <returns>A task with paged response containing basketball divisions for the specified league. Null if the specified league can not be found or some other error</returns>
        /// <exception cref="Exceptions.ApiCommandsWebErrorException">API error code: 400 - The skip or take parameters are not valid, Synergy error code: 903</exception>
        /// <exception cref="Exceptions.ApiCommandsWebErrorException">API error code: 500 - The api unexpected error occurred, Synergy error code: 901</exception>
        public Task<PagedResponse<BasketballDivision>> GetByLeague(string leagueId, int? skip = null, int? take = null, CancellationToken cancellationToken = default)
        {
            // The address is the basketball base address, then leagues/{leagueId}/divisions, with
            // optional skip and take paging.
            var uri = uriBuilder.Create(settings.BasketballBaseAddress, new[] { "leagues", leagueId, "divisions" }, skip, take);
            return webApiClient.Get<PagedResponse<BasketballDivision>>(uri, cancellationToken);
        }

        /// <summary>
        /// <para>
        /// Gets a collection of basketball divisions for the specified league ids
        /// </para>
        /// </summary>
        /// <param name="leagueIds">The league ids</param>
        /// <param name="skip">Optional. The number of items to skip</param>
        /// <param name="take">Optional. The number of items to take</param>
        /// <param name="cancellationToken">An optional cancellation token</param>
        /// <returns>A task with paged response containing basketball divisions for the specified leagues. Null if the specified leagues can not be found or some other error</returns>
        /// <exception cref="Exceptions.ApiCommandsWebErrorException">API error code: 400 - The skip or take parameters are not valid, Synergy error code: 903</exception>
        /// <exception cref="Exceptions.ApiCommandsWebErrorException">API error code: 500 - The api unexpected error occurred, Synergy error code: 901</exception>
        public Task<PagedResponse<BasketballDivision>> GetByLeagueList(string[] leagueIds, int? skip = null, int? take = null, CancellationToken cancellationToken = default)
        {
            // When no league ids are given the list stays empty, so only the paging parameters are
            // added.
            var queryParams = new List<KeyValuePair<string, string>>();

            FillPairs(queryParams, "leagueids", leagueIds);

            // UrlPath gives the base address plus "/divisions"; the league filter travels in the
            // query string, not the path.
            var uri = uriBuilder.Create(UrlPath);
            if (queryParams.Count > 0)
            {
                uri = uriBuilder.AppendQueryParameters(uri, queryParams.ToArray());
            }
            // Paging is appended after the filters so it always comes last in the query string.
            uri = uriBuilder.AppendPagingParameters(uri, skip, take);

            return webApiClient.Get<PagedResponse<BasketballDivision>>(uri, cancellationToken);

        }

        /// <inheritdoc/>
        protected override string UrlPath => settings.BasketballBaseAddress + "/divisions";

        /// <summary>
        /// <para>
        /// Gets a collection of basketball divisions for the specified sport
        /// </para>
        /// </summary>
        /// <param name="sportId">The sport ID</param>
        /// <param name="skip">Optional. The number of items to skip</param>
        /// <param name="take">Optional. The number of items to take</param>
        /// <param name="cancellationToken">An optional cancellation token</param>
        /// <returns>A task with paged response containing basketball divisions for the specified sport. Null if the specified sport can not be found or some other error</returns>
        /// <exception cref="Exceptions.ApiCommandsWebErrorException">API error code: 400 - The skip or take parameters are not valid, Synergy error code: 903</exception>
        /// <exception cref="Exceptions.ApiCommandsWebErrorException">API error code: 500 - The api unexpected error occurred, Synergy error code: 901</exception>
        /// <remarks>Requires API version >= 2025.15.2.0</remarks>
        public Task<PagedResponse<BasketballDivision>> GetBySport(string sportId, int? skip = null, int? take = null, CancellationToken cancellationToken = default)
        {
            // This mirrors GetByLeague but is rooted at sports/{sportId}.
            var uri = uriBuilder.Create(settings.BasketballBaseAddress, new[] { "sports", sportId, "divisions" }, skip, take);
            return webApiClient.Get<PagedResponse<BasketballDivision>>(uri, cancellationToken);
        }
    }
}
