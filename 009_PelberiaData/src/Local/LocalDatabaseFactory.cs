/*
 * Keeps one set of per-user, file-backed database proxies keyed by database kind and connection
 * mode, and hands out LocalDatabase objects that look up a proxy on each call. Every Changed event
 * on the user context starts a background rebuild. Under the semaphore, it disposes the current
 * proxies, opens Write and Read proxies for DataSynced and DataChanges in the user's storage
 * directory, configures the schema on the Write ones, then registers all four. The lock guards the
 * dictionary and the disposed flag, while the semaphore spans the awaits that a lock cannot. Until
 * a rebuild registers proxies, lookups throw.
 */
using System.Reactive.Disposables;
using Serilog;
using Pelberia.Data.OfflineSupport;

namespace Pelberia.Data.Local;

public class LocalDatabaseFactory : ILocalDatabaseFactory, IDisposable
{
    private enum DbType
    {
        DataSynced = 1,

        DataChanges = 2,

        DataAudit = 3
    }

    private readonly IUserContext _userContext;
    private readonly Func<IUserContext, string> _getStorageDirectory;
    private readonly object _dbsLock = new();
    /// <summary>
    /// Allows one rebuild at a time across awaits, which the monitor lock cannot be held over.
    /// </summary>
    private readonly SemaphoreSlim _initGate = new(1, 1);
    /// <summary>
    /// Empty until the first rebuild finishes; it is also emptied at the start of each rebuild and
    /// on dispose.
    /// </summary>
    private readonly IDictionary<(DbType Type, ConnectionMode connectionMode), IDatabaseProxy> _dbs = new Dictionary<(DbType, ConnectionMode), IDatabaseProxy>();
    private readonly IDatabaseProxyFactory _databaseProxyFactory;
    private readonly IPathHelper _pathHelper;
    private readonly IHostVersionInfo _versionInfo;
    private readonly LocalDatabaseConfigurator _localDatabaseConfigurator;
    private readonly ICollectionNamer _collectionNamer;
    private bool _isDisposed;

    public LocalDatabaseFactory(
        IUserContext userContext,
        Func<IUserContext, string> getStorageDirectory,
        IDatabaseProxyFactory databaseProxyFactory,
        IPathHelper pathHelper,
        IHostVersionInfo versionInfo,
        LocalDatabaseConfigurator localDatabaseConfigurator,
        ICollectionNamer collectionNamer
        )
    {
        _userContext = userContext;
        _getStorageDirectory = getStorageDirectory;
        _databaseProxyFactory = databaseProxyFactory;
        _pathHelper = pathHelper;
        _versionInfo = versionInfo;
        _localDatabaseConfigurator = localDatabaseConfigurator;
        _collectionNamer = collectionNamer;
        // No rebuild runs in the constructor; proxies appear only after the first Changed event.
        _userContext.Changed += OnUserContextChanged;
    }

    private void OnUserContextChanged()
    {
        // Started without awaiting so the event raiser does not wait on disk work; failures go to
        // the logging callback instead of to the raiser.
        InitializeDatabasesAsync().Forget(ex => Log.Error(ex, "Local database initialization failed"));
    }

