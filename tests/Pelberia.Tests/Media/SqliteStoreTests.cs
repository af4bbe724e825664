/*
 * Runs the same collection proxy rules on a SQLite file as the LiteDB tests. Writes survive
 * closing and reopening, and a query comparing a member with a null variable finds the documents
 * where it is unset. The last test holds the file's write lock from a second connection. A
 * UI-thread write then has to wait for the store's connection, and the test checks that disposing
 * the store does not wait on the UI thread.
 */
using Avalonia.Headless.XUnit;
using Pelberia.Data.Local;
using Pelberia.Data.Local.Sqlite;

namespace Pelberia.Tests.Media;

// The editor's offline data can live in a local SQLite file behind the same collection proxy.
public class SqliteStoreTests
{
    /// <summary>
    /// Implements IDocument, so it has an Iid beside its Id; the tests leave Iid at 0.
    /// </summary>
    public class Clip : global::LanvaLix.IDocument
    {
        public string Id { get; set; }
        public uint Iid { get; set; }
        public string Title { get; set; }
    }

    [Fact]
    public async Task DocumentsWrittenThroughTheProxyAreReadBackAfterReopening()
    {
        var path = Path.Combine(Path.GetTempPath(), $"store-{Guid.NewGuid():N}.sqlite");
        var factory = new SqliteDatabaseProxyFactory();
        try
        {
            // The collection is ensured on the write connection before GetCollection, and only
            // then written through.
            using (var db = factory.Create(path, null, ConnectionMode.Write))
            {
                await db.EnsureCollection<Clip>("clips");
                var clips = db.GetCollection<Clip>("clips");
                Assert.Equal(2, await clips.Upsert(new[] { new Clip { Id = "a", Title = "First" }, new Clip { Id = "b", Title = "Second" } }));
                await clips.Upsert(new Clip { Id = "a", Title = "First, renamed" });
                Assert.Equal(1, await clips.Delete("b"));
            }

            // Reopened in Read mode, which is enough for FindById and Query.
            using (var db = factory.Create(path, null, ConnectionMode.Read))
            {
                var clips = db.GetCollection<Clip>("clips");
                Assert.Equal("First, renamed", (await clips.FindById("a")).Title);
                Assert.Equal(new[] { "a" }, (await clips.Query()).Select(c => c.Id));
            }
        }
        finally
        {
            // Deletes the database file and every file whose name starts with it, such as the
            // journal files SQLite can create next to it.
            foreach (var file in Directory.GetFiles(Path.GetDirectoryName(path), Path.GetFileName(path) + "*")) File.Delete(file);
        }
    }

    // A query for a document whose member is not set finds it.
    [Fact]
    public async Task A_query_for_an_unset_member_finds_its_documents()
    {
        var path = Path.Combine(Path.GetTempPath(), $"store-{Guid.NewGuid():N}.sqlite");
        try
        {
            using (var db = new SqliteDatabaseProxyFactory().Create(path, null, ConnectionMode.Write))
            {
                await db.EnsureCollection<Clip>("clips");
                var clips = db.GetCollection<Clip>("clips");
                await clips.Upsert(new[] { new Clip { Id = "a", Title = "First" }, new Clip { Id = "b" } });
                // A captured variable, not a literal null, so the query sees a null value at run
                // time; only b, whose Title was never set, may match.
                string? title = null;

                Assert.Equal(new[] { "b" }, (await clips.Query(c => c.Title == title)).Select(c => c.Id));
            }
        }
        finally
        {
            foreach (var file in Directory.GetFiles(Path.GetDirectoryName(path), Path.GetFileName(path) + "*")) File.Delete(file);
        }
    }

    // Log Out disposes the user's databases on the UI thread. A write started there that had to wait
    // for the connection goes on, and gives it back, without that thread.
    [AvaloniaFact]
    public void DisposingOnTheUiThreadWaitsForNoWriteThatNeedsThatThread()
    {
        var path = Path.Combine(Path.GetTempPath(), $"store-{Guid.NewGuid():N}.sqlite");
        // Not in a using block: the test disposes it itself, on a pool thread, further down.
        var db = new SqliteDatabaseProxyFactory().Create(path, null, ConnectionMode.Write);
        db.EnsureCollection<Clip>("clips").Wait();
        var clips = db.GetCollection<Clip>("clips");
        // Another program's write lock keeps the first write, and the connection with it, busy.
        using var other = new Microsoft.Data.Sqlite.SqliteConnection($"Data Source={path};Pooling=False");
        other.Open();
        // BEGIN IMMEDIATE takes SQLite's write lock on the other connection, so writes through db
        // must wait until COMMIT.
        using (var begin = other.CreateCommand()) { begin.CommandText = "BEGIN IMMEDIATE;"; begin.ExecuteNonQuery(); }
        // Runs on a pool thread and keeps the store's connection busy while it waits for the lock.
        var first = Task.Run(() => clips.Upsert(new Clip { Id = "a" }));
        // Gives the first write time to take the connection before the second one starts.
        Thread.Sleep(500);
        // Called on the UI thread that AvaloniaFact provides, so this write has to wait for the
        // connection held by the first.
        var second = clips.Upsert(new Clip { Id = "b" });
        // Releasing the lock lets the first write finish and give the connection back.
        using (var commit = other.CreateCommand()) { commit.CommandText = "COMMIT;"; commit.ExecuteNonQuery(); }
        first.Wait();

        // Dispose runs on a pool thread while this thread is blocked in Wait, so it must finish
        // within 10 seconds without any UI-thread work running.
        Assert.True(Task.Run(db.Dispose).Wait(TimeSpan.FromSeconds(10)));
        while (!second.IsCompleted) Avalonia.Threading.Dispatcher.UIThread.RunJobs();
        // Only after the UI thread's jobs are pumped does the second write's result, one document,
        // become available.
        Assert.Equal(1, second.Result);
        foreach (var file in Directory.GetFiles(Path.GetDirectoryName(path), Path.GetFileName(path) + "*")) File.Delete(file);
    }
}
