/*
 * Practice-session service that supplies no data. Its loading, enriching, fetching and
 * cache-clearing calls throw NotSupportedException, while the cache flag, the array getters and
 * the export calls return fixed empty results. Callers get either an immediate exception or
 * nothing, so code that loads sessions cannot rely on this class.
 */
namespace Pelberia.Baseball.Data.Service
{
    /// <summary>
    /// Contains simple practice session _fake_ database queries for development and testing purpose.
    /// </summary>
    public class FakePracticeSessionsDataServiceBase : IPracticeSessionsDataServiceBase
    {
        public Task<IEnumerable<Model.Practice.PracticeSession>> GetPracticeSessionsById(string[] practiceSessionIds, CancellationToken cancellation = default)
        {
            // Throws synchronously instead of returning a faulted task, so the exception surfaces
            // at the call itself, before any await.
            throw new NotSupportedException();
        }

        public Task<Model.Practice.PracticeSession> LoadPracticeSessionWithDetails(string sessionId, CancellationToken cancellation = default)
        {
            throw new NotSupportedException();
        }

        public Task<Model.Practice.PracticeSession> LoadFullPracticeSession(string sessionId, CancellationToken cancellation = default) {
            throw new NotSupportedException();
        }
        

        public Task<IEnumerable<Model.Practice.PracticeSession>> LoadPracticeSessionsWithDetails(bool isBaseball, bool loadPlayers = true, bool loadGroups = true, CancellationToken cancellation = default)
        {
            throw new NotSupportedException();
        }

        public Task EnrichPracticeSessionsWithPlayerAndGroupDetails(IEnumerable<Model.Practice.PracticeSession> sessions, CancellationToken cancellation = default)
        {
            throw new NotSupportedException();
        }

        public Task<IEnumerable<Model.Practice.PracticeSession>> GetPracticeSessions(bool isBaseball, CancellationToken cancellation)
        {
            throw new NotSupportedException();
        }

        public void ClearCachedPracticeSessions()
        {
            // Throws even though HasCachedPracticeSessions reports no cache, so check that flag
            // before clearing.
            throw new NotSupportedException();
        }

        /// <summary>
        /// Always false, and AllPracticeSessions is always empty, which matches a cache that never
        /// fills.
        /// </summary>
        public bool HasCachedPracticeSessions => false;
        public Model.Practice.PracticeSession[] AllPracticeSessions => Array.Empty<Model.Practice.PracticeSession>();

        public Model.Practice.PracticeSession[] GetAllNonTrainingWorkoutPracticeSessions()
            => Array.Empty<Model.Practice.PracticeSession>();

        /// <summary>
        /// Returns empty JSON and an event count of zero.
        /// </summary>
        public Task<(string JsonData, int EventCount)> ExportPracticeSessionEventsAsJson(string baseUrl, Model.Practice.PracticeSession session, string accessToken, CancellationToken cancellation = default)
            => Task.FromResult((string.Empty, 0));

        public Task<IEnumerable<DataContracts.IEventEntity>> GetPracticeSessionEventsForCsvExport(Model.Practice.PracticeSession session, CancellationToken cancellation = default)
            => Task.FromResult(Enumerable.Empty<DataContracts.IEventEntity>());
    }
}
