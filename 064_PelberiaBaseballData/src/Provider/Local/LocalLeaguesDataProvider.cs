/*
 * Reads leagues by sport or by id from the local permanent store, and writes inserted leagues with
 * Refresh.
 */
using Pelberia.Data.OfflineSupport;
using LanvaLix.Sport;
using System.Linq.Expressions;

namespace Pelberia.Baseball.Data.Provider.Local;

internal sealed class LocalLeaguesDataProvider(IPermanentStore<League> store) : ILocalDataProvider, ILeagueDataProvider
{
    private readonly IPermanentStore<League> _store = store;

    public Task<IEnumerable<League>> GetBySport(string sportId, bool syncToOffline = false, CancellationToken cancellation = default) =>
           _store.QueryAsync(l => l.Sport.Id == sportId, cancellation);

    public Task<IEnumerable<League>> GetScopedBySport(string sportId, CancellationToken cancellation)
    {
        // Returns an empty set on every call, whatever the sport.
        return Task.FromResult(Enumerable.Empty<League>());
    }

    public Task<League> GetById(string leagueId, CancellationToken cancellation = default) =>
        _store.GetAsync(leagueId, cancellation);

    public Task Insert(League league)
    {
        // Refresh writes the league immediately, so the returned task is already complete and
        // carries no failure of its own.
        _store.Refresh(league);
        return Task.CompletedTask;
    }
}
