/*
 * Wraps an ILocalDatabase in blocking calls: each synchronous method checks the cancellation token
 * once, then waits on the database task with GetAwaiter().GetResult(), so the token cannot stop
 * work already started. The database is built lazily on first member access, from a factory that
 * receives the optional id selector. The Async members run their synchronous twins on the thread
 * pool through Task.Run.
 */
using Pelberia.Data.OfflineSupport;
using System.Linq.Expressions;

namespace Pelberia.Data.Local.Storage;

public class PermanentStore<T, TKey> : IPermanentStore<T>
{    
    private readonly Expression<Func<T, TKey>>? _idSelector;                
    private readonly Lazy<ILocalDatabase> _database;

    public PermanentStore(Func<Expression<Func<T, TKey>>?, ILocalDatabase> dbFactory, Expression<Func<T, TKey>>? idSelector = null)
    {        
        CollectionNamer.ValidateEntity<T>();
        
        _idSelector = idSelector;            
        // ExecutionAndPublication makes concurrent first callers share one factory invocation, so
        // only one database instance is created.
        _database = new(() => dbFactory(_idSelector), LazyThreadSafetyMode.ExecutionAndPublication);            
    }

    public void Refresh(T entity, CancellationToken cancellation = default)
    {
        cancellation.ThrowIfCancellationRequested();
        
        // Without a selector the key cannot be derived from the entity, so callers must use the
        // overload that takes an explicit id.
        if (_idSelector == null)
            throw new NotSupportedException($"{nameof(PermanentStore<T, TKey>)} - operation {nameof(Refresh)}() not allowed - Id selector is not specified for {GetType()}");

        // The selector expression is compiled again on every call before it is applied to the
        // entity.
        var key = _idSelector.Compile()(entity);
        _database.Value.Store<T, TKey>(key, entity).GetAwaiter().GetResult();
    }

    public void Refresh<T0>(T0 id, T entity, CancellationToken cancellation = default)
    {
        cancellation.ThrowIfCancellationRequested();
        _database.Value.Store(id, entity).GetAwaiter().GetResult();
    }

    public void Refresh(IEnumerable<T> entities, CancellationToken cancellation = default)
    {
        cancellation.ThrowIfCancellationRequested();                
        _database.Value.Store(entities).GetAwaiter().GetResult();
    }

    public IEnumerable<T> Query(Expression<Func<T, bool>> predicate, CancellationToken cancellation = default)
    {
        cancellation.ThrowIfCancellationRequested();
        return _database.Value.Query(predicate).GetAwaiter().GetResult();            
    }

    public Task<IEnumerable<T>> QueryAsync(Expression<Func<T, bool>>? predicate = null, CancellationToken cancellation = default)
        => Task.Run(() => Query(predicate!, cancellation));

    public void Remove<T0>(IEnumerable<T0> ids, CancellationToken cancellation = default)
    {
        cancellation.ThrowIfCancellationRequested();
        _database.Value.Remove<T, T0>(ids);
    }        

    public T? Get<T0>(T0 id, CancellationToken cancellation = default)
    {
        cancellation.ThrowIfCancellationRequested();
        return _database.Value.Get<T, T0>(id).GetAwaiter().GetResult();            
    }        

    /// <summary>
    /// Task.Run moves the blocking Get off the caller's thread.
    /// </summary>
    public Task<T?> GetAsync<T0>(T0 id, CancellationToken cancellation = default)
        => Task.Run(() => Get(id, cancellation));
}
