/*
 * Requests a paged playlist of plate appearance events from the baseball web API for a descriptor
 * and source. GeneratePlaylist first fills in the descriptor's event types when the caller left
 * them null. It then builds the address with the paging values and posts the descriptor.
 */
using System.Threading;
using System.Threading.Tasks;
using Pelberia.Api.Commands.Baseball;
using Pelberia.Client.Web.Transport;
using LanvaLix;
using LanvaLix.Baseball;
using LanvaLix.Baseball.Consolidated;
using LanvaLix.Baseball.Consolidated.Reports;
using LanvaLix.Baseball.Consolidated.Source;

namespace Pelberia.Client.Web.Baseball
{
    public class PlateAppearancePlaylistCommands<TEventEntity> : IPlateAppearancePlaylistCommands<TEventEntity>
        where TEventEntity : BatballEventEntity
    {
        private readonly IWebApiClient webApiClient;
        private readonly IWebClientSettings settings;
        private readonly IUriBuilder uriBuilder;

        public PlateAppearancePlaylistCommands(IWebApiClient webApiClient, IWebClientSettings settings, IUriBuilder uriBuilder)
        {
            this.webApiClient = webApiClient;
            this.settings = settings;
            this.uriBuilder = uriBuilder;
        }

        public async Task<PagedResponse<TEventEntity>> GeneratePlaylist(PlateAppearancePlaylistDescriptor descriptor, Source source, int? skip = null, int? take = null, CancellationToken cancellationToken = new CancellationToken())
        {
            // The default is written onto the caller's own descriptor, so the caller sees
            // EventTypes set afterwards, and a null descriptor throws here. Only null is replaced,
            // so an empty array is sent as empty.
            descriptor.EventTypes ??= new[] { EventType.PlateAppearance };

            var url = uriBuilder.Create(settings.BaseballBaseAddress, new[] { "plateappearanceplaylistreport", "render", source.ToString() }, skip, take);

            return await webApiClient.Post<PlateAppearancePlaylistDescriptor, PagedResponse<TEventEntity>>(url, descriptor, cancellationToken);
        }
    }
}
