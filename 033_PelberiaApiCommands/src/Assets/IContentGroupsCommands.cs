/*
 * Adds to the inherited read-write commands for ContentGroup two paged lookups, one by game and
 * one by practice session, plus a restore by id list.
 */
using LanvaLix;
using LanvaLix.Assets;

using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace Pelberia.Api.Commands.Assets
{
    public interface IContentGroupsCommands :
        IReadWriteCommands<ContentGroup>
    {
        Task<PagedResponse<ContentGroup>> GetByGame(
            string gameId,
            int? skip = null,
            int? take = null,
            CancellationToken cancellationToken = default);

        Task<PagedResponse<ContentGroup>> GetByPracticeSessionId(
            string practiceSessionId,
            int? skip = null,
            int? take = null,
            CancellationToken cancellationToken = default);

        /// <summary>
        /// Takes a batch of ids and returns a bare Task, so there is no per-id result to inspect.
        /// </summary>
        Task Restore(
            IEnumerable<string> ids,
            CancellationToken cancellationToken = default);
    }
}
