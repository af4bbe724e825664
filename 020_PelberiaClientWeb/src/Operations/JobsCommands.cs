/*
 * Builds the client requests for the operations jobs API. Each method checks its required
 * arguments, then uses uriBuilder to build an address from UrlPath, which is the operations base
 * address plus /jobs. It adds query and paging parameters and hands the address to webApiClient as
 * a GET, PUT or POST. The only shared state is the three collaborators set in the constructor, and
 * no method keeps data between calls. Generic read and write requests come from the
 * ReadWriteCommands<Job> base, which gets the same client and builder. Enums are sent either as
 * numeric text or by name, as noted for each method.
 */
using System;
using Pelberia.Api.Commands.Operations;
using Pelberia.Client.Web.Transport;
using System.Threading.Tasks;
using LanvaLix;
using LanvaLix.Operations;
using LanvaLix.Sport;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using Newtonsoft.Json;

namespace Pelberia.Client.Web.Operations
{
    /// <summary>
    /// Provides web request implementations for operations jobs commands
    /// </summary>
    public class JobsCommands : ReadWriteCommands<Job>, IJobsCommands
    {
        /// <summary>
        /// Kept here as well as passed to the base constructor, so the methods of this class can
        /// send their own requests.
        /// </summary>
        private readonly IWebApiClient webApiClient;
        /// <summary>
        /// Assigned only after the base constructor has run, and read again on every UrlPath
        /// access, so UrlPath can be used only once construction has finished.
        /// </summary>
        private readonly IWebClientSettings settings;
        private readonly IUriBuilder uriBuilder;

        public JobsCommands(IWebApiClient webApiClient, IWebClientSettings settings, IUriBuilder uriBuilder) : base(webApiClient, uriBuilder)
        {
            this.webApiClient = webApiClient;
            this.settings = settings;
            this.uriBuilder = uriBuilder;
        }

        /// <inheritdoc />
        protected override string UrlPath => $"{settings.OperationsBaseAddress}/jobs";
        
        /// <inheritdoc />
        public Task<Response<Job>> GetNextJob(DocumentRef server, JobHandlerType jobHandlerType)
        {
            // The None check runs before the null check on server, so a call that has both
            // problems reports jobHandlerType.
            if (jobHandlerType == JobHandlerType.None)
                throw new ArgumentNullException(nameof(jobHandlerType));

            if (server == null)
                throw new ArgumentNullException(nameof(server));

            // The handler type goes into the path by enum name, between the server id and next.
            var url = uriBuilder.Create(UrlPath, server.Id, jobHandlerType.ToString(), "next");
            return webApiClient.Get<Response<Job>>(url);
        }

        /// <inheritdoc />
        public Task<PagedResponse<Job>> GetByServer(DocumentRef server, JobStatus? status = null, int? skip = null, int? take = null)
        {
            if (server == null)
                throw new ArgumentNullException(nameof(server));

            var uri = uriBuilder.Create(UrlPath, "server", server.Id);
            // A status key is added only when a status is given, using its name from Enum.GetName.
            if (status.HasValue)
                uri = uriBuilder.AppendQueryParameters(uri, new KeyValuePair<string,string>("status", Enum.GetName(typeof(JobStatus), status.Value)));
            // Paging goes last, after any status filter, and skip and take are passed through
            // still nullable.
            uri = uriBuilder.AppendPagingParameters(uri, skip, take);
            return webApiClient.Get<PagedResponse<Job>>(uri);
        }

        /// <inheritdoc />
        public Task<PagedResponse<Job>> GetByJobHandler(DocumentRef jobHandler, int? skip = null, int? take = null)
        {
            if (jobHandler == null)
                throw new ArgumentNullException(nameof(jobHandler));

            // Same shape as GetByServer, with a handler segment and no status filter.
            var uri = uriBuilder.Create(UrlPath, "handler", jobHandler.Id);
            uri = uriBuilder.AppendPagingParameters(uri, skip, take);
            return webApiClient.Get<PagedResponse<Job>>(uri);
        }

        /// <inheritdoc />
        public Task<PagedResponse<Job>> GetByGame(DocumentRef game, int? skip, int? take)
        {
            if (game == null)
                throw new ArgumentNullException(nameof(game));

            // This builds a "game" path, in the same shape as the "handler" path of GetByJobHandler.
            var uri = uriBuilder.Create(UrlPath, "game", game.Id);
            uri = uriBuilder.AppendPagingParameters(uri, skip, take);
            return webApiClient.Get<PagedResponse<Job>>(uri);
        }

