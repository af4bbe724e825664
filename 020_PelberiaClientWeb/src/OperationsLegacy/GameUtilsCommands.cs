/*
 * Asks the legacy game-utilities endpoint to mark one game as finalizing by issuing a PUT with the
 * game id in the query string.
 */
using System.Threading.Tasks;
using Pelberia.Api.Commands.OperationsLegacy;
using System.Threading;
using Pelberia.Client.Web.Transport;

namespace Pelberia.Client.Web.OperationsLegacy
{
    public class GameUtilsCommands : IGameUtilsCommands
    {
        private readonly IWebApiClient webApiClient;
        private readonly IUriBuilder uriBuilder;
        private readonly IWebClientSettings settings;

        protected string UrlPath => settings.OperationsLegacyBaseAddress + "/GameUtils";

        public GameUtilsCommands(IWebApiClient webApiClient, IWebClientSettings settings, IUriBuilder uriBuilder)
        {
            this.webApiClient = webApiClient;
            this.settings = settings;
            this.uriBuilder = uriBuilder;
        }

        public Task SetGameFinalizing(uint gameId)
        {
            var url = uriBuilder.Create(UrlPath, "SetGameFinalizing");
            // The id goes in the query, as gameId=17, not in the body.
            var putUrl = uriBuilder.AppendQueryParameters(url, new System.Collections.Generic.KeyValuePair<string, string>("gameId", gameId.ToString()));

            // The body is an empty string and no cancellation token can be supplied; the returned
            // task carries no result value.
            return webApiClient.Put(putUrl, string.Empty, CancellationToken.None);
        }
    }
}
