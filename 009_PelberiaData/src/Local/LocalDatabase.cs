/*
 * Wraps a collection-per-type document store behind generic async calls. Each operation asks the
 * namer for T's collection, asks the delegate for a proxy in Read or Write mode, and forwards the
 * call. The delegate is invoked on every operation instead of being kept, so whatever proxy it
 * returns at that moment is the one used. Every operation except EnsureIndex logs a failure with
 * the type, collection name and call, then rethrows the same exception. Batch calls return early
 * on empty input.
 */
using DynamicData.Kernel;
using Pelberia.Data.OfflineSupport;
using System.Linq.Expressions;

namespace Pelberia.Data.Local;

public class LocalDatabase : ILocalDatabase
{
    /// <summary>
    /// Placeholder kept in the log text when GetCollectionName itself throws; for example a failing
    /// namer for T = Foo logs LocalDatabase.Collection&lt;Foo&gt;("unknown yet").Store(document)
    /// failed.
    /// </summary>
    private const string UnknownCollection = "unknown yet";

    private readonly ICollectionNamer _collectionNamer;

    /// <summary>
    /// Maps a connection mode to a proxy; Get and Query below ask for Read, while every store,
    /// insert, remove and EnsureIndex asks for Write.
    /// </summary>
    private readonly Func<ConnectionMode, IDatabaseProxy> _dbFactory;

    public LocalDatabase(ICollectionNamer collectionNamer, Func<ConnectionMode, IDatabaseProxy> dbFactory)
    {
        _collectionNamer = collectionNamer;
        _dbFactory = dbFactory;
    }

    public async Task Store<T>(T document)
    {
        // Assigned before the try so the catch can log whatever name was resolved before the
        // failure.
        string collectionName = UnknownCollection;

        try
        {
            collectionName = _collectionNamer.GetCollectionName<T>();
            var collection = _dbFactory(ConnectionMode.Write).GetCollection<T>(collectionName);

            await collection.Upsert(document!);
        }
        catch (Exception ex)
        {
            Logger.Error(ex, $"LocalDatabase.Collection<{typeof(T)}>(\"{collectionName}\").{nameof(Store)}(document) failed");
            // Bare throw hands the original exception and stack trace to the caller after logging.
            throw;
        }
    }

    public async Task Store<T>(IEnumerable<T> documents)
    {
        // Materialized once so Any and Upsert do not each enumerate a lazy source.
        documents = documents.AsArray();
        // An empty batch returns before the namer or the delegate is touched, so it completes even
        // when the delegate would throw.
        if (!documents.Any())
        {
            return;
        }

        string collectionName = UnknownCollection;

        try
        {
            collectionName = _collectionNamer.GetCollectionName<T>();
            var collection = _dbFactory(ConnectionMode.Write).GetCollection<T>(collectionName);
            await collection.Upsert(documents);
        }
        catch (Exception ex)
        {
            Logger.Error(ex,
                $"LocalDatabase.Collection<{typeof(T)}>(\"{collectionName}\").{nameof(Store)}(documents) failed");

            throw;
        }
    }

    public async Task Insert<T>(T document)
    {
        string collectionName = UnknownCollection;

        try
        {
            collectionName = _collectionNamer.GetCollectionName<T>();
            var collection = _dbFactory(ConnectionMode.Write).GetCollection<T>(collectionName);
            // Uses the proxy's Insert, whereas Store goes through Upsert.
            await collection.Insert(document);
        }
        catch (Exception ex)
        {
            Logger.Error(ex, $"LocalDatabase.Collection<{typeof(T)}>(\"{collectionName}\").{nameof(Insert)}(document) failed");
            throw;
        }
    }

    public async Task Insert<T>(IEnumerable<T> documents)
    {
        documents = documents.AsArray();
        if (!documents.Any())
        {
            return;
        }

        string collectionName = UnknownCollection;

        try
        {
            collectionName = _collectionNamer.GetCollectionName<T>();
            var collection = _dbFactory(ConnectionMode.Write).GetCollection<T>(collectionName);
            await collection.Insert(documents);
        }
        catch (Exception ex)
        {
            Logger.Error(ex,
                $"LocalDatabase.Collection<{typeof(T)}>(\"{collectionName}\").{nameof(Insert)}(documents) failed");

            throw;
        }
    }

    public async Task<T?> Get<T, TKey>(TKey id)
    {
        string collectionName = UnknownCollection;

        try
        {
            collectionName = _collectionNamer.GetCollectionName<T>();
            // Reads resolve the Read-mode proxy rather than the Write one.
            var collection = _dbFactory(ConnectionMode.Read).GetCollection<T>(collectionName);
            return await collection.FindById<TKey>(id);
        }
        catch (Exception ex)
        {
            Logger.Error(ex, $"LocalDatabase.Collection<{typeof(T)}>(\"{collectionName}\").{nameof(Get)}(\"{id}\") failed");
            throw;
        }
    }

    public async Task<IEnumerable<T>> Query<T>(Expression<Func<T, bool>>? predicate = null)
    {
        string collectionName = UnknownCollection;

        try
        {
            collectionName = _collectionNamer.GetCollectionName<T>();

            var collection = _dbFactory(ConnectionMode.Read).GetCollection<T>(collectionName);
            // The predicate is forwarded unchanged, including null when the caller passed none.
            return await collection.Query(predicate);
        }
        catch (Exception ex)
        {
            Logger.Error(ex, $"LocalDatabase.Collection<{typeof(T)}>(\"{collectionName}\").{nameof(Query)}() failed");
            throw;
        }
    }

    public async Task Remove<T, TKey>(TKey id)
    {
        string collectionName = UnknownCollection;

        try
        {
            collectionName = _collectionNamer.GetCollectionName<T>();
            var collection = _dbFactory(ConnectionMode.Write).GetCollection<T>(collectionName);
            await collection.Delete<TKey>(id);
        }
        catch (Exception ex)
        {
            Logger.Error(ex, $"LocalDatabase.Collection<{typeof(T)}>(\"{collectionName}\").{nameof(Remove)}(\"{id}\") failed");
            throw;
        }
    }

    public async Task Remove<T, TKey>(IEnumerable<TKey> ids)
    {
        // Same empty-input early exit as the batch Store and Insert.
        if (!ids.Any())
        {
            return;
        }

        string collectionName = UnknownCollection;
        try
        {
            collectionName = _collectionNamer.GetCollectionName<T>();
            var collection = _dbFactory(ConnectionMode.Write).GetCollection<T>(collectionName);
            await collection.Delete<TKey>(ids);
        }
        catch (Exception ex)
        {
            Logger.Error(ex,
                $"LocalDatabase.Collection<{typeof(T)}>(\"{collectionName}\").{nameof(Remove)}(documents) failed");
            throw;
        }
    }

    /// <summary>
    /// Not wrapped in the logging try/catch: a failure in the namer or the delegate throws
    /// directly, and a failing index task reaches the caller unlogged.
    /// </summary>
    public Task EnsureIndex<T, TKey>(Expression<Func<T, TKey>> descriptor)
        => _dbFactory(ConnectionMode.Write).EnsureIndex(_collectionNamer.GetCollectionName<T>(), descriptor);
}
