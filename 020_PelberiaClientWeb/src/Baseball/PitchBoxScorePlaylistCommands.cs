/*
 * Requests one page of pitch box score playlist events, posting the caller's descriptor and
 * reading the events back as the chosen entity type.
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
    public class PitchBoxScorePlaylistCommands<TEventEntity> : IPitchBoxScorePlaylistCommands<TEventEntity>
        where TEventEntity : BatballEventEntity
    {
        private readonly IWebApiClient webApiClient;
        private readonly IWebClientSettings settings;
        private readonly IUriBuilder uriBuilder;

        public PitchBoxScorePlaylistCommands(IWebApiClient webApiClient, IWebClientSettings settings, IUriBuilder uriBuilder)
        {
            this.webApiClient = webApiClient;
            this.settings = settings;
            this.uriBuilder = uriBuilder;
        }

        /// <summary>
        /// The route ends with the source name. Skip and take go through the builder's paging
        /// overload rather than the descriptor, and TEventEntity decides how each returned event is
        /// read.
        /// </summary>
        public async Task<PagedResponse<TEventEntity>> GeneratePlaylist(PitchBoxscorePlaylistDescriptor descriptor, Source source, int? skip = null, int? take = null, CancellationToken cancellationToken = default(CancellationToken))
        {
            var url = uriBuilder.Create(settings.BaseballBaseAddress, new[] { "pitchboxscoreplaylist", "render", source.ToString() }, skip, take);

            return await webApiClient.Post<PitchBoxscorePlaylistDescriptor, PagedResponse<TEventEntity>>(url, descriptor, cancellationToken);
        }
    }
}
