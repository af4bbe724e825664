/*
 * Asks the baseball web API to render a base running playlist and returns the page of event
 * entities it sends back. It builds the request address from the configured baseball base address,
 * fixed route segments and the chosen source, then posts the playlist descriptor to that address.
 * The only state is the three injected collaborators, so each call stands alone.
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
    /// TEventEntity sets the element type the paged response is read as, and it must derive from
    /// BatballEventEntity.
    /// </summary>
    public class BaseRunningPlaylistCommands<TEventEntity> : IBaseRunningPlaylistCommands<TEventEntity>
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
        public BaseRunningPlaylistCommands(
            Transport.IWebApiClient webApiClient,
            IWebClientSettings settings,
            Transport.IUriBuilder uriBuilder)
        {
            // The collaborators are stored as given, so a null one only fails on the first
            // GeneratePlaylist call.
            this.webApiClient = webApiClient;
            this.settings = settings;
            this.uriBuilder = uriBuilder;
        }

        /// <summary>
        /// Generates base running playlist and renders result.
        /// </summary>
        /// <param name="descriptor">Base running playlist descriptor.</param>
        /// <param name="source">Source.</param>
        /// <param name="skip">Skip.</param>
        /// <param name="take">Take.</param>        
        /// <param name="cancellationToken">Cancellation token.</param>
        /// <returns>Base running report result entities.</returns>
        public async Task<LanvaLix.PagedResponse<TEventEntity>> GeneratePlaylist(
                    Model.BaseRunningPlaylistDescriptor descriptor,
                    LanvaLix.Source source,
                    int? skip,
                    int? take,
                    CancellationToken cancellationToken = default)
        {
            // After the base address come the route, the action and then the source's ToString()
            // text. Skip and take are required parameters here but may be null, and they are
            // passed to the builder unchanged.
            var uri = uriBuilder.Create(settings.BaseballBaseAddress, new string[] { "baserunningplaylist", "render", source.ToString() }, skip, take);
            // The descriptor is the POST body, and the token is passed through so that cancelling
            // it reaches the HTTP call.
            return await webApiClient.Post<Model.BaseRunningPlaylistDescriptor, LanvaLix.PagedResponse<TEventEntity>>(uri, descriptor, cancellationToken);
        }
    }
}
