/*
 * Serves game umpire records by sending each call through base class helpers that combine a web
 * and a local IGameUmpireDataProvider. Reads go through Query, and reads by game refresh the
 * permanent store from the web results. Writes pass matching web and local methods to the base
 * Insert, Update and Delete helpers. GetParentId ties each umpire to its game, and DeleteByGame
 * uses that link as the key for grouping.
 */
using Pelberia.Data.OfflineSupport;
using LanvaLix.Sport;
using Pelberia.Baseball.Model;

namespace Pelberia.Baseball.Data.Provider;

/// <summary>
/// IGameUmpireDataProvider implementation supporting offline.
/// </summary>
/// <remarks>
/// Internal class controlled by the offline module.
/// It serves as the offline mode's IGameUmpireDataProvider and
/// uses the web provider and local provider interfaces for backing logic.
/// </remarks>
internal sealed class GameUmpiresDataProvider(IOfflineSupportDataProviderContext context, IGameUmpireDataProvider webProvider, IGameUmpireDataProvider localProvider, IPermanentStore<BaseballGameUmpire> store, IChangesStore<BaseballGameUmpire> changesStore)
  : AggRootChildDataProviderBase<BaseballGameUmpire, IGameUmpireDataProvider>(context, webProvider, localProvider, changesStore), IGameUmpireDataProvider
{
  private readonly IPermanentStore<BaseballGameUmpire> _store = store;

  /// <summary>
  /// The parent key is the umpire's game id, tagged as a Game aggregate root.
  /// </summary>
  protected override (string, AggregateRootType) GetParentId(BaseballGameUmpire child) => (child.Game.Id, AggregateRootType.Game);


  public Task<IEnumerable<BaseballGameUmpire>> GetByGame(IEnumerable<string> gameIds, CancellationToken cancellation = default)
  {
    // Before the store refresh, the web results are filtered to umpires whose game should sync
    // offline, so umpires of other games are not written to the store.
    return Query(p => p.GetByGame(gameIds, cancellation), () => _context.AllGamesSyncedToOffline(gameIds), (webGameUmpires) => _store.RefreshAsync(webGameUmpires.Where(x => _context.ShoudSyncToOffline(x.Game.Id, AggregateRootType.Game))), cancellation);
  }

  public Task<IEnumerable<BaseballGameUmpire>> GetById(IEnumerable<string> ids, CancellationToken cancellation = default)
  {
    // Passes a condition that is always false and no refresh action, so lookups by id never update
    // the store.
    return Query(p => p.GetById(ids, cancellation), () => false, null, cancellation);
  }

  public Task Insert(IEnumerable<BaseballGameUmpire> gameUmpires) => Insert(gameUmpires, Web.Insert, Local.Insert);
  public Task Update(IEnumerable<BaseballGameUmpire> gameUmpires) => Update(gameUmpires, Web.Update, Local.Update);

  Task IGameUmpireDataProvider.DeleteById(IEnumerable<string> gameUmpireIds) => Execute(p => p.DeleteById(gameUmpireIds));

  public async Task DeleteByGame(IEnumerable<string> gameIds, bool cleanChangeStore)
  {
    if (cleanChangeStore)
    {
      // When cleanChangeStore is set, the whole deletion is handed to Execute. Otherwise the
      // umpires are looked up first so their ids can be deleted game by game.
      await Execute(p => p.DeleteByGame(gameIds, cleanChangeStore));
    }
    else
    {
      var umpireTypes = await GetByGame(gameIds);
      // Groups the fetched umpire ids by parent key. For example, u1 and u2 in game g1 and u3 in
      // game g2 give {(g1, Game): [u1, u2], (g2, Game): [u3]}.
      await Delete(umpireTypes.GroupBy(GetParentId).ToDictionary(g => g.Key, g => g.Select(u => u.Id)), Web.DeleteById, Local.DeleteById);
    }
  }
}
