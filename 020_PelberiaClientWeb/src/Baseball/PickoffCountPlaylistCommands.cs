/*
 * Requests one page of pickoff count playlist events, posting the caller's descriptor and reading
 * the events back as the chosen entity type.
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
    public class PickoffCountPlaylistCommands<TEventEntity> : IPickoffCountPlaylistCommands<TEventEntity>
        where TEventEntity : BatballEventEntity
    {
        private readonly IWebApiClient webApiClient;
        private readonly IWebClientSettings settings;
        private readonly IUriBuilder uriBuilder;

        public PickoffCountPlaylistCommands(IWebApiClient webApiClient, IWebClientSettings settings, IUriBuilder uriBuilder)
        {
            this.webApiClient = webApiClient;
            this.settings = settings;
            this.uriBuilder = uriBuilder;
        }

        /// <summary>
        /// The source's string form closes the path, while skip and take, both null by default, go
        /// through the builder's paging overload. The response page is read as TEventEntity, so the
        /// generic argument fixes the shape of each event.
        /// </summary>
        public async Task<PagedResponse<TEventEntity>> GeneratePlaylist(PickoffReportPlaylistDescriptor descriptor, Source source, int? skip = null, int? take = null, CancellationToken cancellationToken = default(CancellationToken))
        {
            var url = uriBuilder.Create(settings.BaseballBaseAddress, new[] { "pickoffcountplaylist", "render", source.ToString() }, skip, take);

            return await webApiClient.Post<PickoffReportPlaylistDescriptor, PagedResponse<TEventEntity>>(url, descriptor, cancellationToken);
        }
    }
}
