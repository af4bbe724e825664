using Pelberia.Data.Local.LiteDb;

namespace Pelberia.Tests.Media;

// The editor keeps its offline data in a local LiteDB file behind the store-neutral collection proxy.
public class LiteDbStoreTests
{
    public class Clip
    {
        public string Id { get; set; }
        public string Title { get; set; }
    }

    [Fact]
    public async Task DocumentsWrittenThroughTheProxyAreReadBackAfterReopening()
    {
        var path = Path.Combine(Path.GetTempPath(), $"store-{Guid.NewGuid():N}.db");
        try
        {
            using (var db = new LiteDbDatabaseProxy(path))
            {
                var clips = db.GetCollection<Clip>("clips");
                Assert.Equal(2, await clips.Upsert(new[] { new Clip { Id = "a", Title = "First" }, new Clip { Id = "b", Title = "Second" } }));
                await clips.Upsert(new Clip { Id = "a", Title = "First, renamed" });
                Assert.Equal(1, await clips.Delete("b"));
            }

            using (var db = new LiteDbDatabaseProxy(path))
            {
                var clips = db.GetCollection<Clip>("clips");
                Assert.Equal("First, renamed", (await clips.FindById("a")).Title);
                Assert.Equal(new[] { "a" }, (await clips.Query()).Select(c => c.Id));
            }
        }
        finally
        {
            File.Delete(path);
        }
    }
}
