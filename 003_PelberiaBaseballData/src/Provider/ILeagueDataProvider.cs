/*
 * Declares asynchronous league lookups by sport or by id, plus the insertion of one league at a
 * time.
 */
using LanvaLix.Sport;

namespace Pelberia.Baseball.Data.Provider
{
    public interface ILeagueDataProvider
    {
        Task<IEnumerable<League>> GetBySport(string sportId, bool syncToOffline = false, CancellationToken cancellation = default);

        Task<IEnumerable<League>> GetScopedBySport(string sportId, CancellationToken cancellation = default);

        /// <summary>
        /// Returns a single League rather than a collection, unlike the other reads here.
        /// </summary>
        Task<League> GetById(string leagueId, CancellationToken cancellation = default);

        Task Insert(League league);
    }
}
