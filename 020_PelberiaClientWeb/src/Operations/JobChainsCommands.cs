/*
 * Client-side wrapper for job chain operations, building URLs under the operations base address
 * and passing them to the web API client. Identifiers travel in different places per call: as path
 * segments for moving a chain and looking one up by job, as query parameters for abandoning and
 * state lookups, and in the body for the batch lookup by game ids. The web client and uri builder
 * are shared with the ReadWriteCommands base.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Pelberia.Api.Commands.Operations;
using Pelberia.Client.Web.Transport;
using LanvaLix;
using LanvaLix.Operations;

namespace Pelberia.Client.Web.Operations
{
    public class JobChainsCommands : ReadWriteCommands<JobChainTemplate>, IJobChainsCommands
    {
        private readonly IWebApiClient webApiClient;
        private readonly IWebClientSettings settings;
        private readonly IUriBuilder uriBuilder;

        public JobChainsCommands(IWebApiClient webApiClient, IWebClientSettings settings, IUriBuilder uriBuilder)
            : base(webApiClient, uriBuilder)
        {
            this.webApiClient = webApiClient;
            this.settings = settings;
            this.uriBuilder = uriBuilder;
        }

        /// <summary>
        /// Read from settings on each access; every URL in this class starts here.
        /// </summary>
        protected override string UrlPath { get { return settings.OperationsBaseAddress + "/job-chains"; } }

        public Task<Response> MoveJobChain(string chainId, string gameId)
        {
            // The chainId becomes a path segment, and the target game goes in the body as an
            // object with a single gameId property.
            var url = uriBuilder.Create(UrlPath, chainId, "move");
            var body = new
            {
                gameId
            };

            return webApiClient.Post<object, Response>(url, body);
        }

        public Task<Response<string>> AbandonJobChain(string id)
        {
            var url = uriBuilder.Create(UrlPath, "abandon");
            var parameters = new Dictionary<string, string>();
            parameters["id"] = id;
            var urlWitParam = uriBuilder.AppendQueryParameters(url, parameters.ToArray());

            // The id is sent as a query parameter with an empty body, and CancellationToken.None
            // means the caller cannot cancel this request.
            return webApiClient.Post<string, Response<string>>(urlWitParam, string.Empty, CancellationToken.None);
        }

        /// <summary>
        /// A list of pairs is used instead of a dictionary, with both job types sent as integer
        /// enum values.
        /// </summary>
        public Task<Response<ChainRef>> GetActiveGameChainByState(
            string gameId,
            JobType includedJobType,
            JobType? completedJobTypeMarker = null)
        {
            var url = uriBuilder.Create(UrlPath, "active-game-chain-by-state");
            var parameters = new List<KeyValuePair<string, string>>();

            parameters.Add(new KeyValuePair<string, string>("gameId", gameId));
            parameters.Add(new KeyValuePair<string, string>("includedJobType", ((int)includedJobType).ToString()));

            // The marker key is added only when a value is given, so the nullable cast below never
            // sees null.
            if (completedJobTypeMarker != null)
            {
                parameters.Add(new KeyValuePair<string, string>("completedJobTypeMarker", ((int)completedJobTypeMarker).ToString()));
            }
                
            var urlWitParams = uriBuilder.AppendQueryParameters(url, parameters.ToArray());

            return webApiClient.Get<Response<ChainRef>>(urlWitParams, CancellationToken.None);
        }

        public Task<PagedResponse<Chain>> GetChainsByGameIds(IEnumerable<string> ids, int skip = 0, int take = 32767)
        {
            // Paging parameters are always appended, even with the defaults of skip 0 and take
            // 32767.
            var url = uriBuilder.AppendPagingParameters(uriBuilder.Create(UrlPath, "games"), skip, take);
            // The game ids go in the POST body rather than the query.
            return webApiClient.Post<IEnumerable<string>, PagedResponse<Chain>>(url, ids);
        }

        public Task<Response<Chain>> GetChainByJobId(string jobId)
        {
            // The jobId becomes a path segment after job.
            var url = uriBuilder.Create(UrlPath, "job", jobId);
            return webApiClient.Get<Response<Chain>>(url);
        }
    }
}
