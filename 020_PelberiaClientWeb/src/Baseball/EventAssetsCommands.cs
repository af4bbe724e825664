/*
 * Fetches event assets for games from the baseball web API, either as full asset objects or as id
 * strings. A single game is read by GET with its id in the path. Many games are read by POST with
 * their ids in the body. The source is a path segment on every route.
 */
using Pelberia.Api.Commands.Baseball;
using LanvaLix;
using LanvaLix.Sport;
using Pelberia.Client.Web.Transport;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Threading;

namespace Pelberia.Client.Web.Baseball
{
    public class EventAssetsCommands : IEventAssetsCommands
    {
        private readonly IWebApiClient webApiClient;
        private readonly IWebClientSettings settings;
        private readonly IUriBuilder uriBuilder;

        public EventAssetsCommands(IWebApiClient webApiClient, IWebClientSettings settings, IUriBuilder uriBuilder)
        {
            this.webApiClient = webApiClient;
            this.settings = settings;
            this.uriBuilder = uriBuilder;
        }

        public async Task<List<EventAsset>> GetAssets(string gameId, Source source, CancellationToken cancellationToken = default)
        {
            return await webApiClient.Get<List<EventAsset>>(uriBuilder.Create(settings.BaseballBaseAddress, new string[] { "eventassets", gameId, source.ToString(), "assets" }), cancellationToken);
        }

        /// <summary>
        /// Same path as GetAssets except for the final ids segment, which makes the server return
        /// plain id strings instead of asset objects.
        /// </summary>
        public async Task<List<string>> GetAssetIds(string gameId, Source source, CancellationToken cancellationToken = default)
        {
            return await webApiClient.Get<List<string>>(uriBuilder.Create(settings.BaseballBaseAddress, new string[] { "eventassets", gameId, source.ToString(), "ids" }), cancellationToken);
        }

        public async Task<List<string>> GetAssetIds(IEnumerable<string> gameIds, Source source, bool asLogged = false, CancellationToken cancellationToken = default)
        {
            // The flag is interpolated into the last segment: false yields ids?asLogged=False and
            // true yields ids?asLogged=True. The game ids travel in the body, so the path has no
            // game id, and the source comes straight after eventassets.
            return await webApiClient.Post<IEnumerable<string>, List<string>>(uriBuilder.Create(settings.BaseballBaseAddress, new string[] { "eventassets", source.ToString(), $"ids?asLogged={asLogged}" }), gameIds, cancellationToken);
        }
    }
}
