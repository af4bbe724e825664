/*
 * Answers conference and division lookups by league from local permanent stores, one store per
 * entity type obtained from the factory when the provider is built. Both lookups share the same
 * shape: an empty league list short-circuits to a completed empty result, and otherwise the store
 * is queried with a predicate that keeps items whose League.Id is among the given ids.
 */
using Pelberia.Data.OfflineSupport;
using LanvaLix.Sport;

namespace Pelberia.Baseball.Data.Provider.Local;

internal sealed class LocalSportDataProvider: ILocalDataProvider, ISportDataProvider
{
    private readonly IPermanentStore<Conference> _conferencesStore;
    private readonly IPermanentStore<Division> _divisionsStore;

    internal LocalSportDataProvider(IPermanentStoreFactory permanentStoreFactory)
    {
        // Each store is created once here and reused by every query for the provider's lifetime.
        _conferencesStore = permanentStoreFactory.Create<Conference>();
        _divisionsStore = permanentStoreFactory.Create<Division>();
    }

    public Task<IEnumerable<Conference>> GetConferencesByLeagues(IEnumerable<string> leagueIds, bool syncToOffline, CancellationToken cancellation = default)
    {
        if (leagueIds.IsEmpty())
        {
            return Task.FromResult(Enumerable.Empty<Conference>());
        }

        return _conferencesStore.QueryAsync(c => leagueIds.Contains(c.League.Id), cancellation);
    }
        
    public Task<IEnumerable<Division>> GetDivisionsByLeagues(IEnumerable<string> leagueIds, bool syncToOffline, CancellationToken cancellation = default)
    {
        if (leagueIds.IsEmpty())
        {
            return Task.FromResult(Enumerable.Empty<Division>());
        }

        return _divisionsStore.QueryAsync(d => leagueIds.Contains(d.League.Id), cancellation);
    }
}
