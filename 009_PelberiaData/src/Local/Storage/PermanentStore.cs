/*
 * Gives typed store, query, get and remove access to one local database for a single entity type.
 * The database comes from a factory that runs on first use, and every index configured up to that
 * point is created then. Each operation checks its token once, before calling the database, and
 * then awaits the database call. The Async-named methods only forward to their plain counterparts.
 */
using System.Linq.Expressions;
using Pelberia.Data.OfflineSupport;

namespace Pelberia.Data.Local.Storage;

public class PermanentStore<T> : IPermanentStore<T>
{
    private readonly Lazy<ILocalDatabase> _database;
    /// <summary>
    /// Read only inside the lazy factory, so indexes configured after the database is first opened
    /// are never created on it.
    /// </summary>
    private readonly List<Func<ILocalDatabase, Task>> _indexes = new();
    
    public PermanentStore(Func<ILocalDatabase> dbFactory)
    {
        // ExecutionAndPublication runs the factory at most once even under concurrent first calls.
        // If the factory throws, that exception is cached and rethrown on every later access.
        // The configured indexes are made once, when the database is first opened.
        _database = new Lazy<ILocalDatabase>(() =>
        {
            var database = dbFactory();
            // Each index task is waited on synchronously because a Lazy factory cannot be async.
            foreach (var ensureIndex in _indexes) ensureIndex(database).GetAwaiter().GetResult();
            return database;
        }, LazyThreadSafetyMode.ExecutionAndPublication);
    }

    public void ConfigureIndex<TKey>(Expression<Func<T, TKey>> field) => _indexes.Add(db => db.EnsureIndex(field));

    public void ConfigureIndex(string field)
    {
        // Builds document => (object)document.field. The boxing Convert lets value-type members
        // fit Func<T, object>, and an unknown field name makes Expression.PropertyOrField throw
        // ArgumentException when the index is configured.
        var document = Expression.Parameter(typeof(T), "document");
        ConfigureIndex(Expression.Lambda<Func<T, object>>(Expression.Convert(Expression.PropertyOrField(document, field), typeof(object)), document));
    }
    
    public async Task Refresh(T entity, CancellationToken cancellation = default)
    {
        cancellation.ThrowIfCancellationRequested();
        
        await _database.Value.Store(entity);
    }

    public async Task Refresh(IEnumerable<T> entities, CancellationToken cancellation = default)
    {
        cancellation.ThrowIfCancellationRequested();
        
        await _database.Value.Store(entities);
    }

    public async Task<IEnumerable<T>> Query(Expression<Func<T, bool>>? predicate = null, CancellationToken cancellation = default)
    {
        cancellation.ThrowIfCancellationRequested();
        
        return  await _database.Value.Query(predicate);
    }

    public async Task<IEnumerable<T>> QueryAsync(Expression<Func<T, bool>>? predicate = null, CancellationToken cancellation = default)
    {
        return await Query(predicate, cancellation);
    }

    public async Task Remove<TKey>(IEnumerable<TKey> ids, CancellationToken cancellation = default)
    {
        cancellation.ThrowIfCancellationRequested();
        
        await _database.Value.Remove<T, TKey>(ids);
    }

    public async Task<T?> Get<TKey>(TKey id, CancellationToken cancellation = default)
    {
        cancellation.ThrowIfCancellationRequested();
        
        return await _database.Value.Get<T, TKey>(id);
    }

    public async Task<T?> GetAsync<TKey>(TKey id, CancellationToken cancellation = default)
    {
        return await Get(id, cancellation);
    }
}
