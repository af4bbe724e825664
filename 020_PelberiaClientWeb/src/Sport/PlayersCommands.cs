/*
 * Builds request URLs for the player, referee and external-id endpoints of the sport service and
 * sends them through the shared web API client. The generic read/write operations come from
 * ReadWriteCommands. Each query method starts from either the sport base address or UrlPath and
 * adds path segments. It then adds optional query and paging parameters through IUriBuilder and
 * hands the finished Uri to a single Get or Post call. The three injected services are stored once
 * at construction and read on every call. The obsolete personal-details overload packs its
 * arguments into SearchPlayersParams and forwards them to the newer overload.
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
    public class PlayersCommands : ReadWriteCommands<Player>, IPlayersCommands
    {
        /// <summary>
        /// The same client is passed to the base constructor; it is kept here so the extra queries
        /// below can issue GET and POST calls directly.
        /// </summary>
        private readonly IWebApiClient _webApiClient;
        /// <summary>
        /// Only this class holds the settings, since the base constructor does not receive them;
        /// UrlPath and the base-address routes read SportBaseAddress from them on every call.
        /// </summary>
        private readonly IWebClientSettings _settings;
        private readonly IUriBuilder _uriBuilder;

        public PlayersCommands( IWebApiClient webApiClient
                              , IWebClientSettings settings
                              , IUriBuilder uriBuilder ) : base( webApiClient, uriBuilder )
        {
            _webApiClient = webApiClient;
            _settings = settings;
            _uriBuilder = uriBuilder;
        }

        /// <summary>
        /// Recomputed on every access, so a base address X gives X/players. The search, by-id and
        /// external-id routes hang off this path, while the team and referee routes start from the
        /// bare base address.
        /// </summary>
        protected override string UrlPath => _settings.SportBaseAddress + "/players";

        public Task<PagedResponse<Player>> GetByTeam( string teamId
                                                    , int? skip = null
                                                    , int? take = null
                                                    , CancellationToken cancellationToken = default( CancellationToken ) )
        {
            // Routes under the team rather than under /players, giving teams/{teamId}/players;
            // skip and take go to the Create overload that accepts paging values.
            Uri url = _uriBuilder.Create( _settings.SportBaseAddress, new[] { "teams", teamId ,"players"}, skip, take );

            return _webApiClient.Get<PagedResponse<Player>>( url, cancellationToken );
        }

        public Task<PagedResponse<Referee>> GetRefereesBySport( string sportId
                                                              , int? skip = null
                                                              , int? take = null
                                                              , CancellationToken cancellationToken = default( CancellationToken ) )
        {
            // Nested under the sport, giving sports/{sportId}/referees. Paging is added in a
            // separate step, and the reply is typed as referees, not players.
            Uri url = _uriBuilder.Create( _settings.SportBaseAddress
                                        , new[] { "sports", sportId, "referees" } );

            url = _uriBuilder.AppendPagingParameters( url, skip, take );

            return _webApiClient.Get<PagedResponse<Referee>>( url, cancellationToken );
        }

        public Task<PagedResponse<Player>> GetByPersonalDetails( SearchPlayersParams searchParams
                                                               , CancellationToken cancellationToken = default( CancellationToken ) )
        {
            // All three keys go into the list. The birth date passes through
            // FormatDateAsQueryParameter so its text matches the builder's date format.
            var parameters = new List<KeyValuePair<string, string>>
                             {
                                 new KeyValuePair<string, string>( "firstName", searchParams.FirstName ),
                                 new KeyValuePair<string, string>( "lastName", searchParams.LastName ),
                                 new KeyValuePair<string, string>( "birthDate"
                                                                 , _uriBuilder.FormatDateAsQueryParameter( searchParams.BirthDate ) )
                             };

            // Search lives at {UrlPath}/search; the name and date filters travel as query
            // parameters, and no paging parameters are added.
            Uri url = _uriBuilder.Create( UrlPath, new[] { "search" } );

            if ( parameters.Count > 0 )
                url = _uriBuilder.AppendQueryParameters( url, parameters.ToArray() );

            url = _uriBuilder.AppendQueryParameters( url );

            return _webApiClient.Get<PagedResponse<Player>>( url, cancellationToken );
        }

        [Obsolete]
        public Task<PagedResponse<Player>> GetByPersonalDetails( string firstName
                                                               , string lastName
                                                               , DateTime birthDate
                                                               , CancellationToken cancellationToken = default( CancellationToken ) )
        {
            // Wraps the three values in SearchPlayersParams and delegates, so both overloads build
            // the same URL.
            var par = new SearchPlayersParams
                      {
                          FirstName = firstName,
                          LastName = lastName,
                          BirthDate = birthDate
                      };

            return GetByPersonalDetails( par, cancellationToken );
        }

        public Task<PagedResponse<Player>> GetPlayers( string name
                                                     , string sportId
                                                     , int? skip = null
                                                     , int? take = null
                                                     , CancellationToken cancellationToken = default( CancellationToken ) )
        {
            // Shares the searchPlayer route with GetBySport. Here sportid and name are always
            // appended, together in one call, before paging.
            Uri url = _uriBuilder.Create( UrlPath, new[] { "searchPlayer" } );
            url = _uriBuilder.AppendQueryParameters( url, new KeyValuePair<string, string>( "sportid", sportId ), new KeyValuePair<string, string>( "name", name ) );
            url = _uriBuilder.AppendPagingParameters( url, skip, take );

            return _webApiClient.Get<PagedResponse<Player>>( url, cancellationToken );
        }

        public Task<Response<Player>> GetByIid( uint iid, CancellationToken cancellationToken = default( CancellationToken ) )
        {
            // The numeric id becomes a single path segment, so iid 42 yields {UrlPath}/42. The
            // reply is a single-item Response rather than a page.
            Uri url = _uriBuilder.Create( UrlPath, new[] { iid.ToString() }  );

            return _webApiClient.Get<Response<Player>>( url, cancellationToken );
        }

        public Task<PagedResponse<Player>> GetBySport( string sportId
                                                     , DateTime? lastUpdated = null
                                                     , bool? userTeamOwned = null
                                                     , int? skip = null
                                                     , int? take = null
                                                     , CancellationToken cancellationToken = default( CancellationToken ) )
        {
            // Each filter below is appended only when it carries a value. For example, sportId s1
            // with lastUpdated null and userTeamOwned true adds sportId=s1 and userTeamOwned=true,
            // then paging.
            Uri url = _uriBuilder.Create( UrlPath, new[] { "searchPlayer" } );

            if ( !string.IsNullOrEmpty( sportId ) )
                url = _uriBuilder.AppendQueryParameters( url, new KeyValuePair<string, string>( "sportId", sportId ) );
            
            // Uses FormatDateTimeAsQueryParameter, not the date-only formatter used for birth
            // dates and roster ranges in these files.
            if ( lastUpdated.HasValue )
                url = _uriBuilder.AppendQueryParameters( url, new KeyValuePair<string, string>( "lastUpdated", _uriBuilder.FormatDateTimeAsQueryParameter( lastUpdated.Value ) ) );

            // Only true is sent; false and null both leave the parameter out. bool.ToString gives
            // True, which is lowered to true.
            if ( userTeamOwned == true )
                url = _uriBuilder.AppendQueryParameters( url, new KeyValuePair<string, string>( "userTeamOwned", userTeamOwned.Value.ToString().ToLower() ) );

            url = _uriBuilder.AppendPagingParameters( url, skip, take );

            return _webApiClient.Get<PagedResponse<Player>>( url, cancellationToken );
        }

        public async Task<PagedResponse<Player>> SearchByPrefix( string sportId
                                                               , string prefix
                                                               , int? skip = null
                                                               , int? take = null
                                                               , CancellationToken cancellationToken = default( CancellationToken ) )
        {
            // Parameters are added in the order prefix, sportId, then paging, each in its own
            // call.
            Uri url = _uriBuilder.Create( UrlPath, new[] { "searchbyprefix" } );
            url = _uriBuilder.AppendQueryParameters( url, new KeyValuePair<string, string>( "prefix", prefix ) );
            url = _uriBuilder.AppendQueryParameters( url, new KeyValuePair<string, string>( "sportId", sportId ) );
            url = _uriBuilder.AppendPagingParameters( url, skip, take );
            
            return await _webApiClient.Get<PagedResponse<Player>>( url, cancellationToken );
        }

        public async Task<PagedResponse<Player>> GetCurrentUserTeamPlayersWithoutRoster( int? skip = null
                                                                                       , int? take = null
                                                                                       , CancellationToken cancellationToken = default( CancellationToken ) )
        {
            // The path carries no user or team id; the Create overload with skip and take adds the
            // paging.
            Uri url = _uriBuilder.Create( UrlPath, new[] { "currentuserplayerswithoutroster" }, skip, take );

            return await _webApiClient.Get<PagedResponse<Player>>( url, cancellationToken );
        }

        public async Task<IEnumerable<KeyValuePair<string, IEnumerable<Player>>>> GetByExternalIds( ExternalSourceType type
                                                                                                  , IEnumerable<string> ids
                                                                                                  , CancellationToken cancellationToken = default( CancellationToken ) )
        {
            // The enum's integer value becomes a path segment, so a member with value 2 gives
            // {UrlPath}/externalids/2. The ids themselves go in the POST body, not the URL.
            Uri url = _uriBuilder.Create( UrlPath, new[] { "externalids", ((int)type).ToString() } );

            // The reply is a sequence of string keys, each paired with a collection of players,
            // returned as the client deserializes it.
            return await _webApiClient.Post<IEnumerable<string>, IEnumerable<KeyValuePair<string, IEnumerable<Player>>>>( url, ids, cancellationToken );
        }

        public async Task UpdateExternalIds( Dictionary<string, List<ExternalSourceId>> dict
                                           , CancellationToken cancellationToken = default( CancellationToken ) )
        {
            // Posts the whole dictionary as the body to externalids/update. This Post overload
            // takes no response type, so the caller only learns that the call completed.
            Uri url = _uriBuilder.Create( UrlPath, new[] { "externalids", "update" } );

            await _webApiClient.Post<Dictionary<string, List<ExternalSourceId>>>( url, dict, cancellationToken );
        }
    }
}
