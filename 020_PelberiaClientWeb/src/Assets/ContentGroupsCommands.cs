/*
 * Client for the assets service's content group endpoints under the assets base plus
 * "/contentgroups". Standard read and write calls come from ReadWriteCommands<ContentGroup>. This
 * class adds lookups by game and by practice session and a bulk restore, each building an address
 * with the URI builder and making a single web API call.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Pelberia.Api.Commands;
using Pelberia.Api.Commands.Assets;
using Pelberia.Client.Web.Transport;
using LanvaLix;
using LanvaLix.Assets;

namespace Pelberia.Client.Web.Assets
{
    public class ContentGroupsCommands : ReadWriteCommands<ContentGroup>, IContentGroupsCommands
    {
        private readonly IWebApiClient webApiClient;
        private readonly IWebClientSettings settings;
        private readonly IUriBuilder uriBuilder;

        public ContentGroupsCommands(IWebApiClient webApiClient, IWebClientSettings settings, IUriBuilder uriBuilder)
            : base(webApiClient, uriBuilder)
        {
            this.webApiClient = webApiClient;
            this.settings = settings;
            this.uriBuilder = uriBuilder;
        }

        public Task<PagedResponse<ContentGroup>> GetByGame(string gameId, int? skip, int? take, CancellationToken cancellationToken)
        {
            // Builds {UrlPath}/game/{gameId} first, then appends paging in a second step; skip and
            // take have no defaults, so callers must pass them, even as null.
            var uri = uriBuilder.Create(UrlPath, "game", gameId);
            uri = uriBuilder.AppendPagingParameters(uri, skip, take);
            return webApiClient.Get<PagedResponse<ContentGroup>>(uri, cancellationToken);
        }

        public Task<PagedResponse<ContentGroup>> GetByPracticeSessionId(string practiceSessionId, int? skip = null, int? take = null, CancellationToken cancellationToken = default) =>
            webApiClient.Get<PagedResponse<ContentGroup>>(uriBuilder.Create(UrlPath, new[] { "practice-session", practiceSessionId }, skip, take), cancellationToken);

        /// <summary>
        /// The ids are the PUT body for {UrlPath}/restore/bulk.
        /// </summary>
        public async Task Restore(IEnumerable<string> ids, CancellationToken cancellationToken = default) =>
            await webApiClient.Put(uriBuilder.Create(UrlPath, "restore", "bulk"), ids, cancellationToken);

        protected override string UrlPath => $"{settings.AssetsBaseAddress}/contentgroups";
    }
}
