/*
 * Practice session player contract that inherits read and write operations over
 * PracticeSessionPlayer and adds paged lookups by one or many session ids, a starting-only lookup
 * and restore by ids.
 */
using System.Threading;
using System.Threading.Tasks;
using LanvaLix;
using LanvaLix.Baseball.Practice;
using System.Collections.Generic;

namespace Pelberia.Api.Commands.Baseball
{
    public interface IPracticeSessionPlayerCommands : IReadWriteCommands<PracticeSessionPlayer>, IReadOnlyCommands<PracticeSessionPlayer>
    {
        Task<PagedResponse<PracticeSessionPlayer>> GetByPracticeSession(string practiceSessionId, int? skip = default, int? take = default, CancellationToken cancellationToken = default);

        /// <summary>
        /// Plural form of GetByPracticeSession that takes a sequence of session ids instead of one.
        /// </summary>
        Task<PagedResponse<PracticeSessionPlayer>> GetByPracticeSessions(IEnumerable<string> practiceSessionIds, int? skip = default, int? take = default, CancellationToken cancellationToken = default);

        /// <summary>
        /// Same parameters as GetByPracticeSessions; only the method name sets this query apart.
        /// </summary>
        Task<PagedResponse<PracticeSessionPlayer>> GetStartingByPracticeSessions(IEnumerable<string> practiceSessionIds, int? skip = default, int? take = default, CancellationToken cancellationToken = default);

        Task Restore(IEnumerable<string> ids, CancellationToken cancellationToken = default);
    }
}
