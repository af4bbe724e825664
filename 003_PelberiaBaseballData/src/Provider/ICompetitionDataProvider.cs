/*
 * Declares lookup of a competition by id or by several league ids, and insertion of one
 * competition.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using LanvaLix.Sport;

namespace Pelberia.Baseball.Data.Provider
{
    public interface ICompetitionDataProvider
    {
        Task<Competition> GetById(string competitionId, CancellationToken cancellation = default);

        /// <summary>
        /// syncToOffline stays false unless the caller passes true.
        /// </summary>
        Task<IEnumerable<Competition>> GetByLeague(IEnumerable<string> leagueIds, bool syncToOffline = false, CancellationToken cancellation = default);

        Task Insert(Competition competition);
    }
}
