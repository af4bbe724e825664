/*
 * Client for baseball player repair on the operations service's drt route. It can look up a
 * player's event summary, preview a change from one player id to another across given games, and
 * apply that change. It extends ReadWriteCommands<BaseballPlayerRepairStats> and overrides its
 * UrlPath. The preview and repair calls send requests of the same shape to different paths, with
 * the two player ids in the query string and the game ids as a JSON body.
 */
#region

using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Pelberia.Api.Commands.Operations;
using Pelberia.Client.Web.Transport;
using LanvaLix;
using LanvaLix.Operations.Baseball;
using Newtonsoft.Json;

#endregion

namespace Pelberia.Client.Web.Operations.Baseball
{
    public class PlayerDataRepairCommands : ReadWriteCommands<BaseballPlayerRepairStats>, IPlayerDataRepairCommands
    {
        private readonly IWebApiClient webApiClient;
        private readonly IWebClientSettings settings;
        private readonly IUriBuilder uriBuilder;

        public PlayerDataRepairCommands(IWebApiClient webApiClient,
            IWebClientSettings settings, IUriBuilder uriBuilder) : base(webApiClient, uriBuilder)
        {
            this.webApiClient = webApiClient;
            this.settings = settings;
            this.uriBuilder = uriBuilder;
        }

        protected override string UrlPath => $"{settings.OperationsBaseAddress}/baseball/drt";

        public Task<Response<BaseballPlayerEventSummary>> GetPlayerEventSummary(string playerId, DateTime dateFrom, DateTime dateTo,
            Source source, string leagueId = null, string seasonId = null, CancellationToken cancellationToken = default)
        {
            var path = uriBuilder.Create(UrlPath, "player/summary");
            
            var query = new Dictionary<string, string>();
            // nameof ties each query key to its parameter name, so renaming playerId, leagueId,
            // seasonId, currentPlayerId or newPlayerId also changes the key the server receives;
            // calling ToString on a null id throws NullReferenceException before any request is
            // sent.
            query[nameof(playerId)] = playerId.ToString();
            // Dates use an invariant 24-hour format with whole seconds and no zone or offset, so
            // milliseconds and DateTimeKind are dropped.
            query["dateFrom"] = dateFrom.ToString("yyyy-MM-ddTHH:mm:ss", CultureInfo.InvariantCulture);
            query["dateTo"] = dateTo.ToString("yyyy-MM-ddTHH:mm:ss", CultureInfo.InvariantCulture);
            // Source goes out here by enum member name, not by number.
            query["source"] = source.ToString();
            // Optional filters are omitted when null, empty or whitespace-only rather than sent
            // blank.
            if (!string.IsNullOrWhiteSpace(leagueId))
                query[nameof(leagueId)] = leagueId.ToString();
            if (!string.IsNullOrWhiteSpace(seasonId))
                query[nameof(seasonId)] = seasonId.ToString();

            if (query.Count > 0)
                path = uriBuilder.AppendQueryParameters(path, query.ToArray());

            return webApiClient.Get<Response<BaseballPlayerEventSummary>>(path, cancellationToken);
        }

        public Task<Response<BaseballPlayerRepairStats>> GetPlayerRepairChangesPreview(string currentPlayerId, string newPlayerId,
            ICollection<string> gameIds, CancellationToken cancellationToken = default)
        {
            var path = uriBuilder.Create(UrlPath, "player/repairpreview");

            var query = new Dictionary<string, string>();
            query[nameof(currentPlayerId)] = currentPlayerId.ToString();
            query[nameof(newPlayerId)] = newPlayerId.ToString();

            path = uriBuilder.AppendQueryParameters(path, query.ToArray());

            // Newtonsoft serializes the game ids into a JSON array: g1 and g2 become ["g1","g2"],
            // an empty collection becomes [], and null becomes the literal null.
            return webApiClient.Post<Response<BaseballPlayerRepairStats>>(path, JsonConvert.SerializeObject(gameIds), cancellationToken);
        }

        public Task<Response<BaseballPlayerRepairStats>> RepairPlayer(string currentPlayerId, string newPlayerId,
            ICollection<string> gameIds, CancellationToken cancellationToken = default)
        {
            var path = uriBuilder.Create(UrlPath, "player/repair");

            var query = new Dictionary<string, string>();
            query[nameof(currentPlayerId)] = currentPlayerId.ToString();
            query[nameof(newPlayerId)] = newPlayerId.ToString();
            path = uriBuilder.AppendQueryParameters(path, query.ToArray());

            return webApiClient.Post<Response<BaseballPlayerRepairStats>>(path, JsonConvert.SerializeObject(gameIds), cancellationToken);
        }
    }
}
