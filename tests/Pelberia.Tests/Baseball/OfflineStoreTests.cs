using Pelberia.Data.Local;
using Pelberia.Data.Local.LiteDb;
using Pelberia.Data.Local.Storage;
using Pelberia.Data.OfflineSupport;

namespace Pelberia.Tests.Baseball;

public class OfflineStoreTests
{
    public class Upload
    {
        public string Id { get; set; }
        public string AssetId { get; set; }
        public int EncodeStatus { get; set; }
        public double EncodeProgress { get; set; }
    }

    // The local video imports' progress update: only the assigned member changes, only on the
    // matching records; removing by predicate drops the matching records only.
    [Fact]
    public async Task UpdateByAssignmentKeepsOtherFieldsAndRemoveByPredicateDropsOnlyMatches()
    {
        var path = Path.Combine(Path.GetTempPath(), $"offline-{Guid.NewGuid():N}.db");
        var namer = new CollectionNamer();
        namer.RegisterName(typeof(Upload), "Uploads");
        using var proxy = new LiteDbDatabaseProxy(path);
        try
        {
            var store = new PermanentStore<Upload>(() => new LocalDatabase(namer, _ => proxy));
            store.ConfigureIndex(u => u.AssetId);
            await store.Refresh(new[]
            {
                new Upload { Id = "1", AssetId = "a", EncodeStatus = 1 },
                new Upload { Id = "2", AssetId = "b", EncodeStatus = 0 },
            });

            await store.Update(u => new Upload { EncodeProgress = 0.5 }, u => u.EncodeStatus == 1);
            await store.Remove(u => u.AssetId == "b");

            var upload = Assert.Single(await store.Query());
            Assert.Equal(("1", "a", 1, 0.5), (upload.Id, upload.AssetId, upload.EncodeStatus, upload.EncodeProgress));
        }
        finally
        {
            proxy.Dispose();
            File.Delete(path);
        }
    }

    public class Storage<TKind>
    {
        public string Id { get; set; }
        public string Directoryname { get; set; }
        public string Data { get; set; }
    }

    // The saved columns as the single game's at-bat views load them at once after sign-in: the
    // loads keep the servers' storage records in the local store together, the first of their
    // kind, and every record is kept whole. Each round is a kind stored for the first time.
    [Fact]
    public async Task RecordsOfANewKindStoredByLoadsAtOnceAreAllKeptWhole()
    {
        var path = Path.Combine(Path.GetTempPath(), $"offline-{Guid.NewGuid():N}.db");
        using var proxy = new LiteDbDatabaseProxy(path);
        try
        {
            await StoreAtOnce<int>(proxy, 10);
        }
        finally
        {
            proxy.Dispose();
            File.Delete(path);
        }
    }

    static async Task StoreAtOnce<TKind>(LiteDbDatabaseProxy proxy, int rounds)
    {
        var namer = new CollectionNamer();
        namer.RegisterName(typeof(Storage<TKind>), $"Storage{rounds}");
        var store = new PermanentStore<Storage<TKind>>(() => new LocalDatabase(namer, _ => proxy));
        var loads = new Barrier(32);
        await Task.WhenAll(Enumerable.Range(0, 32).Select(i => Task.Factory.StartNew(() =>
        {
            // The loads' answers come in one after another, a little apart.
            loads.SignalAndWait();
            var start = System.Diagnostics.Stopwatch.StartNew();
            while (start.Elapsed.TotalMilliseconds < i * 0.02) { }
            store.Refresh(new[] { new Storage<TKind> { Id = $"columns-{i}", Directoryname = "Columns", Data = "{}" } }).GetAwaiter().GetResult();
        }, TaskCreationOptions.LongRunning)));

        Assert.Equal(32, (await store.Query(s => s.Id.StartsWith("columns-") && s.Directoryname == "Columns" && s.Data == "{}")).Count());
        if (rounds > 1)
            await StoreAtOnce<Storage<TKind>>(proxy, rounds - 1);
    }
}
