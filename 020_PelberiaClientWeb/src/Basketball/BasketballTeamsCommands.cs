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
    /// Synergy API basketball teams commands 
    /// </summary>
    public class BasketballTeamsCommands : ReadWriteCommands<BasketballTeam>, IBasketballTeamsCommands
    {
        /// <summary>
        /// These copies match the ones handed to the base class and serve the team queries below.
        /// </summary>
        private readonly IWebApiClient webApiClient;
        private readonly IWebClientSettings settings;
        private readonly IUriBuilder uriBuilder;

        /// <inheritdoc/>
        public BasketballTeamsCommands(IWebApiClient webApiClient, IWebClientSettings settings, IUriBuilder uriBuilder) : base(webApiClient, uriBuilder)
        {
            this.webApiClient = webApiClient;
            this.settings = settings;
            this.uriBuilder = uriBuilder;
        }
        /// <inheritdoc/>
        protected override string UrlPath => settings.BasketballBaseAddress + "/teams";

        /// <summary>
        /// <para>
        /// Searches a collection of basketball teams
        /// </para>
        /// </summary>
        /// <param name="leagueId">Optional. Identifier of the league</param>
        /// <param name="divisionId">Optional. Identifier of the division</param>
        /// <param name="conferenceId">Optional. Identifier of the conference</param>
        /// <param name="skip">Optional. The number of items to skip</param>
        /// <param name="take">Optional. The number of items to take</param>
        /// <param name="cancellationToken">An optional cancellation token</param>
        /// <returns>A task with paged response containing the searched basketball teams. Null if the specified search parameters are not valid or some other error</returns>
        /// <exception cref="Exceptions.ApiCommandsWebErrorException">API error code: 400 - The skip or take parameters are not valid, Synergy error code: 903</exception>
        /// <exception cref="Exceptions.ApiCommandsWebErrorException">API error code: 500 - The api unexpected error occurred, Synergy error code: 901</exception>
        public async Task<PagedResponse<BasketballTeam>> Search(string leagueId, string divisionId, string conferenceId, int? skip = null, int? take = null, CancellationToken cancellationToken = default)
        {
            // Packs the separate arguments into a SearchTeamsParams and leaves Sort unset, so this
            // overload never sorts.
            return await Search(new SearchTeamsParams()
            {
                Skip = skip,
                Take = take,
                LeagueId = leagueId,
                DivisionId = divisionId,
                ConferenceId = conferenceId
            }, cancellationToken);
        }

        /// <summary>
        /// <para>
        /// Searches a collection of basketball teams
        /// </para>
        /// </summary>
        /// <param name="searchTeamsParams">Search teams parameters</param>
        /// <param name="cancellationToken">An optional cancellation token</param>
        /// <returns>A task with paged response containing the searched basketball teams. Null if the specified search parameters are not valid or some other error</returns>
        /// <exception cref="Exceptions.ApiCommandsWebErrorException">API error code: 400 - The skip or take parameters are not valid, Synergy error code: 903</exception>
        /// <exception cref="Exceptions.ApiCommandsWebErrorException">API error code: 500 - The api unexpected error occurred, Synergy error code: 901</exception>
        public async Task<PagedResponse<BasketballTeam>> Search(SearchTeamsParams searchTeamsParams, CancellationToken cancellationToken = default)
        {
            // The address is UrlPath plus "/search", that is the base address, then teams/search.
            var uri = uriBuilder.Create(UrlPath, "search");
            // All four filters are passed even when null or empty; whether those are dropped is up
            // to the address builder.
            uri = uriBuilder.AppendQueryParameters(uri,
                    new KeyValuePair<string, string>("leagueid", searchTeamsParams.LeagueId),
                    new KeyValuePair<string, string>("divisionid", searchTeamsParams.DivisionId),
                    new KeyValuePair<string, string>("sort", searchTeamsParams.Sort),
                    new KeyValuePair<string, string>("conferenceid", searchTeamsParams.ConferenceId)
                );

            uri = uriBuilder.AppendPagingParameters(uri, searchTeamsParams.Skip, searchTeamsParams.Take);

            return await webApiClient.Get<PagedResponse<BasketballTeam>>(uri, cancellationToken);
        }

        /// <summary>
        /// <para>
        /// Search basketball teams with multiple search prameters
        /// </para>
        /// </summary>
        /// <param name="sportId">Optional. The sport identifier</param>
        /// <param name="leagueIds">Optional. The league identifiers</param>
        /// <param name="divisionIds">Optional. The identifiers of the basketball divisions</param>
        /// <param name="conferenceIds">Optional. The identifiers of the basketball conferences</param>
        /// <param name="permissionGroupIds">Optional. The identifiers of the permission groups</param>
        /// <param name="teamName">Optional. The part or whole name of the team. It is not case sensitive</param>
        /// <param name="skip">Optional. The number of items to skip</param>
        /// <param name="take">Optional. The number of items to take</param>
        /// <param name="cancellationToken">An optional cancellation token</param>
        /// <returns>A task with paged response containing the basketball teams that met the search criteria. Null if some error</returns>
        /// <exception cref="Exceptions.ApiCommandsWebErrorException">API error code: 400 - The skip or take parameters are not valid, Synergy error code: 903</exception>
        /// <exception cref="Exceptions.ApiCommandsWebErrorException">API error code: 500 - The api unexpected error occurred, Synergy error code: 901</exception>
        public Task<PagedResponse<BasketballTeam>> SearchByMultipleParams(string sportId, string[] leagueIds, string[] divisionIds,
            string[] conferenceIds, string[] permissionGroupIds, string teamName, int? skip = null, int? take = null, CancellationToken cancellationToken = default)
        {
            // Unlike Search, each filter here is added only when it has a value, so an empty call
            // sends just the paging parameters.
            var queryParams = new List<KeyValuePair<string, string>>();

            // An empty sport id is treated the same as no sport id.
            if (!string.IsNullOrEmpty(sportId))
            {
                queryParams.Add(new KeyValuePair<string, string>("sportid", sportId));
            }

            // Each array goes under its plural key, for example leagueIds ["a","b"] under
            // "leagueids".
            FillPairs(queryParams, "leagueids", leagueIds);
            FillPairs(queryParams, "divisionids", divisionIds);
            FillPairs(queryParams, "conferenceids", conferenceIds);
            FillPairs(queryParams, "permissiongroupids", permissionGroupIds);

            var uri = uriBuilder.Create(UrlPath, "searchByMultipleParams");
            if (queryParams.Count > 0)
            {
                uri = uriBuilder.AppendQueryParameters(uri, queryParams.ToArray());
            }

            // The team name is appended separately, after the id filters; an empty name adds no
            // parameter.
            if (!string.IsNullOrEmpty(teamName))
            {
                uri = uriBuilder.AppendQueryParameters(uri, new KeyValuePair<string, string>("teamname", teamName));
            }
            
            // Paging always comes last in the query string.
            uri = uriBuilder.AppendPagingParameters(uri, skip, take);

            return webApiClient.Get<PagedResponse<BasketballTeam>>(uri, cancellationToken);

        }

        /// <summary>
        /// <para>
        /// Gets a collection of basketball teams for the specified league
        /// </para>
        /// </summary>
        /// <param name="leagueId">The league ID</param>
        /// <param name="skip">Optional. The number of items to skip</param>
        /// <param name="take">Optional. The number of items to take</param>
        /// <param name="cancellationToken">An optional cancellation token</param>
        /// <returns>A task with paged response containing basketball teams for the specified league. Null if the specified league can not be found or some other error</returns>
        /// <exception cref="Exceptions.ApiCommandsWebErrorException">API error code: 400 - The skip or take parameters are not valid, Synergy error code: 903</exception>
        /// <exception cref="Exceptions.ApiCommandsWebErrorException">API error code: 500 - The api unexpected error occurred, Synergy error code: 901</exception>
        public Task<PagedResponse<BasketballTeam>> GetByLeague(string leagueId, int? skip = null, int? take = null, CancellationToken cancellationToken = default)
        {
            // The address is the basketball base address, then leagues/{leagueId}/teams, with
            // paging appended as a query string.
            var uri = uriBuilder.Create(settings.BasketballBaseAddress, "leagues", leagueId, "teams");
            uri = uriBuilder.AppendPagingParameters(uri, skip, take);
            return webApiClient.Get<PagedResponse<BasketballTeam>>(uri, cancellationToken);
        }

        /// <summary>
        /// <para>
        /// Gets a collection of basketball teams for the specified sport
        /// </para>
        /// </summary>
        /// <param name="sportId">The sport ID</param>
        /// <param name="seasonId">Optional. If specified, teams will be filtered to only include those participating in that season. If not speficied, teams from all seasons will be returned</param>
        /// <param name="skip">Optional. The number of items to skip</param>
        /// <param name="take">Optional. The number of items to take</param>
        /// <param name="cancellationToken">An optional cancellation token</param>
        /// <returns>A task with paged response containing basketball teams for the specified sport. Null if the specified sport can not be found or some other error</returns>
        /// <exception cref="Exceptions.ApiCommandsWebErrorException">API error code: 400 - The skip or take parameters are not valid, Synergy error code: 903</exception>
        /// <exception cref="Exceptions.ApiCommandsWebErrorException">API error code: 500 - The api unexpected error occurred, Synergy error code: 901</exception>
        public Task<PagedResponse<BasketballTeam>> GetBySport(string sportId, string seasonId = null, int? skip = null, int? take = null, CancellationToken cancellationToken = default)
        {
            var uri = uriBuilder.Create(settings.BasketballBaseAddress, "sports", sportId, "teams");

            // With no season id the query carries no season filter, so teams from every season
            // come back.
            if (!string.IsNullOrEmpty(seasonId))
            {
                // This key is written "seasonId" in mixed case, while other methods use lowercase
                // keys.
                uri = uriBuilder.AppendQueryParameters(uri, new KeyValuePair<string, string>("seasonId", seasonId));
            }

            uri = uriBuilder.AppendPagingParameters(uri, skip, take);

            return webApiClient.Get<PagedResponse<BasketballTeam>>(uri, cancellationToken);
        }

        /// <summary>
        /// <para>
        /// Gets a collection of basketball teams for the specified conference
        /// </para>
        /// </summary>
        /// <param name="conferenceId">The conference ID</param>
        /// <param name="skip">Optional. The number of items to skip</param>
        /// <param name="take">Optional. The number of items to take</param>
        /// <param name="cancellationToken">An optional cancellation token</param>
        /// <returns>A task with paged response containing basketball teams for the specified conference. Null if the specified conference can not be found or some other error</returns>
        /// <exception cref="Exceptions.ApiCommandsWebErrorException">API error code: 400 - The skip or take parameters are not valid, Synergy error code: 903</exception>
        /// <exception cref="Exceptions.ApiCommandsWebErrorException">API error code: 500 - The api unexpected error occurred, Synergy error code: 901</exception>
        /// <remarks>Requires API version >= 2024.01.05.3552</remarks>
        public Task<PagedResponse<BasketballTeam>> GetByConference(string conferenceId, int? skip = null, int? take = null, CancellationToken cancellationToken = default)
        {
            // The address is the basketball base address, then conferences/{conferenceId}/teams,
            // with paging appended.
            var uri = uriBuilder.Create(settings.BasketballBaseAddress, "conferences", conferenceId, "teams");
            uri = uriBuilder.AppendPagingParameters(uri, skip, take);
            return webApiClient.Get<PagedResponse<BasketballTeam>>(uri, cancellationToken);
        }

        /// <summary>
        /// <para>
        /// Gets a collection of basketball teams for the specified division
        /// </para>
        /// </summary>
        /// <param name="divisionId">The division ID</param>
        /// <param name="skip">Optional. The number of items to skip</param>
        /// <param name="take">Optional. The number of items to take</param>
        /// <param name="cancellationToken">An optional cancellation token</param>
        /// <returns>A task with paged response containing basketball teams for the specified division. Null if the specified division can not be found or some other error</returns>
        /// <exception cref="Exceptions.ApiCommandsWebErrorException">API error code: 400 - The skip or take parameters are not valid, Synergy error code: 903</exception>
        /// <exception cref="Exceptions.ApiCommandsWebErrorException">API error code: 500 - The api unexpected error occurred, Synergy error code: 901</exception>
        /// <remarks>Requires API version >= 2024.01.05.3552</remarks>
        public Task<PagedResponse<BasketballTeam>> GetByDivision(string divisionId, int? skip = null, int? take = null, CancellationToken cancellationToken = default)
        {
            // The address is the basketball base address, then divisions/{divisionId}/teams, with
            // paging appended.
            var uri = uriBuilder.Create(settings.BasketballBaseAddress, "divisions", divisionId, "teams");
            uri = uriBuilder.AppendPagingParameters(uri, skip, take);
            return webApiClient.Get<PagedResponse<BasketballTeam>>(uri, cancellationToken);
        }

        /// <summary>
        /// <para>
        /// Gets a collection of basketball teams with stats for the specified competition or league and season combination
        /// </para>
        /// </summary>
        /// <param name="leagueId">The league ID</param>
        /// <param name="divisionId">Optional. The division ID to use</param>
        /// <param name="competitionId">Optional. The competition ID to use. If not specified, all combinations competitions will be used</param>
        /// <param name="seasonId">Optional. The season ID to use</param>
        /// <param name="cancellationToken">An optional cancellation token</param>
        /// <returns>A task with paged response containing basketball teams for the specified competition or league and season combination that played in the requested division. Null if the specified learn can not be found or some other error</returns>
        /// <exception cref="Exceptions.ApiCommandsWebErrorException">API error code: 400 - The specified league value is not valid, Synergy error code: 1002</exception>
        /// <exception cref="Exceptions.ApiCommandsWebErrorException">API error code: 500 - The api unexpected error occurred, Synergy error code: 901</exception>
        public Task<PagedResponse<BasketballTeam>> GetTeamsWithStatsAsync(string leagueId, string divisionId, string competitionId, string seasonId,
            CancellationToken cancellationToken = default)
        {
            // Converts the flat arguments into a request object and sends it through
            // GetTeamsWithStats.
            var request = new GetTeamsWithStatsRequest();
            request.LeagueId = leagueId;
            request.SeasonId = seasonId;
            // The key is built from the league id. With no competition, league "L1" gives
            // "L1:ALL". With competition "C9" it gives "L1:COMP:C9".
            request.CompetitionDefinitionKey = string.IsNullOrEmpty(competitionId) ? $"{leagueId}:ALL" : $"{leagueId}:COMP:{competitionId}";
            // A single division becomes a one-item array. An empty division id sends null, which
            // applies no division filter.
            request.DivisionIds = !string.IsNullOrEmpty(divisionId) ? new [] { divisionId } : null;
            return GetTeamsWithStats(request, cancellationToken);
        }

        /// <summary>
        /// <para>
        /// Gets a collection of basketball teams with stats for the specified competition or league and season combination
        /// </para>
        /// </summary>
        /// <param name="request">The get teams with stats request</param>
        /// <param name="cancellationToken">An optional cancellation token</param>
        /// <returns>A task with paged response containing basketball teams for the specified competition or league and season combination that played in the requested division. Null if the specified learn can not be found or some other error</returns>
        /// <exception cref="Exceptions.ApiCommandsWebErrorException">API error code: 400 - The specified league value is not valid, Synergy error code: 1002</exception>
        /// <exception cref="Exceptions.ApiCommandsWebErrorException">API error code: 500 - The api unexpected error occurred, Synergy error code: 901</exception>
        public Task<PagedResponse<BasketballTeam>> GetTeamsWithStats(GetTeamsWithStatsRequest request,
            CancellationToken cancellationToken = default)
        {
            // The league id appears in the path and also travels in the request body, so both come
            // from request.LeagueId.
            var uri = uriBuilder.Create(settings.BasketballBaseAddress, "leagues", request.LeagueId, "teamswithstats");
            // Sent as a POST so the request object can go in the body instead of the query string.
            return webApiClient.Post<GetTeamsWithStatsRequest, PagedResponse<BasketballTeam>>(uri, request, cancellationToken);
        }
    }
}
