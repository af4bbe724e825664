using System.Linq.Expressions;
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
}
