/*
 * Keeps keyed objects behind one lock, building each object on first request through a factory.
 * Invalidation marks an entry expired and drops it unless it is flagged disposable. The next
 * GetOrCreateItem call then rebuilds it.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace Pelberia.Client.Skia.Layout
{
    public class RenderCache
    {
        /// <summary>
        /// Guards every read and write of _cache, since Dictionary is not thread-safe by itself.
        /// </summary>
        private object _cacheLocker = new object();

        private Dictionary<string, ICachedItem> _cache = new Dictionary<string, ICachedItem>();

        public void Clear()
        {
            lock (_cacheLocker)
            {
                _cache.Clear();
            }
        }

        /// <summary>
        /// Unknown keys are ignored. CachedItem always reports IsDisposable as false, so for
        /// entries it creates this removes the entry.
        /// </summary>
        public void InvalidateItem(string key)
        {
            lock (_cacheLocker)
            {
                if (_cache.TryGetValue(key, out var item))
                {
                    item.IsExpired = true;

                    if (!item.IsDisposable)
                    {
                        _cache.Remove(key);
                    }
                }
            }
        }

        /// <summary>
        /// The cached object is returned only if it is stored under the same T and has not expired.
        /// Otherwise the old entry is removed and factory is called. For example, an int cached
        /// under "a" is replaced when "a" is requested as a string.
        /// </summary>
        public T GetOrCreateItem<T>(string key, Func<T> factory)
        {
            lock (_cacheLocker)
            {
                if (_cache.TryGetValue(key, out var item))
                {
                    if (item is CachedItem<T> casted && !casted.IsExpired)
                    {
                        return casted.Instance;
                    }

                    _cache.Remove(key);
                }

                // The factory runs while the lock is held, so other callers wait for it. If it
                // throws, nothing is added, and any old entry is already gone.
                var newItem = new CachedItem<T>(factory());

                _cache.Add(key, newItem);

                return newItem.Instance;
            }
        }


        private class CachedItem<T> : ICachedItem
        {
            public T Instance { get; private set; }

            public bool IsExpired { get; set; } = false;

            public CachedItem(T instance)
            {
                Instance = instance;
            }

            public bool IsDisposable => false;
        }

        internal interface ICachedItem
        {
            bool IsExpired { get; set; }

            bool IsDisposable { get; }
        }
    }
}
