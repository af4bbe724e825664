/*
 * Asks the baseball web API to render a BIP playlist for one source and returns the page of event
 * entities from the response. The address is built from the configured baseball base address, the
 * playlist route and the source, with the caller's paging values. The descriptor is then posted to
 * that address. The injected collaborators are the only state.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Pelberia.Api.Commands.Baseball;
using Pelberia.Api.Commands;
using Model = LanvaLix.Baseball;

namespace Pelberia.Client.Web.Baseball
{
    /// <summary>
    /// TEventEntity must derive from BatballEventEntity and sets how each entry of the returned
    /// page is typed.
    /// </summary>
    public class BipPlaylistCommands<TEventEntity> : IBipPlaylistCommands<TEventEntity>
        where TEventEntity : Model.Consolidated.BatballEventEntity
    {

        private readonly Transport.IWebApiClient webApiClient;
        private readonly IWebClientSettings settings;
        private readonly Transport.IUriBuilder uriBuilder;

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="webApiClient">Web API client.</param>
        /// <param name="settings">Settings.</param>
        /// <param name="uriBuilder">URI builder.</param>
        public BipPlaylistCommands(
            Transport.IWebApiClient webApiClient,
            IWebClientSettings settings,
            Transport.IUriBuilder uriBuilder)
        {
            // The collaborators are stored without checks, so a null one fails only when
            // GeneratePlaylist runs.
            this.webApiClient = webApiClient;
            this.settings = settings;
            this.uriBuilder = uriBuilder;
        }

        /// <summary>
        /// Generates BIP playlist and renders result.
        /// </summary>
        /// <param name="descriptor">BIP playlist descriptor.</param>
        /// <param name="source">Source.</param>
        /// <param name="skip">Skip.</param>
        /// <param name="take">Take.</param>        
        /// <param name="cancellationToken">Cancellation token.</param>
        /// <returns>BIP report result entities.</returns>
        public async Task<LanvaLix.PagedResponse<TEventEntity>> GeneratePlaylist(
                    Model.BipReportPlaylistDescriptor descriptor, 
                    LanvaLix.Source source, 
                    int? skip = null, 
                    int? take = null,
                    CancellationToken cancellationToken = default)
        {
            // Skip and take default to null here, so callers may leave them out. Either value goes
            // to the builder unchanged, after the route, action and source-text segments.
            var uri = uriBuilder.Create(settings.BaseballBaseAddress, new string[] { "bipplaylist", "render", source.ToString() }, skip, take);
            // The descriptor is the request body, and the cancellation token goes through to the
            // client call.
            return await webApiClient.Post<Model.BipReportPlaylistDescriptor, LanvaLix.PagedResponse<TEventEntity>>(uri, descriptor, cancellationToken);
        }
    }
}
