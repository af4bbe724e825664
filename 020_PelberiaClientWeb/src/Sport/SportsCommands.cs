/*
 * Sport commands with one addition to the inherited read/write set: fetching a sport with or
 * without its metadata. The type is spelled LanvaLix.Sport.Sport because a bare Sport inside this
 * namespace resolves to the enclosing Pelberia.Client.Web.Sport namespace.
 */
using System.Threading;
using System.Threading.Tasks;
using Pelberia.Api.Commands.Sport;
using Pelberia.Client.Web.Transport;
using LanvaLix;
using LanvaLix.Sport;

namespace Pelberia.Client.Web.Sport
{
    public class SportsCommands : ReadWriteCommands<LanvaLix.Sport.Sport>, ISportsCommands
    {
        private readonly IWebApiClient _webApiClient;
        private readonly IWebClientSettings _settings;
        private readonly IUriBuilder _uriBuilder;

        public SportsCommands( IWebApiClient webApiClient
                             , IWebClientSettings settings
                             , IUriBuilder uriBuilder  ) : base( webApiClient, uriBuilder )
        {
            _webApiClient = webApiClient;
            _settings = settings;
            _uriBuilder = uriBuilder;
        }

        public Task<Response<LanvaLix.Sport.Sport>> Get( string id, bool includeMetadata, CancellationToken cancellationToken = default( CancellationToken ) )
        {
            // Without metadata, the inherited Get handles the call. With metadata, the route
            // becomes {UrlPath}/{id}/metadata and is fetched directly.
            if ( !includeMetadata )
                return base.Get( id, cancellationToken );

            var url = _uriBuilder.Create( UrlPath, new[] { id, "metadata" } );
            return _webApiClient.Get<Response<LanvaLix.Sport.Sport>>( url, cancellationToken );
        }

        /// <summary>
        /// Recomputed per access from the stored settings, giving {SportBaseAddress}/sports.
        /// </summary>
        protected override string UrlPath => _settings.SportBaseAddress+"/sports";
    }
}
