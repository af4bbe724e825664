/*
 * Declares asynchronous reads, a duplicate search and batched writes for practice sessions.
 */
using LanvaLix.Baseball.Practice;

namespace Pelberia.Baseball.Data.Provider
{
    public interface IPracticeSessionDataProvider
    {
        IPracticeSessionDataProvider Local { get; }

        Task<IEnumerable<PracticeSession>> GetAll(CancellationToken cancellation = default);

        /// <summary>
        /// syncOffline is a nullable bool defaulting to null, so it has three states, unlike the
        /// plain bool sync flags on other providers.
        /// </summary>
        Task<IEnumerable<PracticeSession>> GetByIds(string[] practiceSessionIds, bool? syncOffline = null, CancellationToken cancellation = default);

        /// <summary>
        /// Takes a whole PracticeSession to compare against rather than a set of ids.
        /// </summary>
        Task<IEnumerable<PracticeSession>> SearchForDuplicatePracticeSessions(PracticeSession session, CancellationToken cancellation = default);

        Task Insert(IEnumerable<PracticeSession> sessions);

        Task Update(IEnumerable<PracticeSession> sessions);

        Task DeleteById(IEnumerable<string> sessionIds, bool cleanChangesStore = false);

        Task Undelete(IEnumerable<string> sessionIds);

        /// <summary>
        /// Synchronous, returning a bool for one session id, with no cancellation token.
        /// </summary>
        bool IsCreatedOfflineInSameSession(string sessionId);
    }
}
