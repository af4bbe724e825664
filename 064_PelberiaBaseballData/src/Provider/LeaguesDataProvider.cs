using Pelberia.Data.OfflineSupport;
using LanvaLix.Sport;

namespace Pelberia.Baseball.Data.Provider;

/// <summary>
/// ILeagueDataProvider implementation supporting offline.
/// </summary>
/// <remarks>
/// Internal class controlled by the offline module.
/// It serves as the offline mode's ILeagueDataProvider and
/// uses the web provider and local provider interfaces for backing logic.
/// </remarks>
internal sealed class LeaguesDataProvider(IOfflineSupportDataProviderContext context, ILeagueDataProvider webLeagues, ILeagueDataProvider localLeagues, IPermanentStore<League> store)
  : OfflineSupportDataProviderBase<ILeagueDataProvider>(context, webLeagues, localLeagues), ILeagueDataProvider
{
  private readonly IPermanentStore<League> _store = store;

  public Task<IEnumerable<League>> GetBySport(string sportId, bool syncToOffline = false, CancellationToken cancellation = default)
  {
    // The web result replaces local leagues only when syncToOffline is true. Otherwise it is
    // returned without being stored.
    return Query(p => p.GetBySport(sportId, syncToOffline, cancellation), () => true, (leagues) => _store.RefreshAsyncIf(syncToOffline, leagues), cancellation);
  }
  public Task<IEnumerable<League>> GetScopedBySport(string sportId, CancellationToken cancellation)
  {
    // There is no refresh callback, so scoped leagues are returned as fetched and never copied
    // locally.
    return Query(p => p.GetScopedBySport(sportId, cancellation), () => true, null, cancellation);
  }
  public Task<League> GetById(string leagueId, CancellationToken cancellation = default)
  {
    // A single league fetched here is not written to the local store.
    return Query(p => p.GetById(leagueId, cancellation), () => true, null, cancellation);
  }

  /// <summary>
  /// Inserts go only to the local provider; the web service never receives them.
  /// </summary>
  public Task Insert(League league) => ExecuteOfflineOnly(() => Local.Insert(league));
}