        /// <inheritdoc />
        public Task<PagedResponse<Job>> GetByAssignee(string id, JobType[] types = null, JobStatus[] statuses = null, DateTime? maximumPastJobCreationDate = null, int? skip = null, int? take = null)
        {
            // The id key is always added, even when id is null, because it is put into the
            // dictionary with no check.
            var uri = uriBuilder.Create(UrlPath, "assignee");
            var queryParameters = new Dictionary<string, string>
            {
                ["id"] = id
            };
            // Each type gets an indexed key with its numeric value from ToString("d"): two types
            // whose values are 2 and 5 give types[0]=2 and types[1]=5. Each key carries its own
            // index, so duplicate types still get separate entries.
            if (types != null && types.Length > 0)
            {
                var i = 0;
                foreach (var type in types)
                    queryParameters[$"types[{i++}]"] = type.ToString("d");
            }

            // Statuses follow the same indexed numeric pattern, with their own counter starting
            // again at zero.
            if (statuses != null && statuses.Length > 0)
            {
                var i = 0;
                foreach (var status in statuses)
                    queryParameters[$"statuses[{i++}]"] = status.ToString("d");
            }

            if (maximumPastJobCreationDate != null)
            {
                // The "s" format gives the sortable yyyy-MM-ddTHH:mm:ss form with no offset, so
                // the DateTime's kind is not sent.
                queryParameters["maximumPastJobCreationDate"] = maximumPastJobCreationDate.Value.ToString("s");
            }

            // Filters are appended before paging, and ToArray turns the dictionary into the
            // key-value pairs the builder takes.
            uri = uriBuilder.AppendQueryParameters(uri, queryParameters.ToArray());
            uri = uriBuilder.AppendPagingParameters(uri, skip, take);
            return webApiClient.Get<PagedResponse<Job>>(uri);
        }

        /// <inheritdoc />
        public Task<Response<IList<GameRef>>> GetByAssigneeGames(string id, JobType[] types = null)
        {
            // Uses the same id and indexed numeric types query as GetByAssignee, but has no
            // status, date or paging parameters, and reads a list of game references.
            var uri = uriBuilder.Create(UrlPath, "assignee", "games");
            var queryParameters = new Dictionary<string, string>
            {
                ["id"] = id
            };
            if (types != null && types.Length > 0)
            {
                var i = 0;
                foreach (var type in types)
                    queryParameters[$"types[{i++}]"] = type.ToString("d");
            }

            uri = uriBuilder.AppendQueryParameters(uri, queryParameters.ToArray());
            return webApiClient.Get<Response<IList<GameRef>>>(uri);
        }

        /// <inheritdoc />
        public async Task<bool> CancelUnclaimedJob(DocumentRef jobId)
        {
            // The null-conditional check rejects a null reference and a null or empty Id with the
            // same exception.
            if (string.IsNullOrEmpty(jobId?.Id))
                throw new ArgumentNullException(nameof(jobId));

            var queryParameters = new Dictionary<string, string>
            {
                ["id"] = jobId.Id
            };

            // The job id goes in the query here, not in the path as in CompleteJob.
            var uri = uriBuilder.Create(UrlPath, "cancel");
            uri = uriBuilder.AppendQueryParameters(uri, queryParameters.ToArray());
            // The PUT sends an empty body. The response text goes through bool.Parse, which
            // accepts True or False in any case and throws FormatException for any other text.
            return bool.Parse(await webApiClient.Put(uri, string.Empty));
        }

        /// <inheritdoc />
        public Task<Response<Job>> CompleteJob(DocumentRef jobId)
        {
            if (string.IsNullOrEmpty(jobId?.Id))
                throw new ArgumentNullException(nameof(jobId));

            // The id and the action are handed to the builder as one segment string, the id
            // followed by /complete.
            var url = uriBuilder.Create(UrlPath, $"{jobId.Id}/complete");
            return webApiClient.Put<string, Response<Job>>(url, string.Empty);
        }


