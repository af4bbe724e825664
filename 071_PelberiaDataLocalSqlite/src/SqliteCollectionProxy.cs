/*
 * Stores documents of one type in one SQLite table of rows made of a TEXT primary-key id and a
 * JSON doc, and implements the collection operations over that table. Writes serialise documents
 * through SerializeHelper and run one parameter set per document in a single transaction through
 * SqlCommandLauncher. Reads fetch doc streams and deserialise them. Each operation leases a
 * connection from the shared pool and releases it when the SQL is done. The table exists only
 * after CreateCollection has run.
 */
using Pelberia.Data;
using Pelberia.Data.OfflineSupport;
using System.Linq.Expressions;

namespace Pelberia.Data.Local.Sqlite;

internal class SqliteCollectionProxy<T> : ICollectionProxy<T>
{
    private readonly SqliteConnectionPool _connectionPool;
    /// <summary>
    /// Inserted unquoted into every SQL text, so it must be a valid SQLite identifier.
    /// </summary>
    private readonly string _table;

    public SqliteCollectionProxy(SqliteConnectionPool connectionPool, string table)
    {
        _connectionPool = connectionPool ?? throw new ArgumentNullException(nameof(connectionPool));
        _table = table ?? throw new ArgumentNullException(nameof(table));
    }

    public async Task<int> Upsert(IEnumerable<T> documents)
    {
        return await InsertInternal(documents, true);
    }

    public async Task<int> Upsert(T document) => await Upsert(new[] { document });

    public async Task<int> Insert(IEnumerable<T> documents)
    {
        return await InsertInternal(documents, false);
    }

    public async Task<int> Insert(T document)
    {
        return await Insert(new[] { document });
    }

    /// <summary>
    /// Upsert replaces the doc of an existing id. A plain insert with a duplicate id fails with a
    /// LocalDbException, and the whole batch is rolled back. The result sums rows affected over all
    /// documents.
    /// </summary>
    private async Task<int> InsertInternal(IEnumerable<T> documents, bool upsert)
    {
        var commandText =
            upsert
                ? $"""
                    INSERT INTO {_table} (id, doc)
                    VALUES ($id, json($doc))
                    ON CONFLICT(id) DO UPDATE SET
                        doc = excluded.doc;
                    """
                : $"""
                    INSERT INTO {_table} (id, doc)
                    VALUES ($id, json($doc));
                    """;

        // Serialisation happens before a connection is leased, so the pool is held only while the
        // SQL runs.
        var data = SerializeHelper.SerializeDocuments(documents);

        var commandParams = new CommandParamsBatch();
        commandParams.AddRange(data.Select(d => new []
        {
            new CommandParam("$id", d.Item1),
            new CommandParam("$doc", d.Item2)
        }));

        using var lease = await _connectionPool.AcquireAsync().ConfigureAwait(false);
        return await SqlCommandLauncher.ExecuteCommand(lease.Connection, commandText, commandParams);
    }

    /// <summary>
    /// Wraps the single id in a one-element sequence for the batch overload.
    /// </summary>
    public async Task<int> Delete<TKey>(TKey id) => await Delete<TKey>((IEnumerable<TKey>)new[] { id });

    /// <summary>
    /// Runs the delete once per id in one transaction, so ids that are not present add 0 to the
    /// returned count.
    /// </summary>
    public async Task<int> Delete<TKey>(IEnumerable<TKey> ids)
    {
        var commandText =
            $"""
            DELETE FROM {_table}
            WHERE id = $id;
            """;

        var commandParams = new CommandParamsBatch();
        commandParams.AddRange(ids.Select(id => new []
        {
            new CommandParam("$id", id)
        }));

        using var lease = await _connectionPool.AcquireAsync().ConfigureAwait(false);
        return await SqlCommandLauncher.ExecuteCommand(lease.Connection, commandText, commandParams);
    }

    /// <summary>
    /// Returns default when no row has the id; because id is the primary key, at most one row can
    /// match.
    /// </summary>
    public async Task<T?> FindById<TKey>(TKey id)
    {
        IList<Stream> result;
        using (var lease = await _connectionPool.AcquireAsync().ConfigureAwait(false))
        {
            result = await SqlCommandLauncher.ExecuteQuery(lease.Connection, _table,
                "id = $id", new[] { new CommandParam("$id", id) });
        }
        if (result.Count <= 0)
            return default;

        return SerializeHelper.DeserializeDocument<T>(result[0]);
    }

    /// <summary>
    /// A null predicate returns every document. The predicate is translated before a connection is
    /// leased, so an unsupported expression throws without touching the database.
    /// </summary>
    public async Task<IEnumerable<T>> Query(Expression<Func<T, bool>>? predicate = null)
    {
        var (sqlPredicate, parameters) = predicate.ParseIntoSql();
        IList<Stream> result;
        using (var lease = await _connectionPool.AcquireAsync().ConfigureAwait(false))
        {
            result = await SqlCommandLauncher.ExecuteQuery(lease.Connection, _table, sqlPredicate, parameters);
        }
        // DeserializeDocuments disposes each returned stream after reading it.
        return SerializeHelper.DeserializeDocuments<T>(result);
    }

    /// <summary>
    /// Because of IF NOT EXISTS, a repeat call leaves the existing table and its rows as they are;
    /// the empty batch makes the statement run exactly once.
    /// </summary>
    public async Task CreateCollection()
    {
        var commandText =
            $"""
            CREATE TABLE IF NOT EXISTS {_table} (
                id TEXT PRIMARY KEY,
                doc JSON NOT NULL
            );
            """;

        CommandParamsBatch commandParams = [];
        using var lease = await _connectionPool.AcquireAsync().ConfigureAwait(false);
        await SqlCommandLauncher.ExecuteCommand(lease.Connection, commandText, commandParams);
    }

    /// <summary>
    /// Builds one expression index per definition, in the same json_extract form the query
    /// translator emits, and puts DateTime members through datetime() just as comparisons are
    /// wrapped. Example: x =&gt; x.Asset.User on table notes gives index idx_notes_Asset_User.
    /// Returns true whenever it finishes; failures throw.
    /// </summary>
    public async Task<bool> EnsureIndex<TKey>(params Expression<Func<T, TKey>>[] indexDefinitions)
    {
        using var lease = await _connectionPool.AcquireAsync().ConfigureAwait(false);
        var commandParams = new CommandParamsBatch();
        foreach (var indexDef in indexDefinitions)
        {
            // Throws InvalidOperationException unless the body is a member chain on the lambda
            // parameter.
            var indexPath = indexDef.Body.GetMemberAccessPath();
            
            var indexName = indexPath.Replace('.', '_');
            var commandText = indexDef.Body.Type == typeof(DateTime)
                ? $"""
                   CREATE INDEX IF NOT EXISTS 'idx_{_table}_{indexName}'
                   ON {_table} (datetime(json_extract(doc, '$.{indexPath}')));
                   """
                : $"""
                   CREATE INDEX IF NOT EXISTS 'idx_{_table}_{indexName}'
                   ON {_table} (json_extract(doc, '$.{indexPath}'));
                   """;

            // Each index is created in its own transaction on the leased connection, so indexes
            // created earlier remain if a later one fails.
            await SqlCommandLauncher.ExecuteCommand(lease.Connection, commandText, commandParams);
        }
        return true;
    }
}
