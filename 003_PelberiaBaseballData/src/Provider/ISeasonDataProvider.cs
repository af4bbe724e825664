/*
 * Declares the contract for reading seasons by id, by one league or by several leagues, and for
 * inserting a single season; each read is asynchronous and cancellable.
 */
using LanvaLix.Sport;

namespace Pelberia.Baseball.Data.Provider;

public interface ISeasonDataProvider
{
    Task<IEnumerable<Season>> GetById(IEnumerable<String> seasonIds, CancellationToken cancellation = default);

    Task<IEnumerable<Season>> GetScopedByLeague(String leagueId, CancellationToken cancellation = default);
    
    Task<IEnumerable<Season>> GetByLeagues(IEnumerable<String> leagueIds, Boolean syncToOffline = false, CancellationToken cancellation = default);

    Task Insert(Season season);    
}
