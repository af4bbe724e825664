using System.Collections.Concurrent;
using System.Linq.Expressions;
using Microsoft.Data.Sqlite;
using Serilog;
using Pelberia.Data;

namespace Pelberia.Data.Local.Sqlite;

/// <summary>
/// Database proxy for SQLite database provider.
/// </summary>
internal sealed class SqliteDatabaseProxy : IDatabaseProxy {
    private readonly string _dbPath;
    private readonly SqliteConnectionPool _connectionPool;

    /// <summary>
    /// Initializes a new instance of the <see cref="SqliteDatabaseProxy"/> class.
    /// </summary>
    /// <param name="dbPath">Database store path.</param>
    /// <param name="connectionMode">Database connection mode.</param>
    public SqliteDatabaseProxy(string dbPath, ConnectionMode connectionMode) {
        _dbPath = dbPath;
        // Read mode opens read-only, so four readers can run in parallel. Other modes get one
        // connection, which serializes all access. ":memory:" needs the single connection, since
        // each in-memory connection is its own database.
        int poolSize = connectionMode == ConnectionMode.Read ? 4 : 1;
        var semaphore = new SemaphoreSlim(poolSize, poolSize);
        var bag = new ConcurrentBag<SqliteConnection>();
        for (int i = 0; i < poolSize; i++)
            bag.Add(CreateConnection(dbPath, connectionMode));
        _connectionPool = new SqliteConnectionPool(bag, semaphore);
    }

    /// <summary>
    /// Private in-memory database, dropped when the pool closes its connection.
    /// </summary>
    public SqliteDatabaseProxy() : this(":memory:", ConnectionMode.Write) {
    }

    private static SqliteConnection CreateConnection(string dbPath, ConnectionMode connectionMode) {
        var sqliteConnection = new SqliteConnection(new SqliteConnectionStringBuilder() {
            DataSource = dbPath,
            Mode = connectionMode == ConnectionMode.Read ? SqliteOpenMode.ReadOnly : SqliteOpenMode.ReadWriteCreate,
            Pooling = false
        }.ToString());
        sqliteConnection.Open();
        // Set the default command timeout to 30 seconds.
        sqliteConnection.DefaultTimeout = 30;
        // WAL is stored in the database file and stays on for later openers. An in-memory database
        // keeps its memory journal.
        if (connectionMode == ConnectionMode.Write) {
            using var pragmaCommand = sqliteConnection.CreateCommand();
            // Enable WAL mode for the write connection.
            pragmaCommand.CommandText = "PRAGMA journal_mode=WAL;";
            pragmaCommand.ExecuteNonQuery();
        }
        return sqliteConnection;
    }

    public void Dispose() {
        _connectionPool.Dispose();
    }

    public ICollectionProxy<T> GetCollection<T>(string collectionName) {
        var collection = new SqliteCollectionProxy<T>(_connectionPool, collectionName);
        return collection;
    }

    public void IntegrityCheck() {
        using var lease = _connectionPool.Acquire();
        var connection = lease.Connection;
        using var command = connection.CreateCommand();
        // A single "ok" row is returned when healthy. Any other result fails the check. The check
        // runs on every availability refresh, so it is the quick form of integrity_check.
        command.CommandText = "PRAGMA quick_check;";
        using var reader = command.ExecuteReader();
        while (reader.Read()) {
            var userVersionResult = reader.GetString(0);
            if (userVersionResult != "ok") {
                throw new InvalidOperationException("Database integrity check failed: " + userVersionResult);
            }
        }
    }

    /// <summary>
    /// Each call builds a new collection proxy over the shared pool, and creation is left to the
    /// collection.
    /// </summary>
    public async Task EnsureCollection<T>(string collectionName) {
        var collection = GetCollection<T>(collectionName);
        await collection.CreateCollection();
    }

    public async Task EnsureIndex<T, TKey>(string collectionName, Expression<Func<T, TKey>> descriptor) {
        var collection = GetCollection<T>(collectionName);
        _ = await collection.EnsureIndex(descriptor);
    }

    public string GetDatabasePath() {
        return _dbPath;
    }
}
