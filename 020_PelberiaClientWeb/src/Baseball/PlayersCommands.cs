/*
 * Gives read and write access to players through the baseball web API. The shared behaviour comes
 * from ReadWriteCommands<Player>, and extra player endpoints are added here. The base class
 * receives the client and URI builder, UrlPath tells it where the players resource lives, and the
 * added methods build their addresses under that same path.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Pelberia.Api.Commands.Baseball;
using Pelberia.Client.Web.Transport;
using LanvaLix;
using LanvaLix.Sport;
using System.Threading;

namespace Pelberia.Client.Web.Baseball
{
    public class PlayersCommands : ReadWriteCommands<Player>, IPlayersCommands
    {
        private readonly IWebApiClient webApiClient;
        private readonly IWebClientSettings settings;
        private readonly IUriBuilder uriBuilder;

        public PlayersCommands(IWebApiClient webApiClient, IWebClientSettings settings, IUriBuilder uriBuilder) : base(webApiClient, uriBuilder)
        {
            this.webApiClient = webApiClient;
            this.settings = settings;
            this.uriBuilder = uriBuilder;
        }

        /// <summary>
        /// Read from settings on every access, so a base address B yields B/players with no
        /// caching.
        /// </summary>
        protected override string UrlPath => $"{settings.BaseballBaseAddress}/players";

        public async Task<PagedResponse<Player>> GetCurrentUserTeamPlayersWithoutRoster(int? skip = null, int? take = null, CancellationToken cancellationToken = default)
        {
            var url = uriBuilder.Create(UrlPath, new[] { "currentuserplayerswithoutroster" }, skip, take);
            return await webApiClient.Get<PagedResponse<Player>>(url, cancellationToken);
        }
        public Task<bool> SafeToDelete(string playerId, CancellationToken cancellationToken = default)
        {
            // The id and "/safe-to-delete" are joined into one segment, and a null playerId leaves
            // just "/safe-to-delete". The Get task is returned without awaiting.
            var url = uriBuilder.Create(UrlPath, new[] { playerId + "/safe-to-delete" });
            return webApiClient.Get<bool>(url, cancellationToken);
        }

        public async Task UpdateExternalIds(ExternalSourceType type, Dictionary<string, IEnumerable<ExternalSourceId>> dict, CancellationToken cancellationToken = default)
        {
            // The external source type's string form becomes the last segment, and the dictionary
            // is posted with no response body expected.
            var url = uriBuilder.Create(UrlPath, new[] { "externalids", "update", type.ToString() });
            await webApiClient.Post(url, dict, cancellationToken);
        }
    }
}
