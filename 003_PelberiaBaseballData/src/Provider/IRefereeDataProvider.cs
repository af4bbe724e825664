/*
 * Declares asynchronous referee lookups by id or by sport, plus batched inserts and updates.
 */
using LanvaLix.Sport;

namespace Pelberia.Baseball.Data.Provider
{
    public interface IRefereeDataProvider
    {
        Task<IEnumerable<Referee>> GetById(IEnumerable<string> ids, CancellationToken cancellation = default);

        /// <summary>
        /// syncToOffline defaults to false.
        /// </summary>
        Task<IEnumerable<Referee>> GetBySport(string sportId, bool syncToOffline = false, CancellationToken cancellation = default);

        Task Insert(IEnumerable<Referee> referees);

        Task Update(IEnumerable<Referee> referees);
    }
}
