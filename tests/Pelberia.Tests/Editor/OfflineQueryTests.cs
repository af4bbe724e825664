using System.Linq.Expressions;
using System.Reflection;
using Pelberia.Data.Local.Sqlite;

namespace Pelberia.Tests.Editor;

// The offline store's queries, as the Editor's local providers write them.
public class OfflineQueryTests
{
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

        Assert.Equal("json_extract(doc, '$.AssetId') IN ($p0, $p1)", sql);
        Assert.Equal(["a1", "a2"], parameters.Select(p => p.Value));
    }

    // A saved name is found again by the start of one of its words, and the search answers its id.
    [Fact]
    public void A_saved_name_is_found_by_a_word_start_and_answers_its_id()
    {
        var dir = Path.Combine(Path.GetTempPath(), "fts-" + Guid.NewGuid().ToString("N"));
        var type = typeof(Pelberia.Data.OfflineSupport.IFullTextSearch).Assembly.GetType("Pelberia.Data.OfflineSupport.FullTextSearch")!;
        var search = Activator.CreateInstance(type, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public, null, [dir], null)!;
        try
        {
            type.GetMethod("Save")!.Invoke(search, [new Dictionary<string, string> { ["e1"] = "Ann Smith" }, CancellationToken.None]);

            var found = (IEnumerable<string>)type.GetMethod("Search")!.Invoke(search, ["smi", null])!;

            Assert.Equal(["e1"], found);
        }
        finally
        {
            Directory.Delete(dir, true);
        }
    }
}
