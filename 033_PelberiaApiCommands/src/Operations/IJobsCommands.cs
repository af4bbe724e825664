/*
 * Declares the job lifecycle on top of read and write commands for Job. Servers claim jobs, jobs
 * are queried by server, handler, game or assignee, and jobs are created, completed or
 * re-statused, with a separate group for encoding jobs and their chains. Most results come wrapped
 * in Response or PagedResponse. A few return bare values, which carry no status wrapper.
 */
using LanvaLix;
using LanvaLix.Operations;
using LanvaLix.Sport;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Pelberia.Api.Commands.Operations
{
    public interface IJobsCommands : IReadWriteCommands<Job>
    {
        /// <summary>
        /// A server asks for work here, naming itself and the kind of job handler it runs.
        /// </summary>
        Task<Response<Job>> GetNextJob(DocumentRef server, JobHandlerType jobHandlerType);
        /// <summary>
        /// Returns a bare bool, not a Response.
        /// </summary>
        Task<bool> CancelUnclaimedJob(DocumentRef jobId);
        Task<PagedResponse<Job>> GetByServer(DocumentRef server, JobStatus? status = null, int? skip = null, int? take = null);
        Task<PagedResponse<Job>> GetByJobHandler(DocumentRef jobHandler, int? skip = null, int? take = null);
        /// <summary>
        /// Unlike the sibling queries, skip and take have no defaults, so callers must pass them,
        /// even if only as null.
        /// </summary>
        Task<PagedResponse<Job>> GetByGame(DocumentRef game, int? skip, int? take);
        /// <summary>
        /// Every filter is optional. Null arrays and a null date leave that filter unset in the
        /// call.
        /// </summary>
        Task<PagedResponse<Job>> GetByAssignee(string id, JobType[] types = null, JobStatus[] statuses = null, DateTime? maximumPastJobCreationDate = null, int? skip = null, int? take = null);
        Task<PagedResponse<Job>> CreateJobChain(CreateJobChainCommand command);
        Task<Response<IList<GameRef>>> GetByAssigneeGames(string id, JobType[] types = null);
        Task<Response<Job>> CompleteJob(DocumentRef jobId);
        /// <summary>
        /// Identifies the job by numeric game and logger iids plus the phase, instead of a
        /// DocumentRef.
        /// </summary>
        Task<Response<Job>> CompleteJobByIidInference(uint gameId, uint loggerId, JobType phase);
        Task<Response<Job>> CreateEncodingJob(EncodingJob job);
        Task<PagedResponse<Job>> GetRunningEncodingJobs(string encoderId, int? skip = null, int? take = null);
        /// <summary>
        /// Returns a plain list, not a paged one, with an optional time window at each end.
        /// </summary>
        Task<List<Job>> GetCompletedEncodingJobs(DateTime? from, DateTime? to);
        /// <summary>
        /// overrideWorkflow is false unless the caller passes true.
        /// </summary>
        Task<Response<IList<FinalizeEncodingResult>>> FinalizeEncodingJobChain(string chainId, bool overrideWorkflow = false);
        Task<Response<IList<GameChainMetadata>>> GetGameActiveEncodingJobChains(string encoderId);
        Task<Response<IList<GameEncodingValidationResult>>> ValidateGameForEncoding(string id);
        Task<Response<IList<Job>>> GetActiveJobChainsJobs(string gameId);
        /// <summary>
        /// completeLastUnit is true unless the caller passes false.
        /// </summary>
        Task<Response<string>> PublishJobChain(string gameId, string userId, bool completeLastUnit = true);

        Task<Response<Job>> UpdateJobStatus(DocumentRef jobId, JobStatus jobStatus);
        /// <summary>
        /// Sets the status by game and job type rather than by job id.
        /// </summary>
        Task<Response> UpdateJobStatusByGameAndType(string gameId, JobType jobType, JobStatus jobStatus);
    }
}
