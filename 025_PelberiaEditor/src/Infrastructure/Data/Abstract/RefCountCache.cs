/*
 * Shares reference-counted cache entries by key under a single lock. GetOrAdd either hands back an
 * existing entry with its count raised or stores a freshly built one. GetSnapshot returns the live
 * entries and evicts those whose count has dropped to zero, disposing their chained resources.
 */
using System;
using System.Collections.Generic;
using System.Reactive.Disposables;
using System.Threading;

namespace Pelberia.Editor.Infrastructure.Data.Abstract;

public class RefCountCache<TKey, TValue>  where TValue: CacheObject
{
    private readonly Dictionary<TKey, TValue> _cache = new();
    private readonly object _cacheSync = new();
    
    public List<KeyValuePair<TKey, TValue>> GetSnapshot()
    {
        var result = new List<KeyValuePair<TKey, TValue>>();

        var keysToPurge = new List<TKey>();
        
        lock (_cacheSync)
        {
            foreach (var keyAndValue in _cache)
            {
                if (keyAndValue.Value.RefCount > 0)
                {
                    result.Add(keyAndValue);
                    continue;
                }
                
                keysToPurge.Add(keyAndValue.Key);
                keyAndValue.Value.ChainedResources.Dispose();
            }
            
            // Removal waits until the loop ends because the dictionary cannot be changed while it
            // is being enumerated.
            keysToPurge.ForEach(key => _cache.Remove(key));
            return result;
        }
    }
    
    public TValue GetOrAdd(TKey key, Func<TValue> factoryFunc)
    {
        lock (_cacheSync)
        {
            if (_cache.TryGetValue(key, out var cachedValue))
            {
                Interlocked.Increment(ref cachedValue.RefCount);
                return cachedValue;
            }

            // The factory runs inside the lock, and its result is stored without an increment; the
            // new entry's initial count of one covers this caller.
            return _cache[key] = factoryFunc.Invoke();
        }
    }

    public bool TryGetValue(TKey key, out TValue value)
    {
        lock (_cacheSync)
        {
            return _cache.TryGetValue(key, out value);
        }
    }
}
