using LanvaLix.Baseball;

namespace Pelberia.Baseball.Data.Provider
{
    /// <summary>
    /// Shared games go both ways: those my team sent and those other teams sent to me; Local
    /// exposes the offline side.
    /// </summary>
    public interface ISharedGameDataProvider
    {
        ISharedGameDataProvider Local { get; }
        
        /// <summary>
        /// Gets shared games previously shared by my team
        /// </summary>
        /// <param name="sharedGameIds">if passed the sharedGameIds will be filtered</param>
        Task<IEnumerable<SharedGame>> GetSharedByMyTeam(string sportId, string myTeamId, IEnumerable<string> sharedGameIds = null, CancellationToken cancellation = default);

        /// <summary>
        /// Gets shared games shared to my team by other teams
        /// </summary>
        /// <param name="seasonId">if passed the seasonId will be filtered</param>
        /// <param name="teamIds">if passed the teamIds will be filtered</param>
        Task<IEnumerable<SharedGame>> GetSharedToMe(string sportId, string myTeamId, string leagueId = null, string seasonId = null, IEnumerable<string> teamIds = null, string competitionId = null, CancellationToken cancellation = default);
        
        /// <summary>
        /// Passing syncToOffline true also stores the fetched shared games offline.
        /// </summary>
        Task<IEnumerable<SharedGame>> GetById(IEnumerable<String> sharedGameIds, bool syncToOffline = false, CancellationToken cancellation = default);

        Task Insert(IEnumerable<SharedGame> sharedGames);
        
        Task Update(IEnumerable<SharedGame> sharedGames);

        Task DeleteById(IEnumerable<String> sharedGameIds);

        /// <summary>
        /// Takes a single id scoped to my team, unlike DeleteById which takes a batch without a
        /// team.
        /// </summary>
        Task DeleteSharedByMyTeam(String myTeamId, String sharedGameId);

        /// <summary>
        /// Copy takes one shared id and returns nothing, while CopyGames below returns a request id
        /// to poll.
        /// </summary>
        Task Copy(String sharedId);

        /// <summary>
        /// Request the copy of games from another team.
        /// </summary>
        /// <returns>That represents the identification of the copy request (see <see cref="GetCopySharedGamesRequest"/>)</returns>
        Task<String> CopyGames(IEnumerable<String> sharedGameIds, CancellationToken cancellation = default);

        /// <summary>
        /// Pass the id returned by CopyGames to follow that copy request.
        /// </summary>
        Task<CopySharedGamesRequestEntity> GetCopySharedGamesRequest(String requestId, CancellationToken cancellation = default);
    }
}
