/*
 * Lends a fixed set of open SQLite connections to one caller at a time, using a semaphore whose
 * permits match the connections held in the bag. Acquire and AcquireAsync wait for a permit, take
 * a connection and wrap it in a lease. Disposing the lease calls ReturnConnection, which puts the
 * connection back and releases the permit. Dispose waits once per connection, so it blocks until
 * every outstanding lease has been returned.
 */
using System.Collections.Concurrent;
using System.Diagnostics;
using Microsoft.Data.Sqlite;

namespace Pelberia.Data.Local.Sqlite;

public sealed class SqliteConnectionPool : IDisposable {
    private int _isDisposed;
    private readonly ConcurrentBag<SqliteConnection> _connections;
    private readonly SemaphoreSlim _semaphore;
    /// <summary>
    /// Stored at construction so that Dispose knows how many permits to wait for.
    /// </summary>
    private readonly Int32 _connectionsCount;

    public SqliteConnectionPool(ConcurrentBag<SqliteConnection> connections, SemaphoreSlim semaphore) {
        // This precondition, one permit per connection, is checked only in debug builds.
        Debug.Assert(connections.Count == semaphore.CurrentCount, "connections.Count == semaphore.CurrentCount");
        _connections = connections;
        _semaphore = semaphore;
        _connectionsCount = connections.Count;
    }

    public async Task<SqliteConnectionLease> AcquireAsync() {
        ThrowIfDisposed();
        await _semaphore.WaitAsync().ConfigureAwait(false);
        return AcquireAfterWait();
    }

    public SqliteConnectionLease Acquire() {
        ThrowIfDisposed();
        _semaphore.Wait();
        return AcquireAfterWait();
    }

    private SqliteConnectionLease AcquireAfterWait() {
        try {
            // Dispose may have started while this caller was waiting for a permit.
            ThrowIfDisposed();
            if (_connections.TryTake(out var connection))
                return new SqliteConnectionLease(connection, ReturnConnection);
            throw new InvalidOperationException("No available connections in the pool.");
        }
        catch {
            // Gives the permit back on any failure, so the permit count stays equal to the number
            // of connections in the bag.
            _semaphore.Release();
            throw;
        }
    }

    public sealed class SqliteConnectionLease : IDisposable {
        private int _released;

        public SqliteConnectionLease(SqliteConnection connection, Action<SqliteConnection> releaseAction) {
            ReleaseAction = releaseAction;
            Connection = connection;
        }

        private Action<SqliteConnection> ReleaseAction { get; }

        public SqliteConnection Connection { get; }

        public void Dispose() {
            // A second Dispose of the same lease does nothing, so no connection is returned twice
            // and no permit is released twice.
            if (Interlocked.Exchange(ref _released, 1) != 0)
                return;

            ReleaseAction(Connection);
        }
    }

    public void Dispose() {
        if (Interlocked.Exchange(ref _isDisposed, 1) != 0)
            return;

        for (int i = 0; i < _connectionsCount; i++) {
            _semaphore.Wait();
            if (_connections.TryTake(out var connection))
                CloseAndClearPool(connection);
        }

        _connections.Clear();
        _semaphore.Dispose();
        SqliteConnection.ClearAllPools();
    }

    private void ReturnConnection(SqliteConnection connection) {
        try {
            // A lease returned after the pool is disposed closes its connection, but the finally
            // block still releases the permit that Dispose is waiting on.
            if (Volatile.Read(ref _isDisposed) != 0) {
                CloseAndClearPool(connection);
                return;
            }

            _connections.Add(connection);
        }
        finally {
            _semaphore.Release();
        }
    }

    private void ThrowIfDisposed() {
        ObjectDisposedException.ThrowIf(Volatile.Read(ref _isDisposed) != 0, nameof(SqliteConnectionPool));
    }

    private static void CloseAndClearPool(SqliteConnection connection) {
        // The finally block disposes the connection even if Close or ClearPool throws.
        try {
            connection.Close();
            SqliteConnection.ClearPool(connection);
        }
        finally {
            connection.Dispose();
        }
    }
}
