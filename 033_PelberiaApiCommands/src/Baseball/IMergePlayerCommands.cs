/*
 * Player merge and repair contract that inherits read and write operations over
 * BaseballPlayerRepairStats and adds summary, preview, repair, merge and status calls, each
 * asynchronous and wrapped in a Response.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using LanvaLix;
using LanvaLix.Baseball.MergePlayer;
using LanvaLix.Operations.Baseball;

namespace Pelberia.Api.Commands.Baseball
{
    public interface IMergePlayerCommands : IReadWriteCommands<BaseballPlayerRepairStats>, IReadOnlyCommands<BaseballPlayerRepairStats>
    {
        /// <summary>
        /// The summary is bounded by a date range and a Source, with leagueId and seasonId optional
        /// and null by default.
        /// </summary>
        Task<Response<BaseballPlayerEventSummary>> GetMergePlayerSummary(string playerId, System.DateTime dateFrom, System.DateTime dateTo, Source source, string leagueId = null, string seasonId = null, CancellationToken cancellationToken = default);

        /// <summary>
        /// Same arguments and return type as PlayerReferenceRepair, so a preview comes back in the
        /// same shape as a repair.
        /// </summary>
        Task<Response<BaseballPlayerRepairStats>> PreviewPlayerRepairChanges(string currentPlayerId, string newPlayerId, List<string> gameIds, CancellationToken cancellationToken = default);

        Task<Response<BaseballPlayerRepairStats>> PlayerReferenceRepair(string currentPlayerId, string newPlayerId, List<string> gameIds, CancellationToken cancellationToken = default);

        /// <summary>
        /// The return type is fully qualified because LanvaLix.Baseball is not imported here;
        /// practice session ids are also passed, which the repair calls do not take.
        /// </summary>
        Task<Response<LanvaLix.Baseball.MergePlayerApiResponse>> MergePlayers(string currentPlayerId, string newPlayerId, List<string> gameIds, List<string> practiceSessionIds, CancellationToken cancellationToken = default);

        Task<Response<MergePlayerRequestApiEntity>> GetMergePlayerRequestStatus(string id, CancellationToken cancellationToken = default);
    }
}
