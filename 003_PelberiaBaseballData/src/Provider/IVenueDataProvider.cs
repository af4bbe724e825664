/*
 * Reads venues by sport, optionally flagged for offline sync, or reads them by id. It also inserts
 * or updates batches of venues.
 */
using LanvaLix.Sport;

namespace Pelberia.Baseball.Data.Provider;

public interface IVenueDataProvider
{
    Task<IEnumerable<Venue>> GetBySport(String sportId, bool syncToOffline = false, CancellationToken cancellation = default);

    Task<IEnumerable<Venue>> GetById(IEnumerable<String> ids, CancellationToken cancellation = default);
  
    Task Insert(IEnumerable<Venue> venues);
    
    Task Update(IEnumerable<Venue> venues);
}