        /// <inheritdoc />
        public Task<Response<Job>> CompleteJobByIidInference(uint gameId, uint loggerId, JobType phase)
        {
            // The game id is the numeric uint in the path. The loggerId is sent as decimal text
            // and phase by its enum name, unlike the numeric JobType values of GetByAssignee.
            var url = uriBuilder.Create(UrlPath, $"{gameId}/iid-inference/complete");

            var queryParameters = new Dictionary<string, string>
            { 
                ["loggerId"] = loggerId.ToString(),
                ["phase"] = phase.ToString()
            };

            var uri = uriBuilder.AppendQueryParameters(url, queryParameters.ToArray());

            return webApiClient.Put<string, Response<Job>>(uri, string.Empty);
        }

        /// <inheritdoc />
        public Task<PagedResponse<Job>> CreateJobChain(CreateJobChainCommand command)
        {
            var url = uriBuilder.Create(UrlPath, "job-chain");
            // The command object is the POST body, and the reply is read as a paged list of jobs.
            return webApiClient.Post<CreateJobChainCommand, PagedResponse<Job>>(url, command);
        }

        /// <inheritdoc />
        public Task<Response<string>> CloneGameAndAssignJobChain(string userId, string gameId, GameCloneMode gameCloneMode, string leagueId, string competitionId, string gameName, string templateId, JobType loggerJobType, bool paidGame)
        {
            var url = uriBuilder.Create(UrlPath, "baseball/clone-and-assign-game");
            // All nine inputs go in the query and the PUT body stays empty. The enums are sent by
            // name, and paidGame as True or False from bool.ToString.
            var queryParameters = new Dictionary<string, string>
            {
                ["userId"] = userId,
                ["gameId"] = gameId,
                ["gameCloneMode"] = gameCloneMode.ToString(),
                ["gameName"] = gameName,
                ["leagueId"] = leagueId,
                ["competitionId"] = competitionId,
                ["templateId"] = templateId,
                ["loggerJobType"] = loggerJobType.ToString(),
                ["paidGame"] = paidGame.ToString()
            };

            var uri = uriBuilder.AppendQueryParameters(url, queryParameters.ToArray());

            return webApiClient.Put<string, Response<string>>(uri, string.Empty);
        }

        /// <inheritdoc />
        public Task<Response<Job>> CreateEncodingJob(EncodingJob job)
        {
            var url = uriBuilder.Create(UrlPath, "encoding-job-workflow/create");
            // Unlike CreateJobChain, this sends its job object as the body of a PUT.
            return webApiClient.Put<EncodingJob, Response<Job>>(url, job);
        }
        
        /// <inheritdoc />
        public Task<PagedResponse<Job>> GetRunningEncodingJobs(string encoderAddress, int? skip = null, int? take = null)
        {
            // The encoder address filter is appended before paging.
            var uri = uriBuilder.Create(UrlPath, "encoding-job-workflow", "runningjobs");
            var queryParameters = new Dictionary<string, string>
            {
                ["encoderAddress"] = encoderAddress
            };
            uri = uriBuilder.AppendQueryParameters(uri, queryParameters.ToArray());
            uri = uriBuilder.AppendPagingParameters(uri, skip, take);

            return webApiClient.Get<PagedResponse<Job>>(uri);
        }

        /// <inheritdoc />
        public Task<Response<IList<FinalizeEncodingResult>>> FinalizeEncodingJobChain(string chainId, bool overrideWorkflow = false)
        {
            var url = uriBuilder.Create(UrlPath, "encoding-job-workflow", "finalize");
            var queryParameters = new Dictionary<string, string>
            {
                ["chainId"] = chainId,
                ["overrideWorkflow"] = overrideWorkflow.ToString()
            };
            var uri = uriBuilder.AppendQueryParameters(url, queryParameters.ToArray());

            // The cast gives the null body a string type for the call. The chain id and the
            // override flag travel only in the query, and overrideWorkflow becomes False when left
            // at its default.
            return webApiClient.Post<Response<IList<FinalizeEncodingResult>>>(uri, (string)null);
        }

        /// <inheritdoc />
        Task<Response<IList<GameChainMetadata>>> IJobsCommands.GetGameActiveEncodingJobChains(string encoderId)
        {
            // This is an explicit interface implementation, so it can be called only through an
            // IJobsCommands reference, not on a JobsCommands variable.
            var url = uriBuilder.Create(UrlPath, "encoding-job-workflow", "activegamechains");
            var queryParameters = new Dictionary<string, string>
            {
                ["encoderId"] = encoderId
            };

            var uri = uriBuilder.AppendQueryParameters(url, queryParameters.ToArray());

            return webApiClient.Get<Response<IList<GameChainMetadata>>>(uri);
        }

