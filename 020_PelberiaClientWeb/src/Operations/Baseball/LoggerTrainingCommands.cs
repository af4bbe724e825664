/*
 * Asks the operations service to compare the logger events of two baseball games and returns the
 * comparison result. CompareLoggerEvents builds a GET under the logger-training route, puts the
 * source and target identifiers in the query string and passes the caller's cancellation token
 * through.
 */
#region

using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Pelberia.Api.Commands.Operations;
using Pelberia.Client.Web.Transport;
using LanvaLix;
using LanvaLix.Operations.LoggerTraining;

#endregion

namespace Pelberia.Client.Web.Operations.Baseball
{
    public class LoggerTrainingCommands : ILoggerTrainingCommands
    {
        private readonly IWebApiClient webApiClient;
        private readonly IWebClientSettings settings;
        private readonly IUriBuilder uriBuilder;

        public LoggerTrainingCommands(IWebApiClient webApiClient,
            IWebClientSettings settings, IUriBuilder uriBuilder)
        {
            this.webApiClient = webApiClient;
            this.settings = settings;
            this.uriBuilder = uriBuilder;
        }

        private string UrlPath => $"{settings.OperationsBaseAddress}/baseball/logger-training";

        public Task<Response<ComparisonResult>> CompareLoggerEvents(string sourceGameId, Source sourceEventSource, string targetGameId,
            Source targetEventSource, int? phase, string traineeId = null, CancellationToken ct = default)
        {
            var path = uriBuilder.Create(UrlPath, "compare-games");

            var query = new Dictionary<string, string>();
            query["sourceGameId"] = sourceGameId;
            // Source values are sent as their integer value, not their name, unlike
            // PlayerDataRepairCommands, which sends Source by name.
            query["sourceEventSource"] = ((int)sourceEventSource).ToString();
            query["targetGameId"] = targetGameId;
            query["targetEventSource"] = ((int)targetEventSource).ToString();
            // A null phase still adds the key with a null value, whereas a null, empty or
            // whitespace traineeId is left out of the query entirely.
            query["phase"] = phase?.ToString();
            if (!string.IsNullOrWhiteSpace(traineeId))
                query["traineeId"] = traineeId;
            path = uriBuilder.AppendQueryParameters(path, query.ToArray());

            return webApiClient.Get<Response<ComparisonResult>>(path, ct);
        }
    }
}
