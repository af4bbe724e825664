/*
 * Requests pages of fielding playlist entries from the baseball web API, typed to the caller's
 * BatballEventEntity subtype. The four methods share one pattern: build a route under
 * fieldingplaylist ending in render and the source, pass skip and take to the URI builder, post
 * the descriptor as the body, and await a PagedResponse. They differ only in the route segments
 * placed before render, which select the general, fielder, fielder direction or fielder extra
 * effort playlist.
 */
using Pelberia.Api.Commands.Baseball;
using LanvaLix;
using LanvaLix.Baseball;
using LanvaLix.Baseball.Consolidated;
using Pelberia.Client.Web.Transport;
using System.Threading.Tasks;
using System.Threading;

namespace Pelberia.Client.Web.Baseball
{
    public class FieldingPlaylistCommands<TEventEntity> : IFieldingPlaylistCommands<TEventEntity>
        where TEventEntity : BatballEventEntity
    {
        private readonly IWebApiClient webApiClient;
        private readonly IWebClientSettings settings;
        private readonly IUriBuilder uriBuilder;

        public FieldingPlaylistCommands(IWebApiClient webApiClient, IWebClientSettings settings, IUriBuilder uriBuilder)
        {
            this.webApiClient = webApiClient;
            this.settings = settings;
            this.uriBuilder = uriBuilder;
        }

        public async Task<PagedResponse<TEventEntity>> GeneratePlaylist(FieldingReportPlaylistDescriptor descriptor, Source source, int? skip = default, int? take = default, CancellationToken cancellationToken = default)
        {
            // The general playlist route has no segments between fieldingplaylist and render. The
            // descriptor is sent as given.
            var uri = uriBuilder.Create(settings.BaseballBaseAddress, new string[] { "fieldingplaylist", "render", source.ToString() }, skip, take);
            return await webApiClient.Post<FieldingReportPlaylistDescriptor, PagedResponse<TEventEntity>>(uri, descriptor, cancellationToken);
        }

        public async Task<PagedResponse<TEventEntity>> GenerateFielderPlaylist(FieldingReportPlaylistDescriptor descriptor, Source source, int? skip = default, int? take = default, CancellationToken cancellationToken = default)
        {
            // The added fielder segment selects the fielder playlist. The descriptor type, paging
            // handling and result shape match GeneratePlaylist.
            var uri = uriBuilder.Create(settings.BaseballBaseAddress, new string[] { "fieldingplaylist", "fielder", "render", source.ToString() }, skip, take);
            return await webApiClient.Post<FieldingReportPlaylistDescriptor, PagedResponse<TEventEntity>>(uri, descriptor, cancellationToken);
        }

        public async Task<PagedResponse<TEventEntity>> GenerateFielderDirectionPlaylist(FieldingReportPlaylistDescriptor descriptor, Source source, int? skip = default, int? take = default, CancellationToken cancellationToken = default)
        {
            // Extends the fielder route with a direction segment. A route that ends
            // fieldingplaylist, fielder, direction, render and then the source reaches the
            // direction playlist.
            var uri = uriBuilder.Create(settings.BaseballBaseAddress, new string[] { "fieldingplaylist", "fielder", "direction", "render", source.ToString() }, skip, take);
            return await webApiClient.Post<FieldingReportPlaylistDescriptor, PagedResponse<TEventEntity>>(uri, descriptor, cancellationToken);
        }

        public async Task<PagedResponse<TEventEntity>> GenerateFielderExtraEffortPlaylist(FieldingReportPlaylistDescriptor descriptor, Source source, int? skip = default, int? take = default, CancellationToken cancellationToken = default)
        {
            // Extends the fielder route with an extraeffort segment instead of direction.
            // Everything else matches the other three methods, including null paging passed
            // through when omitted.
            var uri = uriBuilder.Create(settings.BaseballBaseAddress, new string[] { "fieldingplaylist", "fielder", "extraeffort", "render", source.ToString() }, skip, take);
            return await webApiClient.Post<FieldingReportPlaylistDescriptor, PagedResponse<TEventEntity>>(uri, descriptor, cancellationToken);
        }
    }
}
