/*
 * Requests one page of hitting playlist events from the baseball service, typed as whatever event
 * entity the caller chooses. The descriptor is the POST body, and paging travels in the URL.
 */
using Pelberia.Api.Commands.Baseball;
using LanvaLix;
using LanvaLix.Baseball;
using LanvaLix.Baseball.Consolidated;
using Pelberia.Client.Web.Transport;
using System.Threading;
using System.Threading.Tasks;

namespace Pelberia.Client.Web.Baseball
{
    public class HittingPlaylistCommands<TEventEntity> : IHittingPlaylistCommands<TEventEntity>
        where TEventEntity : BatballEventEntity
    {
        private readonly IWebApiClient webApiClient;
        private readonly IWebClientSettings settings;
        private readonly IUriBuilder uriBuilder;

        public HittingPlaylistCommands(IWebApiClient webApiClient, IWebClientSettings settings, IUriBuilder uriBuilder)
        {
            this.webApiClient = webApiClient;
            this.settings = settings;
            this.uriBuilder = uriBuilder;
        }

        /// <summary>
        /// The path ends in the source's string form. Skip and take go to the builder's paging
        /// overload instead of the descriptor, and the response is read as a page of TEventEntity,
        /// so the generic argument decides how each returned event is read.
        /// </summary>
        public async Task<PagedResponse<TEventEntity>> GeneratePlaylist(HittingReportPlaylistDescriptor descriptor, Source source, int? skip = null, int? take = null, CancellationToken cancellationToken = default(CancellationToken))
        {
            var url = uriBuilder.Create(settings.BaseballBaseAddress, new[] { "hittingplaylist", "render", source.ToString() }, skip, take);

            return await webApiClient.Post<HittingReportPlaylistDescriptor, PagedResponse<TEventEntity>>(url, descriptor, cancellationToken);
        }
    }
}
