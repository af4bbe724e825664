/*
 * Reads and replaces the deprecated player ids linked to one player through the baseball web API.
 * Read results are typed to whichever BatballPlayer subtype the caller chooses.
 */
using Pelberia.Api.Commands.Baseball;
using LanvaLix;
using Pelberia.Client.Web.Transport;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Threading;
using LanvaLix.Sport;

namespace Pelberia.Client.Web.Baseball
{
    public class DeprecatedPlayersCommands<TPlayer> : IDeprecatedPlayersCommands<TPlayer>
        where TPlayer : BatballPlayer
    {
        private readonly IWebApiClient webApiClient;
        private readonly IWebClientSettings settings;
        private readonly IUriBuilder uriBuilder;

        public DeprecatedPlayersCommands(IWebApiClient webApiClient, IWebClientSettings settings, IUriBuilder uriBuilder)
        {
            this.webApiClient = webApiClient;
            this.settings = settings;
            this.uriBuilder = uriBuilder;
        }

        /// <summary>
        /// Built by plain string concatenation each time it is read, so it reflects the base
        /// address the settings hold at that moment. The URI builder then appends further segments,
        /// such as the player id.
        /// </summary>
        private string UrlPath { get => settings.BaseballBaseAddress + "/deprecatedplayers"; }

        public async Task<List<TPlayer>> Get(string playerId, CancellationToken cancellationToken = default)
        {
            return await webApiClient.Get<List<TPlayer>>(uriBuilder.Create(UrlPath, new[] { playerId }), cancellationToken);
        }

        public async Task<Response> Update(string playerId, List<string> deprecatedPlayerIds, CancellationToken cancellationToken = default)
        {
            // The body is an anonymous object whose property names come from the parameter names,
            // so renaming playerId or deprecatedPlayerIds changes the body sent. Unlike Get, the
            // player id does not appear in the URI.
            return await webApiClient.Put<object, Response>(uriBuilder.Create(UrlPath), new { playerId, deprecatedPlayerIds }, cancellationToken);
        }
    }
}
