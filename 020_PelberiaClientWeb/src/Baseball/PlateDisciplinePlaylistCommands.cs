/*
 * Asks the baseball web API for a paged playlist of event entities that match a plate discipline
 * descriptor. The constructor stores the client, settings and URI builder. GeneratePlaylist joins
 * the base address, fixed segments, the source, skip and take into an address and posts the
 * descriptor.
 */
using System.Threading;
using System.Threading.Tasks;
using Pelberia.Api.Commands.Baseball;
using Pelberia.Client.Web.Transport;
using LanvaLix;
using LanvaLix.Baseball;
using LanvaLix.Baseball.Consolidated;

namespace Pelberia.Client.Web.Baseball
{
    public class PlateDisciplinePlaylistCommands<TEventEntity> : IPlateDisciplinePlaylistCommands<TEventEntity>
        where TEventEntity : BatballEventEntity
    {
        private readonly IWebApiClient webApiClient;
        private readonly IWebClientSettings settings;
        private readonly IUriBuilder uriBuilder;

        public PlateDisciplinePlaylistCommands(IWebApiClient webApiClient, IWebClientSettings settings, IUriBuilder uriBuilder)
        {
            this.webApiClient = webApiClient;
            this.settings = settings;
            this.uriBuilder = uriBuilder;
        }


        public async Task<PagedResponse<TEventEntity>> GeneratePlaylist(PlateDisciplineReportPlaylistDescriptor descriptor, Source source, int? skip = null, int? take = null, CancellationToken cancellationToken = new CancellationToken())
        {
            // No default event types are applied here, so the descriptor's filters reach the
            // server exactly as the caller set them.
            var url = uriBuilder.Create(settings.BaseballBaseAddress, new[] { "platedisciplineplaylist", "render", source.ToString() }, skip, take);

            return await webApiClient.Post<PlateDisciplineReportPlaylistDescriptor, PagedResponse<TEventEntity>>(url, descriptor, cancellationToken);
        }
    }
}
