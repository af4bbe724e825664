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
    /// <summary>
    /// Baseball pipeline client for publishing games and their events.
    /// </summary>
    public class BaseballGamePipelineCommands : IGamePipelineCommands
    {
        private readonly IWebApiClient webApiClient;

        private readonly IWebClientSettings settings;

        private readonly IUriBuilder uriBuilder;

        /// <summary>
        /// Base URL Path
        /// </summary>
        protected string UrlPath => $"{settings.OperationsBaseAddress}/game-pipeline/baseball";

        /// <summary>
        /// Initializes a new instance of the <see cref="BaseballGamePipelineCommands" /> class.
        /// </summary>
        /// <param name="webApiClient">web api client</param>
        /// <param name="settings">web client settings</param>
        /// <param name="uriBuilder">uri builder</param>
        public BaseballGamePipelineCommands(IWebApiClient webApiClient, IWebClientSettings settings,
            IUriBuilder uriBuilder)
        {
            this.webApiClient = webApiClient;
            this.settings = settings;
            this.uriBuilder = uriBuilder;
        }

        /// <summary>
        /// Publish the data set for an assessment type to QA Logger System
        /// </summary>
        /// <param name="gameId">Game id</param>
        /// <param name="userId">user id</param>
        /// <param name="completeQaJobs">Complete qa jobs</param>
        /// <param name="source">Source type</param>
        /// <param name="cancellationToken" >A cancellation token that can be used to cancel the work</param>
        /// <returns></returns>
        public Task<Response<PublishGameResult>> PublishGame(string gameId, string userId, bool completeQaJobs = true,
            Source source = Source.Amalgam, CancellationToken cancellationToken = default)
        {
            var path = uriBuilder.Create(UrlPath, "publish");

            var query = new Dictionary<string, string>();
            query["gameId"] = gameId;
            query["userId"] = userId;
            // bool.ToString gives "True" or "False", so the service receives capitalised values.
            query["completeQaJobs"] = completeQaJobs.ToString();
            // Source is sent as its numeric value; reordering Source members changes what the
            // service receives.
            query["source"] = ((int)source).ToString();
            path = uriBuilder.AppendQueryParameters(path, query.ToArray());

            // The POST carries no body; the cancellation token is passed through to the transport.
            return webApiClient.Post<Response<PublishGameResult>>(path, string.Empty, cancellationToken);
        }
        /// <summary>
        /// Publish the event data set for an assessment type to QA Logger System
        /// </summary>
        /// <param name="gameId">Game id</param>
        /// <param name="userId">user id</param>
        /// <param name="source">Source type</param>
        /// <param name="cancellationToken" >A cancellation token that can be used to cancel the work</param>
        /// <returns></returns>
        public Task<Response<PublishGameResult>> PublishGameEvents(string gameId, string userId, Source source = Source.Amalgam,
            CancellationToken cancellationToken = default)
        {
            // Same parameters as PublishGame minus completeQaJobs, posted to the "events"
            // sub-path.
            var path = uriBuilder.Create(UrlPath, "publish", "events");

            var query = new Dictionary<string, string>();
            query["gameId"] = gameId;
            query["userId"] = userId;
            query["source"] = ((int)source).ToString();
            path = uriBuilder.AppendQueryParameters(path, query.ToArray());

            return webApiClient.Post<Response<PublishGameResult>>(path, string.Empty, cancellationToken);
        }

    }
}