    private async Task InitializeDatabasesAsync()
    {
        Log.Information("Database initialization started");

        // Rebuilds run one at a time, so each one sees and disposes the proxies of the previous one.
        await _initGate.WaitAsync();
        // Releases the gate on every exit path, including the early returns inside the lock and a
        // rethrown configuration failure.
        using var gateRelease = Disposable.Create(() => _initGate.Release());

        IDatabaseProxy dbSynced;
        IDatabaseProxy dbSyncedRead;
        IDatabaseProxy dbChanges;
        IDatabaseProxy dbChangesRead;

        // We acquire the lock and close all existing databases.
        // In general, databases are long-lived and are closed only once.
        // But we want to handle cases when databases are not disposed or disposed too late.
        lock (_dbsLock)
        {
            Log.Information("Acquiring lock to dispose old databases");

            foreach (var database in _dbs.Values)
            {
                Log.Debug("Disposing old database proxy");
                database.Dispose();
            }
            _dbs.Clear();

            // Checked after clearing, so a rebuild that starts after disposal still leaves no
            // proxies behind.
            if (_isDisposed)
            {
                Log.Information("Factory is disposed, aborting initialization");
                return;
            }

            var dbDirectory = BuildStorageDirectory();
            // When the storage delegate returns null, the rebuild ends with the dictionary empty
            // and every lookup throws InvalidOperationException.
            if (dbDirectory is null)
            {
                Log.Information("Storage directory is null, aborting initialization");
                return;
            }

            Log.Information("Creating database proxies for directory: {DbDirectory}", dbDirectory);

            // The Read and Write proxies of one kind share a file path; for DataSynced it is
            // dbDirectory combined with DataSynced.sqlite.
            dbSynced = InitializeDb(DbType.DataSynced, ConnectionMode.Write, dbDirectory);
            dbSyncedRead = InitializeDb(DbType.DataSynced, ConnectionMode.Read, dbDirectory);
            dbChanges = InitializeDb(DbType.DataChanges, ConnectionMode.Write, dbDirectory);
            dbChangesRead = InitializeDb(DbType.DataChanges, ConnectionMode.Read, dbDirectory);
        }

        // Initialize databases (create structures, setup schemas)
        try
        {
            Log.Information("Configuring DataSynced database");
            // Runs outside the lock and only on the Write proxies; lookups made meanwhile find no
            // entry and throw rather than block.
            await _localDatabaseConfigurator.ConfigureDataSynced(dbSynced);

            Log.Information("Configuring DataChanges database");
            await _localDatabaseConfigurator.ConfigureDataChanges(dbChanges);
        }
        catch (Exception ex)
        {
            Log.Error(ex, "Database configuration failed, disposing created proxies");
            // All four are disposed because none were registered yet; the dictionary stays empty
            // and the exception reaches the Forget callback.
            dbSynced.Dispose();
            dbSyncedRead.Dispose();
            dbChanges.Dispose();
            dbChangesRead.Dispose();
            throw;
        }

        // Register them
        lock (_dbsLock)
        {
            // Dispose may have run during the awaits; checking the flag under the same lock that
            // Dispose takes means the proxies are either registered and later disposed by it, or
            // disposed here.
            if (!_isDisposed)
            {
                _dbs[(DbType.DataSynced, ConnectionMode.Write)] = dbSynced;
                _dbs[(DbType.DataSynced, ConnectionMode.Read)] = dbSyncedRead;
                _dbs[(DbType.DataChanges, ConnectionMode.Write)] = dbChanges;
                _dbs[(DbType.DataChanges, ConnectionMode.Read)] = dbChangesRead;
                Log.Information("Databases registered successfully and are ready for use");
            }
            else
            {
                Log.Information("Factory was disposed during configuration, disposing created proxies");
                dbSynced.Dispose();
                dbSyncedRead.Dispose();
                dbChanges.Dispose();
                dbChangesRead.Dispose();
            }
        }
    }

    private IDatabaseProxy InitializeDb(DbType id, ConnectionMode connectionMode, string dbDirectory)
    {
        PathExtensions.EnsureDirectoryExists(dbDirectory, _pathHelper);

        // For example, Host h with a null or empty Environment gives h.dev.sql.
        var hostSuffix = FormatHostSuffix(_versionInfo.Host, _versionInfo.Environment);
        var dbFilePath = _pathHelper.Combine(dbDirectory, $"{id}.sqlite");

        return _databaseProxyFactory.Create(dbFilePath, hostSuffix, connectionMode);
    }

    public ILocalDatabase CreateSynced()
    {
        // The lambda calls GetDbProxy on every operation, so a LocalDatabase created before a
        // rebuild uses the proxies registered after it.
        return new LocalDatabase(_collectionNamer, connectionMode => GetDbProxy(DbType.DataSynced, connectionMode));
    }

    public void IntegrityCheckSynced()
    {
        // Returns quietly after disposal instead of hitting GetDbProxy's ObjectDisposedException;
        // an unauthenticated user or missing proxy still throws.
        if (_isDisposed)
        {
            return;
        }
        GetDbProxy(DbType.DataSynced, ConnectionMode.Write).IntegrityCheck();
    }

