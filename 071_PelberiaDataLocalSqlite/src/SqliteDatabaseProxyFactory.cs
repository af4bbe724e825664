using Pelberia.Data;

namespace Pelberia.Data.Local.Sqlite;

public class SqliteDatabaseProxyFactory : IDatabaseProxyFactory {
    /// <summary>
    /// Database suffix for Sqlite.
    /// </summary>
    private static readonly string DbSuffix = ".sqlite";

    public IDatabaseProxy Create(string dbPath, string appSuffix, ConnectionMode connectionMode) {
        // An empty path also throws ArgumentNullException.
        if (string.IsNullOrEmpty(dbPath))
            throw new ArgumentNullException(nameof(dbPath));

        dbPath = ApplySuffix(dbPath, appSuffix);

        var databaseProxy = new SqliteDatabaseProxy(dbPath, connectionMode);
        return databaseProxy;
    }

    /// <summary>
    /// Appends an optional business-domain suffix before the final database extension.
    /// For example, <c>app1.sqlite</c> becomes <c>app1.app1.sqlite</c> when <paramref name="suffix"/> is <c>app1</c>.
    /// </summary>
    private static string ApplySuffix(string dbPath, string? suffix) {
        // Applied only when the path ends in ".sqlite", matched case-sensitively; otherwise the
        // path is unchanged. Outer dots are trimmed, so "data.sqlite" with ".eu." gives
        // "data.eu.sqlite".
        if (!string.IsNullOrEmpty(suffix) && dbPath.EndsWith(DbSuffix, StringComparison.Ordinal)) {
            dbPath = dbPath[..dbPath.LastIndexOf(DbSuffix, StringComparison.Ordinal)]
                     + "." + suffix.Trim('.') + DbSuffix;
        }

        return dbPath;
    }
}
