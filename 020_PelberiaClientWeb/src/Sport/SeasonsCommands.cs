/*
 * Queries seasons from the sport service, adding league, sport and user-scoped lookups to the
 * read/write operations of ReadWriteCommands. Single-league and sport lookups use GET routes under
 * the bare base address, with paging passed to Create. The multi-league lookups POST a
 * GetByLeaguesRequest whose Skip and Take travel in the body. The array-based lookup sends league
 * ids as query parameters on UrlPath itself. Every method awaits one client call and returns its
 * paged response.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Pelberia.Api.Commands.Sport;
using Pelberia.Client.Web.Transport;
using LanvaLix;
using LanvaLix.Annotation;
using LanvaLix.Sport;
using LanvaLix.Sport.Request;

namespace Pelberia.Client.Web.Sport
{
    public class SeasonsCommands : ReadWriteCommands<Season>, ISeasonsCommands
    {
        private readonly IWebApiClient _webApiClient;
        private readonly IWebClientSettings _settings;
        private readonly IUriBuilder _uriBuilder;

        public SeasonsCommands( IWebApiClient webApiClient
            , IWebClientSettings settings
            , IUriBuilder uriBuilder ) : base( webApiClient, uriBuilder )
        {
            _webApiClient = webApiClient;
            _settings = settings;
            _uriBuilder = uriBuilder;
        }

        /// <summary>
        /// Of this class's own methods, only GetByLeagueList builds on this path; the others start
        /// from SportBaseAddress directly.
        /// </summary>
        protected override string UrlPath => _settings.SportBaseAddress + "/seasons";

        public async Task<PagedResponse<Season>> GetByLeague( string leagueId
                                                             , int? skip = null
                                                             , int? take = null
                                                             , CancellationToken cancellationToken = default( CancellationToken ) )
        {
            // Route leagues/{leagueId}/seasons; the Create overload receives skip and take, so
            // paging is built in the same call.
            var url = _uriBuilder.Create( _settings.SportBaseAddress
                , new[] { "leagues", leagueId, "seasons" }
                , skip, take );

            return await _webApiClient.Get<PagedResponse<Season>>( url, cancellationToken );
        }

        public async Task<PagedResponse<Season>> GetByLeagueUserScoped( string leagueId
                                                             , int? skip = null
                                                             , int? take = null
                                                             , CancellationToken cancellationToken = default( CancellationToken ) )
        {
            // Same route as GetByLeague with a trailing userscoped segment.
            var url = _uriBuilder.Create( _settings.SportBaseAddress
                , new[] { "leagues", leagueId, "seasons", "userscoped" }
                , skip, take );

            return await _webApiClient.Get<PagedResponse<Season>>( url, cancellationToken );
        }
        public async Task<PagedResponse<Season>> GetByLeagues(IEnumerable<string> leagueIds
           , int? skip = null
           , int? take = null
           , CancellationToken cancellationToken = default)
        {
            var url = _uriBuilder.Create(_settings.SportBaseAddress
                , new[] { "leagues", "seasons" });

            // Paging goes in the request body here, not in the query string, so a null skip or
            // take stays null in the request object.
            var request = new GetByLeaguesRequest
            {
                LeagueIds = leagueIds,
                Skip = skip,
                Take = take
            };

            return await _webApiClient.Post<GetByLeaguesRequest, PagedResponse<Season>>(url, request, cancellationToken);
        }

        public async Task<PagedResponse<Season>> GetPublicByLeague( IEnumerable<string> leagueIds
                                                                  , int? skip = null
                                                                  , int? take = null
                                                                  , CancellationToken cancellationToken = default( CancellationToken ) )
        {
            // Sends the same body as GetByLeagues; only the last path segment, publicseasons,
            // differs.
            var url = _uriBuilder.Create( _settings.SportBaseAddress, new[] { "leagues", "publicseasons" } );

            GetByLeaguesRequest request = new GetByLeaguesRequest
                                          {
                                              LeagueIds = leagueIds,
                                              Skip = skip,
                                              Take = take
                                          };

            return await _webApiClient.Post<GetByLeaguesRequest, PagedResponse<Season>>( url, request, cancellationToken );
        }

        public async Task<PagedResponse<Season>> GetByLeagueList( string[] leagueIds
            , int? skip = null
            , int? take = null
            , CancellationToken cancellationToken = default)
        {
            var parameters = new List<KeyValuePair<string, string>>();

            // FillPairs collects pairs keyed leagueids from the array into the list. If it adds
            // none, the count check below skips the query parameters and the URL carries only
            // paging.
            this.FillPairs( parameters, "leagueids", leagueIds );

            // There are no extra segments, so the ids act as filters on the plain seasons
            // collection.
            var url = _uriBuilder.Create( UrlPath );

            if ( parameters.Count > 0 )
                url = _uriBuilder.AppendQueryParameters( url, parameters.ToArray() );

            url = _uriBuilder.AppendPagingParameters( url, skip, take );

            return await _webApiClient.Get<PagedResponse<Season>>( url, cancellationToken );
        }

        public async Task<PagedResponse<Season>> GetBySport( string sportId
                                           , int? skip = null
                                           , int? take = null
                                           , CancellationToken cancellationToken = default( CancellationToken ) )
        {
            // Route sports/{sportId}/seasons, with paging passed to the Create call as in
            // GetByLeague.
            var url = _uriBuilder.Create( _settings.SportBaseAddress, new[] { "sports", sportId, "seasons" }, skip, take );
            return await _webApiClient.Get<PagedResponse<Season>>( url, cancellationToken );
        }
    }
}