    public ILocalDatabase CreateChanges()
    {
        return new LocalDatabase(_collectionNamer, connectionMode => GetDbProxy(DbType.DataChanges, connectionMode));
    }

    public void IntegrityCheckChanges()
    {
        if (_isDisposed)
        {
            return;
        }
        GetDbProxy(DbType.DataChanges, ConnectionMode.Write).IntegrityCheck();
    }

    public ILocalDatabase CreateAudit()
    {
        return new LocalDatabase(_collectionNamer, connectionMode => GetDbProxy(DbType.DataAudit, connectionMode));
    }

    public void IntegrityCheckAudit()
    {
        if (_isDisposed)
        {
            return;
        }
        GetDbProxy(DbType.DataAudit, ConnectionMode.Write).IntegrityCheck();
    }

    private IDatabaseProxy GetDbProxy(DbType id, ConnectionMode connectionMode)
    {
        // Checks run in order: disposed, then authentication, then registration, each with its own
        // exception type.
        if (_isDisposed)
        {
            Log.Warning("Attempted to access database {DbType} {ConnectionMode} but factory is disposed", id, connectionMode);
            throw new ObjectDisposedException(nameof(LocalDatabaseFactory), "Cannot access a disposed LocalDatabaseFactory");
        }

        if (!_userContext.IsAuthenticated)
        {
            Log.Warning("Attempted to access database {DbType} {ConnectionMode} but user is not authenticated", id, connectionMode);
            throw new NotSupportedLocalDbException("No user authenticated");
        }

        lock (_dbsLock)
        {
            // Looked up under the lock so a rebuild's clearing or registering is never seen half
            // done; for example, during configuration an authenticated caller gets
            // InvalidOperationException for 'DataSynced'.
            if (!_dbs.TryGetValue((id, connectionMode), out var dbProxy))
            {
                throw new InvalidOperationException($"Database with id '{id}' is not initialized.");
            }

            return dbProxy;
        }
    }

    private static string FormatHostSuffix(string host, string environment)
    {
        // Null and empty environments both fall back to dev.
        if (string.IsNullOrEmpty(environment))
        {
            environment = "dev";
        }

        return $"{host}.{environment}.sql";
    }

    /// <summary>
    /// Each collection's full-text index lives in its own folder under FullTextSearch, beside the
    /// user's databases.
    /// </summary>
    public IFullTextSearch GetFullTextSearch(string collectionName)
        => new FullTextSearch(Path.Combine(BuildStorageDirectory() ?? throw new InvalidOperationException("No user storage directory"), "FullTextSearch", collectionName));

    private string? BuildStorageDirectory()
    {
        var storageDirectory = _getStorageDirectory(_userContext);
        // A null directory is returned without creating anything; GetFullTextSearch then throws
        // and the rebuild aborts.
        if (storageDirectory is null) return storageDirectory;

        PathExtensions.EnsureDirectoryExists(storageDirectory, _pathHelper);
        return storageDirectory;
    }

    public void Dispose()
    {
        Dispose(true);
        GC.SuppressFinalize(this);
    }

    protected virtual void Dispose(bool disposing)
    {
        if (!_isDisposed)
        {
            if (disposing)
            {
                Log.Information("LocalDatabaseFactory disposing");
                // Unsubscribed before taking the lock so later user changes start no new rebuild.
                _userContext.Changed -= OnUserContextChanged;
                lock (_dbsLock)
                {
                    // Set inside the lock before disposing, so a rebuild's registration step,
                    // which checks it under this lock, sees it.
                    _isDisposed = true;
                    Log.Information("Disposing {DbCount} database proxies", _dbs.Count);
                    foreach (var db in _dbs.Values)
                    {
                        db.Dispose();
                    }
                    _dbs.Clear();
                }
            }

            // Also set inside the lock above; a rebuild already past its first lock sees it at registration
            // and disposes its own proxies.
            _isDisposed = true;
        }
    }
}
