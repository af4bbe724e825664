/*
 * Asks the baseball web API for a paged playlist of event entities that match a pitch summary
 * playlist descriptor. Each GeneratePlaylist call builds an address from the base address, fixed
 * segments, the source and the paging values, then posts the descriptor.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Pelberia.Api.Commands.Baseball;
using Pelberia.Client.Web.Transport;
using LanvaLix;
using LanvaLix.Baseball;
using LanvaLix.Baseball.Consolidated;

namespace Pelberia.Client.Web.Baseball
{
    public class PitchSummaryPlaylistCommands<TEventEntity> : IPitchSummaryPlaylistCommands<TEventEntity>
        where TEventEntity : BatballEventEntity
    {
        private readonly IWebApiClient webApiClient;
        private readonly IWebClientSettings settings;
        private readonly IUriBuilder uriBuilder;

        public PitchSummaryPlaylistCommands(IWebApiClient webApiClient, IWebClientSettings settings, IUriBuilder uriBuilder)
        {
            this.webApiClient = webApiClient;
            this.settings = settings;
            this.uriBuilder = uriBuilder;
        }

        /// <summary>
        /// Unlike the plate appearance playlist, the descriptor is sent exactly as given, with no
        /// default filled in. Skip and take are null when omitted.
        /// </summary>
        public async Task<PagedResponse<TEventEntity>> GeneratePlaylist(PitchSummaryPlaylistDescriptor descriptor, Source source, int? skip = null, int? take = null, CancellationToken cancellationToken = new CancellationToken())
        {
            var url = uriBuilder.Create(settings.BaseballBaseAddress, new[] { "pitchsummaryplaylist", "render", source.ToString() }, skip, take);

            return await webApiClient.Post<PitchSummaryPlaylistDescriptor, PagedResponse<TEventEntity>>(url, descriptor, cancellationToken);
        }
    }
}
