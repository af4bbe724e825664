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
}
