/*
 * Practice session contract that inherits read and write operations over PracticeSession and adds
 * a paged current-team lookup, restore by ids and a paged search driven by
 * SearchPracticeSessionParams.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using LanvaLix;
using LanvaLix.Baseball.Practice;

namespace Pelberia.Api.Commands.Baseball
{
    public interface IPracticeSessionCommands : IReadWriteCommands<PracticeSession>, IReadOnlyCommands<PracticeSession>
    {
        Task<PagedResponse<PracticeSession>> GetByCurrentUserTeam(int? skip = default, int? take = default, CancellationToken cancellationToken = default);

        /// <summary>
        /// Restore takes ids as a sequence and returns no value.
        /// </summary>
        Task Restore(IEnumerable<string> ids, CancellationToken cancellationToken = default);

        Task<PagedResponse<PracticeSession>> Search(SearchPracticeSessionParams searchParams, int? skip = default, int? take = default, CancellationToken cancellationToken = default);
    }
}
