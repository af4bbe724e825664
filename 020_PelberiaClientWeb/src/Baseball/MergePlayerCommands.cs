/*
 * Talks to the baseball service's player endpoints to summarise, preview, repair and merge player
 * references and to poll a merge request's status. Each method builds a URL from the baseball base
 * address and fixed segments. Scalar inputs go into query parameters, while id lists go into the
 * body. The preview and repair calls share identical inputs and differ only in route, so a caller
 * can preview a change and then apply it with the same arguments. None of the methods is async, so
 * an exception thrown while building a URL reaches the caller directly instead of through the
 * returned task.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Pelberia.Api.Commands.Baseball;
using Pelberia.Client.Web.Transport;
using LanvaLix;
using LanvaLix.Baseball;
using LanvaLix.Baseball.MergePlayer;
using LanvaLix.Operations.Baseball;

namespace Pelberia.Client.Web.Baseball
{
    public class MergePlayerCommands : ReadWriteCommands<BaseballPlayerRepairStats>
        , IMergePlayerCommands
    {
        private readonly IWebApiClient webApiClient;
        private readonly IWebClientSettings settings;
        private readonly IUriBuilder uriBuilder;

        /// <summary>
        /// The web client and URI builder are passed to the base class and also kept here. Settings
        /// is only kept here, because the base constructor does not receive it.
        /// </summary>
        public MergePlayerCommands(IWebApiClient webApiClient, IWebClientSettings settings, IUriBuilder uriBuilder)
            : base(webApiClient, uriBuilder)
        {
            this.webApiClient = webApiClient;
            this.settings = settings;
            this.uriBuilder = uriBuilder;
        }

        protected override string UrlPath { get; }

        /// <summary>
        /// Sends the player id, both dates and the source as query parameters, and adds the league
        /// and season only when given. The result is fetched with a GET.
        /// </summary>
        public Task<Response<BaseballPlayerEventSummary>> GetMergePlayerSummary(string playerId, DateTime dateFrom, DateTime dateTo, Source source, string leagueId = null, string seasonId = null, CancellationToken cancellationToken = default(CancellationToken))
        {
            var url = uriBuilder.Create(settings.BaseballBaseAddress, "players", "player", "summary");

            // The dates use a fixed pattern under the invariant culture, so thread culture cannot
            // change digits or separators. The pattern has no fractional seconds or offset, so a
            // time with 250 ms is sent as the whole second, and the DateTime's kind is not
            // conveyed.
            var parameters = new Dictionary<string, string>
            {
                {"playerId", playerId},
                {"dateFrom", dateFrom.ToString("yyyy-MM-ddTHH:mm:ss", CultureInfo.InvariantCulture)},
                {"dateTo", dateTo.ToString("yyyy-MM-ddTHH:mm:ss", CultureInfo.InvariantCulture)},
                {"source", source.ToString()}
            };

            // Null, empty and whitespace-only league or season ids are all left out rather than
            // sent as blank parameters.
            if (!string.IsNullOrWhiteSpace(leagueId))
            {
                parameters["leagueId"] = leagueId;
            }

            if (!string.IsNullOrWhiteSpace(seasonId))
            {
                parameters["seasonId"] = seasonId;
            }

            // The dictionary is turned into an array of key/value pairs because the builder takes
            // pairs as separate arguments.
            if (parameters.Count > 0)
            {
                url = uriBuilder.AppendQueryParameters(url, parameters.ToArray());
            }

            return webApiClient.Get<Response<BaseballPlayerEventSummary>>(url, cancellationToken);
        }

        /// <summary>
        /// The game ids go in the POST body while the two player ids go in the query, and the
        /// result has the same repair-stats shape that the applying call returns.
        /// </summary>
        public Task<Response<BaseballPlayerRepairStats>> PreviewPlayerRepairChanges(string currentPlayerId, string newPlayerId, List<string> gameIds, CancellationToken cancellationToken = default(CancellationToken))
        {
            var url = uriBuilder.Create(settings.BaseballBaseAddress, "players", "player", "repairpreview");

            url = uriBuilder.AppendQueryParameters(url, new Dictionary<string, string>
            {
                { "currentPlayerId", currentPlayerId },
                { "newPlayerId", newPlayerId }
            }.ToArray());

            return webApiClient.Post<List<string>, Response<BaseballPlayerRepairStats>>(url, gameIds, cancellationToken);
        }

        /// <summary>
        /// Takes the same arguments and builds the same query as PreviewPlayerRepairChanges. Only
        /// the final route segment differs.
        /// </summary>
        public Task<Response<BaseballPlayerRepairStats>> PlayerReferenceRepair(string currentPlayerId, string newPlayerId, List<string> gameIds, CancellationToken cancellationToken = default(CancellationToken))
        {
            var url = uriBuilder.Create(settings.BaseballBaseAddress, "players", "player", "repair");

            url = uriBuilder.AppendQueryParameters(url, new Dictionary<string, string>
            {
                { "currentPlayerId", currentPlayerId },
                { "newPlayerId", newPlayerId }
            }.ToArray());

            return webApiClient.Post<List<string>, Response<BaseballPlayerRepairStats>>(url, gameIds, cancellationToken);
        }

        /// <summary>
        /// Unlike the repair calls, every input travels in one request object in the body,
        /// including the practice session ids, and nothing goes in the query.
        /// </summary>
        public Task<Response<MergePlayerApiResponse>> MergePlayers(string currentPlayerId, string newPlayerId, List<string> gameIds, List<string> practiceSessionIds, CancellationToken cancellationToken = default(CancellationToken))
        {
            var url = uriBuilder.Create(settings.BaseballBaseAddress, "players", "merge");

            var request = new CreateMergePlayerApiRequest
            {
                CurrentPlayerId = currentPlayerId,
                NewPlayerId = newPlayerId,
                GameIds = gameIds,
                PracticeSessionIds = practiceSessionIds
            };

            return webApiClient.Post<CreateMergePlayerApiRequest, Response<MergePlayerApiResponse>>(url, request, cancellationToken);
        }

        /// <summary>
        /// The id is embedded between two fixed words inside a single segment argument rather than
        /// passed as a separate segment. The status is read with a GET.
        /// </summary>
        public Task<Response<MergePlayerRequestApiEntity>> GetMergePlayerRequestStatus(string id, CancellationToken cancellationToken = default(CancellationToken))
        {
            var url = uriBuilder.Create(settings.BaseballBaseAddress, $"players", $"mergeplayerrequest/{id}/status");

            return webApiClient.Get<Response<MergePlayerRequestApiEntity>>(url, cancellationToken);
        }
    }
}
