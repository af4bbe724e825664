/*
 * Declares job commands over the generic read-only VideoAnalysisJob commands. The claim, start,
 * completion, error, failure and keep-alive members each take an agent ID, and all but the claim
 * also take a job ID. The waiting-count, hanging-job and recovery members take no agent. None
 * accepts a CancellationToken.
 */
using System.Threading.Tasks;
using LanvaLix;
using LanvaLix.VideoAnalysis;

namespace Pelberia.Api.Commands.VideoAnalysis
{
    public interface IVideoAnalysisJobCommands : IReadOnlyCommands<VideoAnalysisJob>
    {
        Task<Response<VideoAnalysisJob>> TryClaimAndGetNextJob(string agentId);

        Task<Response> StartJob(string jobId, string agentId);

        Task<Response> CompletePrediction(string jobId, string agentId, int eventCount);

        Task<Response> Error(string jobId, string agentId, string message, bool fatal);

        Task<Response> FailJob(string jobId, string agentId, string errorMessage = null, string errorStackTrace = null);

        Task<Response> MarkJobAlive(string jobId, string agentId);

        Task<Response<WaitingJobsCount>> GetWaitingJobsCount();

        Task<Response<VideoAnalysisJob[]>> GetHangingJobs();

        Task<Response> RecoverJob(string jobId);
    }
}
