#region

using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Pelberia.Api.Commands.Operations;
using Pelberia.Client.Web.Transport;
using LanvaLix;
using LanvaLix.Operations;
using LanvaLix.Operations.PlayerTracking.PTG;

#endregion

namespace Pelberia.Client.Web.Operations.Basketball
{
    /// <summary>
    /// Client for the basketball game pipeline; every call sends its arguments as query parameters
    /// under UrlPath.
    /// </summary>
    public class BasketballGamePipelineCommands : IBasketballGamePipelineCommands
    {
        private readonly IWebApiClient webApiClient;

        private readonly IWebClientSettings settings;

        private readonly IUriBuilder uriBuilder;

        /// <summary>
        /// Base URL Path
        /// </summary>
        protected string UrlPath => $"{settings.OperationsBaseAddress}/game-pipeline/basketball";

        /// <summary>
        /// Initializes a new instance of the <see cref="BasketballGamePipelineCommands" /> class.
        /// </summary>
        /// <param name="webApiClient">web api client</param>
        /// <param name="settings">web client settings</param>
        /// <param name="uriBuilder">uri builder</param>
        public BasketballGamePipelineCommands(IWebApiClient webApiClient, IWebClientSettings settings,
            IUriBuilder uriBuilder)
        {
            this.webApiClient = webApiClient;
            this.settings = settings;
            this.uriBuilder = uriBuilder;
        }

        /// <summary>
        /// Update the current logger assignment state of a game
        /// </summary>
        /// <param name="gameIid">Game IID</param>
        /// <param name="loggerId">Logger to assign</param>
        /// <param name="phase">The phase the logger is assigned to</param>
        /// <returns></returns>
        public Task<Response> LoggerAssignment(uint gameIid, uint loggerId, int phase)
        {
            // The work is carried entirely by the query string; the POST body is an empty string.
            var path = uriBuilder.Create(UrlPath, "logger-assignment");

            var query = new Dictionary<string, string>
            {
                ["gameIid"] = gameIid.ToString(),
                ["loggerId"] = loggerId.ToString(),
                ["phase"] = phase.ToString()
            };

            path = uriBuilder.AppendQueryParameters(path, query.ToArray());

            return webApiClient.Post<Response>(path, string.Empty);
        }

        /// <summary>
        /// Remove the logger assignments on a game
        /// </summary>
        /// <param name="gameIid">Game IID</param>
        /// <param name="phase">The phase the logger is assigned to</param>
        /// <returns></returns>
        public Task<Response> LoggerDeassignment(uint gameIid, int phase)
        {
            // Removes assignments for one phase only; other phases on the same game are not named
            // here.
            var path = uriBuilder.Create(UrlPath, "logger-deassignment");

            var query = new Dictionary<string, string>
            {
                ["gameIid"] = gameIid.ToString(),
                ["phase"] = phase.ToString()
            };

            path = uriBuilder.AppendQueryParameters(path, query.ToArray());

            return webApiClient.Post<Response>(path, string.Empty);
        }

        /// <summary>
        /// Update the priority for a game
        /// </summary>
        /// <param name="gameIid">Game IID</param>
        /// <param name="priority">Priority to update</param>
        /// <returns></returns>
        public Task<Response> UpdateGamePriority(uint gameIid, int priority)
        {
            // Priority is sent as the raw int with no range check on the client side.
            var path = uriBuilder.Create(UrlPath, "update-game-priority");

            var query = new Dictionary<string, string>
            {
                ["gameIid"] = gameIid.ToString(),
                ["priority"] = priority.ToString()
            };

            path = uriBuilder.AppendQueryParameters(path, query.ToArray());

            return webApiClient.Post<Response>(path, string.Empty);
        }

        /// <summary>
        /// Maps the shared JobStatus onto the POI pipeline's own status names before posting.
        /// </summary>
        public Task<Response> POIUpdateStatus(string gameId, string jobId, JobStatus poiJobStatus, string statusMessage)
        {
            var path = uriBuilder.Create(UrlPath, "poi", "status", "update");

            // Any JobStatus other than Processing, Complete or Failed throws before a request is
            // made, so a new JobStatus value must be mapped here.
            POIPipelineStatus status = poiJobStatus switch
            {
                JobStatus.Processing => POIPipelineStatus.Processing,
                JobStatus.Complete => POIPipelineStatus.Completed,
                JobStatus.Failed => POIPipelineStatus.Error,
                _ => throw new ArgumentOutOfRangeException(nameof(poiJobStatus), poiJobStatus, "Invalid job status"),
            };

            var statusRequest = new PoiProcessStatusRequest(gameId, jobId, status, statusMessage);

            return webApiClient.Post<PoiProcessStatusRequest, Response>(path, statusRequest);
        }
    }
}
