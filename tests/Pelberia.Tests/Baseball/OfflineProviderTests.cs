/*
 * Checks that the games data provider answers from the web source and stores synced games locally
 * while online, and answers from the local source while offline. Both sources are dispatch proxies
 * that return one game, whose id names the source, for any call. The online/offline mode lives in
 * a small context class that the test switches between queries. The local store is a LiteDB file
 * in the temp folder, deleted at the end.
 */
using System.Reflection;
using Pelberia.Baseball.Data;
using Pelberia.Baseball.Data.Provider;
using Pelberia.Baseball.Model;
using Pelberia.Data.Local;
using Pelberia.Data.Local.LiteDb;
using Pelberia.Data.Local.Storage;
using Pelberia.Data.OfflineSupport;
using LanvaLix.Sport;

namespace Pelberia.Tests.Baseball;

public class OfflineProviderTests
{
    /// <summary>
    /// A context that reports whatever Mode the test sets. It says no root should sync to offline
    /// and every root exists, does nothing on mark-for-sync, and declines every retry.
    /// </summary>
    private sealed class Context : IOfflineSupportDataProviderContext
    {
        public OfflineDataMode Mode { get; set; }
        /// <summary>
        /// Throws if read, so the queries under test must not subscribe to mode changes.
        /// </summary>
        public IObservable<OfflineDataMode> ModeChanged => throw new NotSupportedException();
        public bool ShoudSyncToOffline(string aggRootId, AggregateRootType aggRootType) => false;
        public bool AggregateRootExists(string aggRootId, AggregateRootType aggRootType) => true;
        public Task MarkAsReadyForSync(IReadOnlyDictionary<AggregateRootType, IEnumerable<string>> rootIdsByRootType) => Task.CompletedTask;
        public Task<bool?> ConfirmRetry(Exception ex, bool ping, CancellationToken cancellation) => Task.FromResult<bool?>(false);
    }

    // A games provider whose every query answers the given games.
    public class GamesSource : DispatchProxy
    {
        public Game[] Games = [];
        /// <summary>
        /// Ignores the method and its arguments and always returns the same task. Only members that
        /// return Task&lt;IEnumerable&lt;Game&gt;&gt; get a value of their own type.
        /// </summary>
        protected override object? Invoke(MethodInfo? method, object?[]? args) => Task.FromResult<IEnumerable<Game>>(Games);
    }

    /// <summary>
    /// Passes null for the provider's last two dependencies, which the queries here do not use.
    /// </summary>
    private sealed class Games(IOfflineSupportDataProviderContext context, IGameDataProvider web, IGameDataProvider local, IPermanentStore<Game> store)
        : GamesDataProvider(context, web, local, store, null!, null!);

    /// <summary>
    /// A source whose single game carries the given id, so the returned id shows which source
    /// answered.
    /// </summary>
    private static IGameDataProvider Source(string gameId)
    {
        // DispatchProxy.Create needs a proxy class that is not sealed and has a parameterless
        // constructor, which GamesSource meets.
        var source = DispatchProxy.Create<IGameDataProvider, GamesSource>();
        ((GamesSource)(object)source).Games = [new Game { Id = gameId }];
        return source;
    }

    // Online, the web answers and the games asked to be synced are stored locally; offline, the
    // local provider answers.
    [Fact]
    public async Task OnlineQueriesStoreSyncedGamesAndOfflineQueriesReadLocal()
    {
        var path = Path.Combine(Path.GetTempPath(), $"offline-games-{Guid.NewGuid():N}.db");
        using var proxy = new LiteDbDatabaseProxy(path);
        try
        {
            var store = new PermanentStore<Game>(() => new LocalDatabase(new CollectionNamer(), _ => proxy));
            // The test starts online and later switches the same context to offline.
            var context = new Context { Mode = OfflineDataMode.Online };
            var games = new Games(context, Source("web"), Source("local"), store);

            // Online, the web source answers, and syncOffline: true asks for the result to be
            // saved locally.
            Assert.Equal("web", Assert.Single(await games.GetByIds(["web"], syncOffline: true)).Id);
            // The store now holds exactly the web game, so the synced result was written through.
            Assert.Equal("web", Assert.Single(await store.Query()).Id);

            context.Mode = OfflineDataMode.Offline;
            // The local source answers "local" even for the id "web", because the fake ignores
            // ids. The offline query never reaches the web source.
            Assert.Equal("local", Assert.Single(await games.GetByIds(["web"])).Id);
        }
        finally
        {
            proxy.Dispose();
            File.Delete(path);
        }
    }
}
