/*
 * Requests a throwing playlist from the baseball service. The playlist descriptor is POSTed to
 * throwingplaylist/render/{source} under the base address. The reply is returned as a paged list
 * of events typed by TEventEntity.
 */
using System.Threading;
using System.Threading.Tasks;
using Pelberia.Api.Commands;
using Pelberia.Api.Commands.Baseball;
using LanvaLix;
using LanvaLix.Baseball;
using LanvaLix.Baseball.Consolidated;
using Pelberia.Client.Web.Transport;

namespace Pelberia.Client.Web.Baseball
{
    public class ThrowingPlaylistCommands<TEventEntity> : IThrowingPlaylistCommands<TEventEntity>
        where TEventEntity : BatballEventEntity
    {
        private readonly IWebApiClient webApiClient;
        private readonly IWebClientSettings settings;
        private readonly IUriBuilder uriBuilder;

        public ThrowingPlaylistCommands(IWebApiClient webApiClient, IWebClientSettings settings, IUriBuilder uriBuilder)
        {
            this.webApiClient = webApiClient;
            this.settings = settings;
            this.uriBuilder = uriBuilder;
        }

        public async Task<PagedResponse<TEventEntity>> GeneratePlaylist(
            ThrowingReportPlaylistDescriptor descriptor,
            Source source,
            int? skip = null,
            int? take = null,
            CancellationToken cancellationToken = default(CancellationToken))
        {
            // The Source member name ends the path, and skip and take are handed to the Create
            // overload.
            var url = uriBuilder.Create(settings.BaseballBaseAddress, new[] { "throwingplaylist", "render", source.ToString() }, skip, take);
            // The descriptor is the whole POST body, and the response is read as PagedResponse of
            // TEventEntity.
            return await webApiClient.Post<ThrowingReportPlaylistDescriptor, PagedResponse<TEventEntity>>(url, descriptor, cancellationToken);
        }
    }
}
