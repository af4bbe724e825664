/*
 * Stores plain classes and raw BsonDocuments through LiteDbDatabaseProxy and reopens the file to
 * check the data was written to disk. The factory can open a store for the current version from a
 * file of an earlier version. It copies the data across and renames one edits order record on the
 * way.
 */
using LiteDB;
using Pelberia.Data.Local.LiteDb;

namespace Pelberia.Tests.Media;

// The editor keeps its offline data in a local LiteDB file behind the store-neutral collection proxy.
public class LiteDbStoreTests
{
    /// <summary>
    /// LiteDB maps a property named Id to the document key _id by convention, so FindById and
    /// Delete use this value.
    /// </summary>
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
            // Closing and reopening the proxy shows the writes reached the file and were not only
            // held in memory.
            using (var db = new LiteDbDatabaseProxy(path))
            {
                var clips = db.GetCollection<Clip>("clips");
                // Upserting an array returns how many documents it wrote, here 2.
                Assert.Equal(2, await clips.Upsert(new[] { new Clip { Id = "a", Title = "First" }, new Clip { Id = "b", Title = "Second" } }));
                // Upserting an existing Id replaces that document; the renamed title is read back
                // after reopening.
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

    // A version 6 file copied for the current version has its edits order renamed with its edit type.
    [Fact]
    public async Task A_version_6_edits_order_is_stored_under_its_new_name()
    {
        var path = Path.Combine(Path.GetTempPath(), $"store-{Guid.NewGuid():N}.db");
        // Version files are named by putting the version before ".db", e.g. store-x.db gives
        // store-x.v6.db and store-x.v7.db.
        var (v6, v7) = (path.Replace(".db", ".v6.db"), path.Replace(".db", ".v7.db"));
        try
        {
            using (var db = new LiteDbDatabaseProxy(v6))
            {
                // Writes the edits order in its version 6 form, keyed "ClipByClip".
                await db.GetCollection<BsonDocument>("EditsOrder").Insert(new BsonDocument { ["_id"] = "ClipByClip", ["Order"] = new BsonDocument { ["e1"] = 1 } });
            }

            // Given the base path, the current version "v7" and the earlier version "v6", the
            // factory is expected to open the v7 file, which the finally block then deletes.
            using (var db = (LiteDbDatabaseProxy)new LiteDbProxyFactory().Create(path, "v7", true, new[] { "v6" }))
            {
                var order = Assert.Single(await db.GetCollection<BsonDocument>("EditsOrder").Query());
                // The key becomes "CustomEdit" and the order map keeps its entry e1 = 1.
                Assert.Equal(("CustomEdit", 1), (order["_id"].AsString, order["Order"]["e1"].AsInt32));
            }
        }
        finally
        {
            File.Delete(v6);
            File.Delete(v7);
        }
    }
}
