/*
 * Runs PermanentStore against a real LiteDB file in the temp folder. A refresh with an existing Id
 * replaces that record, Remove deletes by Id, and Query with or without a predicate reads back
 * what is left.
 */
using Pelberia.Data.Local;
using Pelberia.Data.Local.LiteDb;
using Pelberia.Data.Local.Storage;

namespace Pelberia.Tests.Client;

public class PermanentStoreTests
{
    public class Note
    {
        public string Id { get; set; }
        public string Text { get; set; }
    }

    [Fact]
    public async Task Refreshed_records_replace_by_id_query_back_and_remove_by_id()
    {
        var path = Path.Combine(Path.GetTempPath(), $"perm-{Guid.NewGuid():N}.db");
        var namer = new CollectionNamer();
        // The local database finds Note's collection through this namer, so Note is registered
        // before any store call.
        namer.RegisterName(typeof(Note), "Notes");
        using var proxy = new LiteDbDatabaseProxy(path);
        try
        {
            // Every LocalDatabase the factory makes gets the same proxy, so all calls work on one
            // open file.
            var store = new PermanentStore<Note>(() => new LocalDatabase(namer, _ => proxy));

            await store.Refresh(new[] { new Note { Id = "a", Text = "one" }, new Note { Id = "b", Text = "two" } });
            await store.Refresh(new Note { Id = "a", Text = "one, edited" });
            await store.Remove(new[] { "b" });

            var notes = (await store.Query()).ToList();
            Assert.Equal("one, edited", Assert.Single(notes).Text);
            Assert.Empty(await store.Query(n => n.Text == "two"));
        }
        finally
        {
            // The proxy is disposed before the file is deleted so that the database lets go of the
            // file first.
            proxy.Dispose();
            File.Delete(path);
        }
    }
}
