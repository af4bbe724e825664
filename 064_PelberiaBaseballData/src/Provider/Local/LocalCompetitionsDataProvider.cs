/*
 * Serves competitions from the local permanent store: single lookups by id, lists filtered by
 * league, and inserts written straight into the store.
 */
using System.Linq.Expressions;
using Pelberia.Data.OfflineSupport;
using LanvaLix.Sport;

namespace Pelberia.Baseball.Data.Provider.Local;

internal sealed class LocalCompetitionsDataProvider : ICompetitionDataProvider, ILocalDataProvider
{
	private readonly IPermanentStore<Competition> _store;

	internal LocalCompetitionsDataProvider(IPermanentStore<Competition> store)
	{
		_store = store;
	}

	public Task<Competition> GetById(string competitionId, CancellationToken cancellation = default)
	{
		cancellation.ThrowIfCancellationRequested();
		// The synchronous store lookup runs on the thread pool; a token that is already cancelled
		// throws before any work starts.
		return Task.Run(() => _store.Get(competitionId, cancellation));
	}

	public Task<IEnumerable<Competition>> GetByLeague(IEnumerable<string> leagueIds, bool syncToOffline, CancellationToken cancellation = default)
	{
		// No league ids means no query at all.
		if(leagueIds.IsEmpty()) return Task.FromResult(Enumerable.Empty<Competition>());
		return _store.QueryAsync(s => leagueIds.Contains(s.League.Id), cancellation);
	}

	public Task Insert(Competition competition)
	{
		_store.Refresh(competition);
		return Task.CompletedTask;
	}
}
