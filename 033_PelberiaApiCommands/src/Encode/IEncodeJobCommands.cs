/*
 * Adds to the read-write commands for EncodeJob ways to fetch the next job by server or data
 * center, update a job's status, stage, progress, CPU, processed time, failure reason and asset
 * paths, and end a job by completing, failing or stopping it. Jobs can also be looked up by
 * operations job id, game id or asset id. Only GetJobsByAssetIdAsync takes a cancellation token;
 * no other method here accepts one.
 */
using System;
using System.Threading.Tasks;
using LanvaLix;
using LanvaLix.Encode;

namespace Pelberia.Api.Commands.Encode
{
    public interface IEncodeJobCommands : IReadWriteCommands<EncodeJob>
    {
        /// <summary>
        /// The server and encoder instance are passed as DocumentRef, together with the source
        /// type.
        /// </summary>
        Task<Response<EncodeJob>> GetNextJob(DocumentRef server, DocumentRef encoderInstanceId, EncodeSourceType sourceType);
        Task<Response<EncodeJob>> GetNextJobByDataCenter(DocumentRef dataCenter, DocumentRef encoderInstanceId, EncodeSourceType sourceType);
        /// <summary>
        /// Takes a data center and source type but, unlike the two methods above, no encoder
        /// instance.
        /// </summary>
        Task<Response<EncodeJob>> GetNextJobTerminationRequest(DocumentRef dataCenter, EncodeSourceType sourceType);
        /// <summary>
        /// Returns queue items matching the filter as a paged response.
        /// </summary>
        Task<PagedResponse<EncodingJobQueueItem>> GetEncodingQueue(EncodingQueueFilter filter);
        Task<Response> UpdateStatus(string jobId, EncodeJobStatus status);
        Task<Response> UpdateStage(string jobId, EncodeJobStage stage);
        /// <summary>
        /// percent is a double, so fractional progress can be reported.
        /// </summary>
        Task<Response> UpdateProcessedPercent(string jobId, double percent);
        Task<Response> UpdateCurrentCpu(string jobId, double cpu);
        Task<Response> UpdateProcessedMillis(string jobId, int millis);
        Task<Response> SetFailedReason(string jobId, string failedReason);

        /// <summary>
        /// Marked Obsolete, so each call produces a compiler warning; the attribute's message says
        /// the asset id is filled in when the job is created.
        /// </summary>
        [Obsolete("AssetId populated when EncodeJob is created")]
        Task<Response> UpdateAssetId(string jobId, string AssetId);

        /// <summary>
        /// All four asset locations are set together in one call.
        /// </summary>
        Task<Response> UpdateAssetPaths(
            string jobId,
            string assetStoragePath,
            string assetPublicUrlDelivery,
            string assetPublicUrlCdn,
            string assetPublicUrlDirect);

        /// <summary>
        /// CompleteJob and FailJob take the job as a DocumentRef and return an EncodeJob.
        /// </summary>
        Task<Response<EncodeJob>> CompleteJob(DocumentRef jobId);
        Task<Response<EncodeJob>> FailJob(DocumentRef jobId);

        /// <summary>
        /// Stops an encoding job and sets its status.
        /// </summary>
        /// <param name="operationsJobId">EncodeJobId</param>
        /// <param name="serverId">ServerId</param>
        /// <param name="stopJobStatus">Job Status should be set to this status</param>
        Task<Response<string>> StopEncodingJob(string operationsJobId, string serverId, EncodeJobStatus stopJobStatus);
        /// <summary>
        /// Looks a job up by the same operations job id that StopEncodingJob takes.
        /// </summary>
        Task<Response<EncodeJob>> GetJobByOperationsJobIdAsync(string operationsJobId);
        /// <summary>
        /// skip and take default to null.
        /// </summary>
        Task<PagedResponse<EncodeJob>> GetJobsByGameIdAsync(string gameId, int? skip = null, int? take = null);

        /// <summary>
        /// Get the jobs associated to an asset.
        /// </summary>
        Task<PagedResponse<EncodeJob>> GetJobsByAssetIdAsync(string assetId, int? skip = null, int? take = null, System.Threading.CancellationToken cancellationToken = default);
    }
}