        /// <inheritdoc />
        public Task<Response<IList<GameEncodingValidationResult>>> ValidateGameForEncoding(string id)
        {
            var uri = uriBuilder.Create(UrlPath, "encoding-job-workflow", "validate", "game");
            var queryParameters = new Dictionary<string, string>
            {
                ["id"] = id
            };
            uri = uriBuilder.AppendQueryParameters(uri, queryParameters.ToArray());

            return webApiClient.Get<Response<IList<GameEncodingValidationResult>>>(uri);
        }

        /// <inheritdoc />
        public Task<Response<IList<Job>>> GetActiveJobChainsJobs(string gameId)
        {
            // Uses the job-workflow segment rather than encoding-job-workflow.
            var url = uriBuilder.Create(UrlPath, "job-workflow", "active-game-chains-jobs");
            var queryParameters = new Dictionary<string, string>
            {
                ["gameId"] = gameId
            };
            var uri = uriBuilder.AppendQueryParameters(url, queryParameters.ToArray());
            return webApiClient.Get<Response<IList<Job>>>(uri);
        }

        /// <inheritdoc />
        public Task<Response<Job>> UpdateJobStatus(DocumentRef jobId, JobStatus jobStatus)
        {
            if (string.IsNullOrEmpty(jobId?.Id))
                throw new ArgumentNullException(nameof(jobId));

            // String interpolation puts the status into the path by its enum name, after the id
            // and update-status.
            var url = uriBuilder.Create(UrlPath, $"{jobId.Id}/update-status/{jobStatus}");
            return webApiClient.Put<string, Response<Job>>(url, string.Empty);
        }

        /// <inheritdoc />
        public Task<Response<bool>> ExecuteBaseballPhaseZeroEvaluator(string gameId)
        {
            // Only a null or empty game id is rejected, and it then ends the single segment
            // string.
            if (string.IsNullOrEmpty(gameId))
                throw new ArgumentNullException(nameof(gameId));

            var url = uriBuilder.Create(UrlPath, $"execute-baseball-phase-zero-evaluator/{gameId}");
            return webApiClient.Put<string, Response<bool>>(url, string.Empty);
        }

        /// <summary>
        /// Each bound is added only when it has a value, and is formatted by the builder's
        /// FormatDateTimeAsQueryParameter rather than a fixed pattern. With neither bound no query
        /// is appended. The reply is read as a plain list, not a Response wrapper.
        /// </summary>
        public Task<List<Job>> GetCompletedEncodingJobs(DateTime? from, DateTime? to)
        {
            var parameters = new List<KeyValuePair<string, string>>();
            if (from.HasValue)
            {
                parameters.Add(new KeyValuePair<string, string>("from", uriBuilder.FormatDateTimeAsQueryParameter(from.Value)));
            }

            if (to.HasValue)
            {
                parameters.Add(new KeyValuePair<string, string>("to", uriBuilder.FormatDateTimeAsQueryParameter(to.Value)));
            }

            var url = uriBuilder.Create(UrlPath, "encoding", "completed");
            if (parameters.Count > 0)
            {
                url = uriBuilder.AppendQueryParameters(url, parameters);
            }

            return webApiClient.Get<List<Job>>(url);
        }

        public Task<Response<string>> PublishJobChain(string gameId, string userId, bool completeLastUnit = true)
        {
            // The game id sits between games and publish in the path. The user and the
            // completeLastUnit flag, True by default, go in the query.
            var url = uriBuilder.Create(UrlPath, "games", gameId, "publish");
            url = uriBuilder.AppendQueryParameters(url,
                new KeyValuePair<string, string>("userId", userId),
                new KeyValuePair<string, string>("completeLastUnit", completeLastUnit.ToString()));
            return webApiClient.Put<string, Response<string>>(url, string.Empty);
        }

        public Task<Response> UpdateJobStatusByGameAndType(string gameId, JobType jobType, JobStatus jobStatus)
        {
            // As UpdateJobStatus, the status goes in the path by name.
            var url = uriBuilder.Create(UrlPath, $"games/{gameId}/{jobType}/update-status/{jobStatus}");
            // The game id, the job type name and the status name all go into one path string, and
            // the reply is a Response with no typed payload.
            return webApiClient.Put<string, Response>(url, string.Empty);
        }
    }
}
