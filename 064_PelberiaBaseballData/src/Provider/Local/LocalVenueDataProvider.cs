/*
 * Serves venues from the inherited local store, by sport or by id, with every query expressed as a
 * predicate over Venue.
 */
using Pelberia.Data.OfflineSupport;
using LanvaLix.Sport;

namespace Pelberia.Baseball.Data.Provider.Local;

internal sealed class LocalVenueDataProvider : LocalDataProviderBase<Venue>, IVenueDataProvider
{
    internal LocalVenueDataProvider(
        IPermanentStore<Venue> store,
        IChangesStore<Venue> changeStore,
        IdFactory? idFactory
    ) : base(store, changeStore, idFactory)
    {
    }

    /// <summary>
    /// Venues match on Sport.Id; unlike GetById there is no early return, so the store is always
    /// queried.
    /// </summary>
    public Task<IEnumerable<Venue>> GetBySport(string sportId, bool syncToOffline = false, CancellationToken cancellation = default) => _store.QueryAsync(s => s.Sport.Id == sportId, cancellation);

    public Task<IEnumerable<Venue>> GetById(IEnumerable<string> ids, CancellationToken cancellation = default)
    {
        if (ids.IsEmpty())
        {
            return Task.FromResult(Enumerable.Empty<Venue>());
        }

        return _store.QueryAsync(v => ids.Contains(v.Id), cancellation);
    }
}
