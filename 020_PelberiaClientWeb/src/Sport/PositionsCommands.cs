/*
 * Reads positions from the sport service, inheriting the generic read-only queries from
 * ReadOnlyCommands and adding lookups by league and by sport. Both methods use the WebApiClient
 * and UriBuilder members exposed by the base and build {UrlPath}/league/{id} or
 * {UrlPath}/sport/{id}. They then append paging and issue one GET.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Pelberia.Api.Commands.Sport;
using Pelberia.Client.Web.Transport;
using LanvaLix;
using LanvaLix.Sport;

namespace Pelberia.Client.Web.Sport
{
    public class PositionsCommands : ReadOnlyCommands<Position>, IPositionsCommands
    {
        public PositionsCommands( IWebApiClient webApiClient
                                  , IWebClientSettings settings
                                  , IUriBuilder uriBuilder ) : base( webApiClient, uriBuilder )
        {
            // A null settings argument throws ArgumentNullException here at construction, since
            // UrlPath reads Settings on every call.
            Settings = settings ?? throw new ArgumentNullException( nameof( settings ) );
        }

        public IWebClientSettings Settings { get; }

        public Task<PagedResponse<Position>> GetByLeagueIdAsync( string leagueId
                                                               , int? skip = null
                                                               , int? take = null
                                                               , CancellationToken cancellationToken = default( CancellationToken ) )
        {
            // The segment is the singular league, so leagueId L1 gives {UrlPath}/league/L1; skip
            // and take are added afterwards.
            Uri url = UriBuilder.Create( UrlPath, new[] { "league", leagueId } );
            url = UriBuilder.AppendPagingParameters( url, skip, take );

            return WebApiClient.Get<PagedResponse<Position>>( url, cancellationToken );
        }

        public Task<PagedResponse<Position>> GetBySportIdAsync( string sportId
                                                              , int? skip = null
                                                              , int? take = null
                                                              , CancellationToken cancellationToken = default( CancellationToken ) )
        {
            // Mirrors the league lookup with a singular sport segment, so sportId S1 gives
            // {UrlPath}/sport/S1.
            Uri url = UriBuilder.Create( UrlPath, new[] { "sport", sportId } );
            url = UriBuilder.AppendPagingParameters( url, skip, take );

            return WebApiClient.Get<PagedResponse<Position>>( url, cancellationToken );
        }

        /// <summary>
        /// Evaluated per access, so it always reflects the SportBaseAddress of the stored settings.
        /// </summary>
        protected override string UrlPath => Settings.SportBaseAddress + "/positions";
    }
}
