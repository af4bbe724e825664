using LanvaLix.Baseball;

namespace Pelberia.Baseball.Data.Provider
{
    /// <summary>
    /// Mirrors the shared-game contract for practice sessions, with an extra playerId filter on
    /// GetSharedToMe.
    /// </summary>
    public interface ISharedPracticeSessionDataProvider
    {
        ISharedPracticeSessionDataProvider Local { get; }
        
        /// <summary>
        /// Gets shared practices sessions
        /// sent by my team
        /// </summary>
        /// <param name="sharedSessionIds">if passed the sharedSessionIds will be filtered</param>
        Task<IEnumerable<SharedPracticeSession>> GetSharedByMyTeam(String sportId, String myTeamId, IEnumerable<String> sharedSessionIds = null, CancellationToken cancellation = default);

        /// <summary>
        /// Gets shared pratices sessions
        /// sent to my team
        /// </summary>
        /// <param name="seasonId">if passed the seasonId will be filtered</param>
        /// <param name="teamIds">if passed the teamIds will be filtered</param>
        /// <param name="playerId">if passed the playerId will be filtered</param>
        Task<IEnumerable<SharedPracticeSession>> GetSharedToMe(String sportId, String myTeamId, String leagueId = null, String seasonId = null, IEnumerable<String> teamIds = null, String playerId = null, CancellationToken cancellation = default);
        
        /// <summary>
        /// syncToOffline true also writes the fetched shared sessions to the offline store.
        /// </summary>
        Task<IEnumerable<SharedPracticeSession>> GetById(IEnumerable<String> sharedSessionIds, bool syncToOffline = false, CancellationToken cancellation = default);

        Task Insert(IEnumerable<SharedPracticeSession> sharedPracticeSessions);
        
        Task Update(IEnumerable<SharedPracticeSession> sharedPracticeSessions);

        Task DeleteById(IEnumerable<String> sharedPracticeSessionIds);

        /// <summary>
        /// Deletes one session shared by the given team; DeleteById works on a batch of ids
        /// instead.
        /// </summary>
        Task DeleteSharedByMyTeam(String myTeamId, String sharedSessionId);

        /// <summary>
        /// Copies one shared session with no request id to track; CopyPracticeSessions returns one
        /// to poll.
        /// </summary>
        Task Copy(String sharedSessionId);

        /// <summary>
        /// Request the copy of practice sessions from another team.
        /// </summary>
        /// <returns>That represents the identification of the copy request (see <see cref="GetCopySharedPracticeSessionsRequest"/>)</returns>
        Task<String> CopyPracticeSessions(IEnumerable<String> sharedSessionIds, CancellationToken cancellation = default);

        /// <summary>
        /// Polls the request whose id CopyPracticeSessions returned.
        /// </summary>
        Task<CopySharedPracticeSessionsRequestEntity> GetCopySharedPracticeSessionsRequest(String requestId, CancellationToken cancellation = default);
    }
}
