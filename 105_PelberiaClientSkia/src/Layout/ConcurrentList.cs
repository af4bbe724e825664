/*
 * Wraps a List in a recursive reader/writer lock. Reads take the read lock and changes take the
 * write lock, each released when its using block ends; EnterLock hands out the release as a
 * disposable, so callers can group several calls under one lock.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Threading;

namespace Pelberia.Client.Skia.Layout
{
    /// <summary>
    /// A list guarded by a reader/writer lock. Enumeration walks a snapshot, so a caller may change
    /// the list while iterating; EnterLock holds the lock over a sequence of calls.
    /// </summary>
    public class ConcurrentList<T> : IList<T>
    {
        private readonly List<T> _items = new List<T>();
        /// <summary>
        /// Recursion lets a thread that already holds the write lock through EnterLock still call
        /// Add or Remove; ReaderWriterLockSlim still refuses the write lock to a thread that holds
        /// only the read lock.
        /// </summary>
        private readonly ReaderWriterLockSlim _lock = new ReaderWriterLockSlim(LockRecursionPolicy.SupportsRecursion);

        /// <summary>
        /// The returned object must be disposed on the thread that entered the lock, since
        /// ReaderWriterLockSlim ties each lock to its thread.
        /// </summary>
        public IDisposable EnterLock(bool write)
        {
            if (write)
            {
                _lock.EnterWriteLock();
                return new Releaser(_lock.ExitWriteLock);
            }

            _lock.EnterReadLock();
            return new Releaser(_lock.ExitReadLock);
        }

        public T this[int index]
        {
            get { using (EnterLock(false)) return _items[index]; }
            set { using (EnterLock(true)) _items[index] = value; }
        }

        public int Count { get { using (EnterLock(false)) return _items.Count; } }

        public bool IsReadOnly => false;

        public void Add(T item) { using (EnterLock(true)) _items.Add(item); }

        public void Clear() { using (EnterLock(true)) _items.Clear(); }

        public bool Contains(T item) { using (EnterLock(false)) return _items.Contains(item); }

        public void CopyTo(T[] array, int arrayIndex) { using (EnterLock(false)) _items.CopyTo(array, arrayIndex); }

        public int IndexOf(T item) { using (EnterLock(false)) return _items.IndexOf(item); }

        public void Insert(int index, T item) { using (EnterLock(true)) _items.Insert(index, item); }

        public bool Remove(T item) { using (EnterLock(true)) return _items.Remove(item); }

        public void RemoveAt(int index) { using (EnterLock(true)) _items.RemoveAt(index); }

        /// <summary>Sorts stably: a comparer may look up the current positions of the items.</summary>
        public void Sort(IComparer<T> comparer)
        {
            using (EnterLock(true))
            {
                // Sorting a copy before refilling leaves _items unchanged if the comparer throws.
                var sorted = new List<T>(_items);
                sorted.Sort(comparer);
                _items.Clear();
                _items.AddRange(sorted);
            }
        }

        public IEnumerator<T> GetEnumerator()
        {
            T[] snapshot;
            // The read lock covers only the copy; the lock is free while the caller walks the
            // array, and changes made after the copy are not seen.
            using (EnterLock(false)) snapshot = _items.ToArray();
            return ((IEnumerable<T>)snapshot).GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

        private sealed class Releaser(Action release) : IDisposable
        {
            private Action _release = release;

            public void Dispose()
            {
                // Exchange clears the action before it runs, so a second Dispose does not release
                // the lock again.
                Interlocked.Exchange(ref _release, null)?.Invoke();
            }
        }
    }
}
