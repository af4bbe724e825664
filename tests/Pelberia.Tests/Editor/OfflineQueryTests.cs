/*
 * Tests the offline data layer. It turns a LINQ predicate into SQLite JSON SQL and checks the
 * generated text and parameters. It reaches the full-text search class and the clips web-command
 * decorator through reflection and drives them with a temporary directory and Fake change stores.
 * The last test checks that updates of a clip with a pending Add throw and never reach the web
 * commands.
 */
using System.Linq.Expressions;
using System.Reflection;
using Pelberia.Client.Data.Composition.WebCommandsDecorators;
using Pelberia.Data;
using Pelberia.Data.Commands;
using Pelberia.Data.Entities;
using Pelberia.Data.Local.Sqlite;
using Pelberia.Data.OfflineSupport;
using LanvaLix.Editor;
using static Pelberia.Tests.VideoExpress.LoginViewModelTests;

namespace Pelberia.Tests.Editor;

// The offline store's queries, as the Editor's local providers write them.
public class OfflineQueryTests
{
    /// <summary>
    /// A local type with only AssetId, so the generated JSON path comes from that property's name.
    /// </summary>
    private sealed class Asset
    {
        public string AssetId { get; set; } = "";
    }

    [Fact]
    public void An_array_of_ids_in_a_query_becomes_the_list_of_values_its_column_is_in()
    {
        string[] assetIds = ["a1", "a2"];
        Expression<Func<Asset, bool>> query = a => assetIds.Contains(a.AssetId);

        var (sql, parameters) = query.ParseIntoSql();

        // Each array element becomes its own numbered parameter, so two ids give $p0 and $p1,
        // bound to "a1" and "a2" in order.
        Assert.Equal("json_extract(doc, '$.AssetId') IN ($p0, $p1)", sql);
        Assert.Equal(["a1", "a2"], parameters.Select(p => p.Value));
    }

    // A saved name is found again by the start of one of its words, and the search answers its id.
    [Fact]
    public void A_saved_name_is_found_by_a_word_start_and_answers_its_id()
    {
        var dir = Path.Combine(Path.GetTempPath(), "fts-" + Guid.NewGuid().ToString("N"));
        // FullTextSearch is looked up by name and built through reflection, non-public
        // constructors included, with the directory as its one argument.
        var type = typeof(Pelberia.Data.OfflineSupport.IFullTextSearch).Assembly.GetType("Pelberia.Data.OfflineSupport.FullTextSearch")!;
        var search = Activator.CreateInstance(type, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public, null, [dir], null)!;
        try
        {
            // Save takes a map from id to text and a cancellation token.
            type.GetMethod("Save")!.Invoke(search, [new Dictionary<string, string> { ["e1"] = "Ann Smith" }, CancellationToken.None]);

            // "smi" is the start of the word "Smith", and Search answers the saved id "e1".
            var found = (IEnumerable<string>)type.GetMethod("Search")!.Invoke(search, ["smi", null])!;

            Assert.Equal(["e1"], found);
        }
        finally
        {
            // Removes the search directory and all its files.
            Directory.Delete(dir, true);
        }
    }

    // A clip that was added offline and not yet sent is not updated on the service before its Add.
    [Fact]
    public async Task An_update_of_a_clip_whose_add_is_pending_is_held_back()
    {
        // The only pending change for "c1" is an unsent Add.
        var pendingAdd = new[] { new Change<EditorClipEntity> { Type = ChangeType.Add, ChangedEntityId = "c1" } };
        var clipChanges = Fake<IChangesStore<EditorClipEntity>>(out _, (m, _) =>
            m.Name == "GetByEntityId" ? Task.FromResult<IEnumerable<Change<EditorClipEntity>>>(pendingAdd) : null);
        var editChanges = Fake<IChangesStore<CustomerEdit>>(out _, (m, _) =>
            m.Name == "GetByEntityId" ? Task.FromResult(Enumerable.Empty<Change<CustomerEdit>>()) : null);
        // The factory answers the clip change store for CreateEditorClipChangeStore and the empty
        // edit store for any other method.
        var stores = Fake<IChangesStoreFactory>(out _, (m, _) => m.Name == "CreateEditorClipChangeStore" ? clipChanges : editChanges);
        var web = Fake<IDataClipsCommands>(out var calls);
        var type = typeof(IDataClipsCommands).Assembly.GetType("Pelberia.Client.Data.Composition.WebCommandsDecorators.ClipsWebCommandsDecorator")!;
        // The decorator wraps the web commands and reads pending changes through the store
        // factory.
        var clips = (IDataClipsCommands)Activator.CreateInstance(type, web, stores)!;
        var clip = new CustomerClipState(new EditorClip { CustomerClip = new CustomerClip { Id = "c1" } });

        await Assert.ThrowsAsync<AddBeforeUpdateException>(() => clips.Update([clip]));
        await Assert.ThrowsAsync<AddBeforeUpdateException>(() => clips.SetIsFlagged([clip], true));
        // Both calls threw before reaching the wrapped commands, so no call was recorded.
        Assert.Empty(calls);
    }
}
