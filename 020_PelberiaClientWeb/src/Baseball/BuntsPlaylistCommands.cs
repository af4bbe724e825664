using System;
using System.Threading;
using System.Threading.Tasks;
using Pelberia.Api.Commands.Baseball;
using Pelberia.Api.Commands;
using Model = LanvaLix.Baseball;

namespace Pelberia.Client.Web.Baseball
{
    /// <summary>
    /// This class builds bunt playlists, either the batter view or the fielder view. Both post the
    /// same descriptor type.
    /// </summary>
    public class BuntsPlaylistCommands<TEventEntity> : IBuntsPlaylistCommands<TEventEntity>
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
        public BuntsPlaylistCommands(
            Transport.IWebApiClient webApiClient,
            IWebClientSettings settings,
            Transport.IUriBuilder uriBuilder)
        {
            this.webApiClient = webApiClient;
            this.settings = settings;
            this.uriBuilder = uriBuilder;
        }

        /// <summary>
        /// Generates bunt report playlist and renders result.
        /// </summary>
        /// <param name="descriptor">Bunt report playlist descriptor.</param>
        /// <param name="source">Source.</param>
        /// <param name="skip">Skip.</param>
        /// <param name="take">Take.</param>        
        /// <param name="cancellationToken">Cancellation token.</param>
        /// <returns>Bunts report result entities.</returns>
        public async Task<LanvaLix.PagedResponse<TEventEntity>> GeneratePlaylist(
                    Model.BuntsReportPlaylistDescriptor descriptor, 
                    LanvaLix.Source source, 
                    int? skip = null, 
                    int? take = null,
                    CancellationToken cancellationToken = default)
        {
            // The batter-view route is "buntsplaylist/render/{source}". Paging goes through
            // Create.
            var uri = uriBuilder.Create(settings.BaseballBaseAddress, new string[] { "buntsplaylist", "render", source.ToString() }, skip, take);
            // The same descriptor type as the fielder view is posted, so only the route decides
            // which playlist is built.
            return await webApiClient.Post<Model.BuntsReportPlaylistDescriptor, LanvaLix.PagedResponse<TEventEntity>>(uri, descriptor, cancellationToken);
        }

        /// <summary>
        /// Generates fielder bunt report playlist and renders result.
        /// </summary>
        /// <param name="descriptor">Bunt report playlist descriptor.</param>
        /// <param name="source">Source.</param>
        /// <param name="skip">Skip.</param>
        /// <param name="take">Take.</param>        
        /// <param name="cancellationToken">Cancellation token.</param>
        /// <returns>Bunts report result entities.</returns>
        public async Task<LanvaLix.PagedResponse<TEventEntity>> GenerateFielderBuntsPlaylist(
            Model.BuntsReportPlaylistDescriptor descriptor,
            LanvaLix.Source source,
            int? skip = null,
            int? take = null,
            CancellationToken cancellationToken = default)
        {
            // The extra "fielder" segment is the only difference from GeneratePlaylist. Dropping
            // it would return the batter view for the same descriptor.
            var uri = uriBuilder.Create(settings.BaseballBaseAddress, new string[] { "buntsplaylist", "fielder", "render", source.ToString() }, skip, take);
            // The results have the same paged shape as GeneratePlaylist.
            return await webApiClient.Post<Model.BuntsReportPlaylistDescriptor, LanvaLix.PagedResponse<TEventEntity>>(uri, descriptor, cancellationToken);
        }
    }
}
