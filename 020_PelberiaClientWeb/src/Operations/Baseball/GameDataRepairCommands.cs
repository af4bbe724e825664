/*
 * Sends repair requests for a single game to the operations service's baseball drt route. Each
 * method builds a path under UrlPath, puts its arguments into a query dictionary, appends them
 * through the URI builder and sends the request with an empty string body, so all input travels in
 * the query string. Cloning uses PUT, while reset and team swap use POST.
 */
#region

using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Pelberia.Api.Commands.Operations;
using Pelberia.Client.Web.Transport;
using LanvaLix;
using LanvaLix.Operations;

#endregion

namespace Pelberia.Client.Web.Operations.Baseball
{
    public class GameDataRepairCommands : IGameDataRepairCommands
    {
        private readonly IWebApiClient webApiClient;
        private readonly IWebClientSettings settings;
        private readonly IUriBuilder uriBuilder;

        public GameDataRepairCommands(IWebApiClient webApiClient,
            IWebClientSettings settings, IUriBuilder uriBuilder)
        {
            this.webApiClient = webApiClient;
            this.settings = settings;
            this.uriBuilder = uriBuilder;
        }

        /// <summary>
        /// Computed on each access from settings, so a changed OperationsBaseAddress applies to the
        /// next request.
        /// </summary>
        private string UrlPath => $"{settings.OperationsBaseAddress}/baseball/drt";

        public Task<Response<string>> CloneGame(string id, GameCloneMode gameCloneMode, string leagueId,
            string competitionId, string gameName, bool paidGame)
        {
            var path = uriBuilder.Create(UrlPath, "game/clone");

            var query = new Dictionary<string, string>();
            query["id"] = id;
            // Enums and bools are sent through ToString, so a bool arrives as True or False and an
            // enum as its member name.
            query["gameCloneMode"] = gameCloneMode.ToString();
            query["gameName"] = gameName;
            query["leagueId"] = leagueId;
            query["competitionId"] = competitionId;
            query["paidGame"] = paidGame.ToString();
            path = uriBuilder.AppendQueryParameters(path, query.ToArray());

            // Only SwapGameTeams accepts a cancellation token; clone and reset pass none, so
            // callers cannot cancel them through these methods.
            return webApiClient.Put<string, Response<string>>(path, string.Empty);
        }

        public Task<Response<DocumentRef>> ResetGame(string id, bool deleteEventsOnly)
        {
            var path = uriBuilder.Create(UrlPath, "game/reset");

            var query = new Dictionary<string, string>();
            query["id"] = id;
            query["deleteEventsOnly"] = deleteEventsOnly.ToString();
            path = uriBuilder.AppendQueryParameters(path, query.ToArray());

            return webApiClient.Post<string, Response<DocumentRef>>(path, string.Empty);
        }

        public Task<Response<GameTeamSwapStats>> SwapGameTeams(string id, SwapTeamMode swapTeamMode,
            CancellationToken cancellationToken = default)
        {
            var path = uriBuilder.Create(UrlPath, "game/teamswap");

            var query = new Dictionary<string, string>();
            query["id"] = id;
            query["swapTeamMode"] = swapTeamMode.ToString();
            path = uriBuilder.AppendQueryParameters(path, query.ToArray());

            return webApiClient.Post<string, Response<GameTeamSwapStats>>(path, string.Empty, cancellationToken);
        }
    }
}
