/*
 * Wraps another collection proxy so each of its operations runs while holding a caller-supplied
 * lock object, serializing calls among all wrappers that share that object.
 */
using System;
using System.Collections.Generic;
using System.Linq.Expressions;

namespace Pelberia.Data.Local.LiteDb;

public class CollectionProxySyncWrapper<T> : ISyncCollectionProxy<T>
{
    private readonly ISyncCollectionProxy<T> _parent;
    /// <summary>
    /// Supplied by the caller rather than created here, so several wrappers can share it and
    /// exclude one another; no null check is made.
    /// </summary>
    private readonly object _sync;

    public CollectionProxySyncWrapper(ISyncCollectionProxy<T> parent, object sync)
    {
        _parent = parent;
        _sync = sync;
    }

    /// <summary>
    /// Each method returns the parent's result unchanged from inside the lock.
    /// </summary>
    public bool Upsert<TKey>(TKey id, T document)
    {
        lock (_sync)
        {
            return _parent.Upsert<TKey>(id, document);
        }
    }

    public int Upsert(IEnumerable<T> documents)
    {
        lock (_sync)
        {
            return _parent.Upsert(documents);
        }
    }

    public void Insert(T document)
    {
        lock (_sync)
        {
            _parent.Insert(document);
        }
    }

    public void Insert(IEnumerable<T> documents)
    {
        lock (_sync)
        {
            _parent.Insert(documents);
        }
    }

    public T? FindById<TKey>(TKey id)
    {
        lock (_sync)
        {
            return _parent.FindById<TKey>(id);
        }
    }

    /// <summary>
    /// The lock covers only the call to the parent; any enumeration of the returned sequence
    /// happens after the lock is released.
    /// </summary>
    public IEnumerable<T> Query(Expression<Func<T, bool>>? predicate = null)
    {
        lock (_sync)
        {
            return _parent.Query(predicate);
        }
    }

    public bool Delete<TKey>(TKey id)
    {
        lock (_sync)
        {
            return _parent.Delete<TKey>(id);
        }
    }

    public int Delete<TKey>(IEnumerable<TKey> id)
    {
        lock (_sync)
        {
            return _parent.Delete<TKey>(id);
        }
    }

    /// <summary>
    /// Passes the whole definition array to the parent under one lock acquisition.
    /// </summary>
    public bool EnsureIndex<K>(params Expression<Func<T, K>>[] indexDefinitions)
    {
        lock (_sync)
        {
            return _parent.EnsureIndex<K>(indexDefinitions);
        }
    }

    public bool EnsureIndex(params string[] indexDefinitions)
    {
        lock (_sync)
        {
            return _parent.EnsureIndex(indexDefinitions);
        }
    }
}
