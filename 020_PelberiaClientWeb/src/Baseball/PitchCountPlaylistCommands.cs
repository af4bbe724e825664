/*
 * Requests paged pitch count playlists in two variants, the standard one and a fielder one. Both
 * post the same descriptor type and read back the same page type. Their routes differ only by a
 * fielder segment inserted before render, and paging travels in the URL in both.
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
    public class PitchCountPlaylistCommands<TEventEntity> : IPitchCountPlaylistCommands<TEventEntity>
        where TEventEntity : BatballEventEntity
    {
        private readonly IWebApiClient webApiClient;
        private readonly IWebClientSettings settings;
        private readonly IUriBuilder uriBuilder;

        public PitchCountPlaylistCommands(IWebApiClient webApiClient, IWebClientSettings settings, IUriBuilder uriBuilder)
        {
            this.webApiClient = webApiClient;
            this.settings = settings;
            this.uriBuilder = uriBuilder;
        }

        /// <summary>
        /// Skip and take default to null and are handed to the builder's paging overload, and the
        /// source name is the final path segment.
        /// </summary>
        public async Task<PagedResponse<TEventEntity>> GeneratePlaylist(PitchReportPlaylistDescriptor descriptor, Source source, int? skip = null, int? take = null, CancellationToken cancellationToken = default(CancellationToken))
        {
            var url = uriBuilder.Create(settings.BaseballBaseAddress, new[] { "pitchcountplaylist", "render", source.ToString() }, skip, take);

            return await webApiClient.Post<PitchReportPlaylistDescriptor, PagedResponse<TEventEntity>>(url, descriptor, cancellationToken);
        }

        /// <summary>
        /// The extra fielder segment is the only difference from GeneratePlaylist, so the same
        /// descriptor can be posted to either route.
        /// </summary>
        public async Task<PagedResponse<TEventEntity>> GenerateFielderCountPlaylist(PitchReportPlaylistDescriptor descriptor, Source source, int? skip = null, int? take = null, CancellationToken cancellationToken = default(CancellationToken))
        {
            var url = uriBuilder.Create(settings.BaseballBaseAddress, new[] { "pitchcountplaylist", "fielder", "render", source.ToString() }, skip, take);

            return await webApiClient.Post<PitchReportPlaylistDescriptor, PagedResponse<TEventEntity>>(url, descriptor, cancellationToken);
        }
    }
}
