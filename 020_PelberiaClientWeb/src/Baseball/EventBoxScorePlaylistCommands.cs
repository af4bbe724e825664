/*
 * Posts an event box score playlist descriptor to the baseball web API and returns one page of
 * event entities. The entities are typed to the caller's BatballEventEntity subtype. The client
 * sends the descriptor exactly as given, with no checks of its own.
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
    public class EventBoxScorePlaylistCommands<TEventEntity> : IEventBoxScorePlaylistCommands<TEventEntity>
        where TEventEntity : BatballEventEntity
    {
        private readonly IWebApiClient webApiClient;
        private readonly IWebClientSettings settings;
        private readonly IUriBuilder uriBuilder;

        public EventBoxScorePlaylistCommands(IWebApiClient webApiClient, IWebClientSettings settings, IUriBuilder uriBuilder)
        {
            this.webApiClient = webApiClient;
            this.settings = settings;
            this.uriBuilder = uriBuilder;
        }        

        public async Task<PagedResponse<TEventEntity>> GeneratePlaylist(EventBoxscorePlaylistDescriptor descriptor, Source source, int? skip = default, int? take = default, CancellationToken cancellationToken = default)
        {
            // The source goes into the path, skip and take go to the URI builder, and the whole
            // descriptor becomes the body. Null paging values are passed through unchanged.
            var uri = uriBuilder.Create(settings.BaseballBaseAddress, new string[] { "eventboxscoreplaylist", "render", source.ToString() }, skip, take);
            return await webApiClient.Post<EventBoxscorePlaylistDescriptor, PagedResponse<TEventEntity>>(uri, descriptor, cancellationToken);
        }
    }
}
