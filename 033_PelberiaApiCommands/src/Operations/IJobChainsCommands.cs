/*
 * Declares job chain commands on top of read and write commands for JobChainTemplate: abandon,
 * move to a game, and look up chains by game or job.
 */
using LanvaLix;
using LanvaLix.Operations;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Pelberia.Api.Commands.Operations
{
    public interface IJobChainsCommands : IReadWriteCommands<JobChainTemplate>
    {
        Task<Response<string>> AbandonJobChain(string id);
        /// <summary>
        /// Takes a chain id and a game id, and returns only a status Response with no payload.
        /// </summary>
        Task<Response> MoveJobChain(string chainId, string gameId);
        /// <summary>
        /// The job type to look for is required; completedJobTypeMarker is optional and null by
        /// default.
        /// </summary>
        Task<Response<ChainRef>> GetActiveGameChainByState(string gameId, JobType includedJobType, JobType? completedJobTypeMarker = null);
        /// <summary>
        /// If callers don't pass paging, skip defaults to 0 and take to 32767.
        /// </summary>
        Task<PagedResponse<Chain>> GetChainsByGameIds(IEnumerable<string> ids, int skip = 0, int take = 32767);
        Task<Response<Chain>> GetChainByJobId(string jobId);
    }
}
