/*
 * Reads team rosters for any player type T derived from Player, plus the leagues, years and teams
 * that rosters exist for. Most routes are built from the bare sport base address; only GetLeagues
 * uses UrlPath. Bulk lookups send their id lists as a POST body, while dates, years and paging
 * stay in the query string. Each method returns the client's task directly without awaiting it.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Pelberia.Api.Commands.Sport;
using Pelberia.Client.Web.Transport;
using LanvaLix;
using LanvaLix.Sport;

namespace Pelberia.Client.Web.Sport
{
    public class TeamRostersCommands<T> : ReadOnlyCommands<TeamRoster<T>>, ITeamRostersCommands<T>
        where T : LanvaLix.Sport.Player
    {
        private readonly IWebApiClient _webApiClient;
        private readonly IWebClientSettings _settings;
        private readonly IUriBuilder _uriBuilder;

        /// <summary>
        /// Only GetLeagues builds on this path; the roster queries below start from
        /// SportBaseAddress.
        /// </summary>
        protected override string UrlPath => _settings.SportBaseAddress + "/teamrosters";

        public TeamRostersCommands( IWebApiClient webApiClient
                                  , IWebClientSettings settings
                                  , IUriBuilder uriBuilder ) : base( webApiClient, uriBuilder )
        {
            _webApiClient = webApiClient;
            _settings = settings;
            _uriBuilder = uriBuilder;
        }

        public Task<PagedResponse<TeamRoster<T>>> GetByTeamAndTimePeriod( string teamId
                                                                 , DateTime startDate
                                                                 , DateTime endDate
                                                                 , int? skip = null
                                                                 , int? take = null
                                                                 , CancellationToken cancellationToken = default( CancellationToken ) )
        {
            // Route teams/{teamId}/roster. Both dates are required and are formatted date-only,
            // then appended in one call, start before end.
            Uri url = _uriBuilder.Create( _settings.SportBaseAddress, new[] { "teams", teamId, "roster" } );
            url = _uriBuilder.AppendQueryParameters( url, new KeyValuePair<string, string>( "startDate", _uriBuilder.FormatDateAsQueryParameter( startDate ) ), new KeyValuePair<string, string>( "endDate", _uriBuilder.FormatDateAsQueryParameter( endDate ) ) );
            url = _uriBuilder.AppendPagingParameters( url, skip, take );

            return _webApiClient.Get<PagedResponse<TeamRoster<T>>>( url, cancellationToken );
        }

        public Task<PagedResponse<TeamRoster<T>>> GetByPlayers( IEnumerable<string> playerIds
                                                               , DateTime? startDate = null
                                                               , DateTime? endDate = null
                                                               , int? skip = null
                                                               , int? take = null
                                                               , CancellationToken cancellationToken = default( CancellationToken ) )
        {
            // Player ids go in the POST body, so a long list does not lengthen the URL; the query
            // carries only the optional dates and paging.
            Uri url = _uriBuilder.Create( _settings.SportBaseAddress, new[] { "players", "roster", "bulk", "get" } );

            // Each bound is added only when set, so a call may send one bound, both or neither.
            if ( startDate.HasValue )
                url = _uriBuilder.AppendQueryParameters( url, new KeyValuePair<string, string>( "startDate", _uriBuilder.FormatDateAsQueryParameter( startDate.Value ) ) );

            if ( endDate.HasValue )
                url = _uriBuilder.AppendQueryParameters( url, new KeyValuePair<string, string>( "endDate", _uriBuilder.FormatDateAsQueryParameter( endDate.Value ) ) );

            url = _uriBuilder.AppendPagingParameters( url, skip, take );

            return _webApiClient.Post<IEnumerable<string>, PagedResponse<TeamRoster<T>>>( url, playerIds, cancellationToken );
        }

        public Task<List<League>> GetLeagues( CancellationToken cancellationToken = default( CancellationToken ) )
        {
            // Returns a plain list with no paging parameters.
            Uri url = _uriBuilder.Create( UrlPath, new[] { "leagues" } );

            return _webApiClient.Get<List<League>>( url, cancellationToken );
        }

        public Task<List<int>> GetYearsByLeagues( IEnumerable<string> leaguesIds
                                                , CancellationToken cancellationToken = default( CancellationToken ) )
        {
            // League ids are posted in the body, and the reply is a bare list of integers with no
            // paging.
            Uri url = _uriBuilder.Create( _settings.SportBaseAddress, new[] { "leagues", "roster", "years", "bulk", "get" } );

            return _webApiClient.Post<IEnumerable<string>, List<int>>( url, leaguesIds, cancellationToken );
        }

        public Task<List<Team>> GetTeamsByLeaguesAndYears( IEnumerable<string> leaguesIds
                                                 , IEnumerable<int> years
                                                 , CancellationToken cancellationToken = default( CancellationToken ) )
        {
            Uri url = _uriBuilder.Create( _settings.SportBaseAddress, new[] { "leagues", "roster", "teams", "bulk", "get" } );
            // Years are joined with commas and no spaces, so years 3 and 4 give the value 3,4; an
            // empty sequence passes the key with an empty string.
            url = _uriBuilder.AppendQueryParameters( url, new KeyValuePair<string, string>( "years", string.Join( ",", years ) ) );

            return _webApiClient.Post<IEnumerable<string>, List<Team>>( url, leaguesIds, cancellationToken );
        }

        public Task<PagedResponse<TeamRoster<T>>> GetByTeamsAndYears( IEnumerable<string> teamsIds
                                                 , IEnumerable<int> years
                                                 , int? skip = null
                                                 , int? take = null
                                                 , CancellationToken cancellationToken = default( CancellationToken ) )
        {
            // Uses the same years encoding as GetTeamsByLeaguesAndYears, with team ids in the body
            // and paging appended after the years.
            Uri url = _uriBuilder.Create( _settings.SportBaseAddress, new[] { "teams", "roster", "bulk", "get" } );
            url = _uriBuilder.AppendQueryParameters( url, new KeyValuePair<string, string>( "years", string.Join( ",", years ) ) );
            url = _uriBuilder.AppendPagingParameters( url, skip, take );

            return _webApiClient.Post<IEnumerable<string>, PagedResponse<TeamRoster<T>>>( url, teamsIds, cancellationToken );
        }
    }
}
