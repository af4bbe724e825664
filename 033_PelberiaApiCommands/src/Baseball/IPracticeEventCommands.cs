/*
 * Practice event contract that inherits read and write operations over PracticeEventEntity and
 * adds session lookups, restore and delete, merge summaries, substitution queries and a batched
 * save, keyed by session ids and a Datasource rather than the Source taken by the report
 * contracts.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using LanvaLix;
using LanvaLix.Baseball.Consolidated.Source;
using LanvaLix.Baseball.Practice;
using LanvaLix.Baseball.MergePlayer;
using LanvaLix.Baseball;

namespace Pelberia.Api.Commands.Baseball
{
    public interface IPracticeEventCommands : IReadWriteCommands<PracticeEventEntity>, IReadOnlyCommands<PracticeEventEntity>
    {
        /// <summary>
        /// onlyAtbats is nullable and null by default, so leaving it out passes null for that
        /// filter.
        /// </summary>
        Task<PagedResponse<PracticeEventEntity>> GetByPracticeSession(string sessionId, Datasource source, bool? onlyAtbats = default, int? skip = default, int? take = default, CancellationToken cancellationToken = default);

        Task Restore(IEnumerable<string> ids, CancellationToken cancellationToken = default);

        /// <summary>
        /// Deletion is scoped to one session and one Datasource together.
        /// </summary>
        Task DeleteBySessionAndSource(string sessionId, Datasource datasource, CancellationToken cancellationToken = default);

        Task<Response<IEnumerable<MergePlayerSessionSummary>>> GetMergePlayerSessionSummaries(string playerId, Datasource datasource, string sportId = null, CancellationToken cancellationToken = default);

        Task<PagedResponse<PracticeEventEntity>> GetSubstitutions(IEnumerable<string> sessionIds, Datasource datasource, int? skip = default, int? take = default, CancellationToken cancellationToken = default);

        /// <summary>
        /// Deletes, updates and inserts arrive in one call as three separate collections, and the
        /// result is a list of strings.
        /// </summary>
        Task<List<string>> SavePracticeSessionEvents(IEnumerable<string> eventIdsToDelete, IEnumerable<PracticeEventEntity> eventsToUpdate, IEnumerable<PracticeEventEntity> eventsToInsert, CancellationToken cancellationToken = default);
    }
}
