/*
 * Thread-safe map from integer id to item that also keeps a position for each id, so items can be
 * listed by position (Sorted) or in dictionary order (Unsorted). Items live in map and positions
 * in order. Set, TryAdd and TryRemove update both maps together with count, and SetOrder renumbers
 * the positions.
 */
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

namespace Pelberia.VideoExpress.Model.Extensions
{
    public class ConcurrentList<T>
    {
        ConcurrentDictionary<int, T> map = new ConcurrentDictionary<int, T>();

        /// <summary>
        /// Holds the position of each id; Sorted yields only the ids that are still present in map.
        /// </summary>
        ConcurrentDictionary<int, int> order = new ConcurrentDictionary<int, int>();

        private volatile int counter;

        private volatile int count;

        public int Count
        {
            get { return count; }
        }

        public IEnumerable<T> Sorted
        {
            get
            {

                // The positions are copied to a list first, so the sort runs on a snapshot while
                // other threads keep changing order.
                var o = order.ToList();

                foreach (var x in o.OrderBy(x => x.Value))
                    if (map.TryGetValue(x.Key, out var t))
                        yield return t;
            }
        }

        public IEnumerable<T> Unsorted
        {
            get
            {
                return map.Select(x => x.Value);
            }
        }

        public void Clear(System.Action<T> f)
        {

            // Each removed item is passed to f, which may be null; ids that another thread removes
            // in the meantime are skipped because TryRemove fails.
            foreach (var i in map.Select(x => x.Key))
                if (TryRemove(i, out var t))
                    f?.Invoke(t);
        }

        public void Set(int id, T value, int? pos = null)
        {
            var isNew = false;
            // isNew records which factory ran, so count and order change only for a new id;
            // updating an existing id keeps its position unless pos is given.
            map.AddOrUpdate(id, k => { isNew = true; return value; }, (k, old) => { isNew = false; return value; });
            if (isNew)
            {
                Interlocked.Increment(ref count);
                // Without pos, a new item goes after earlier automatic ones: on an empty list the
                // first add gets 1+1=2 and the second 2+2=4.
                order[id] = pos ?? (count + Interlocked.Increment(ref counter));
            }
            else if (pos.HasValue)
                order[id] = pos.Value;
        }

        public bool TryAdd(int id, T value, int? pos = null)
        {
            var added = map.TryAdd(id, value);
            if (added)
            {
                Interlocked.Increment(ref count);
                order[id] = pos ?? (count + Interlocked.Increment(ref counter));
            }
            return added;
        }

        public bool TryRemove(int id)
        {
            return TryRemove(id, out _);
        }

        public bool TryRemove(int id, out T value)
        {
            var removed = map.TryRemove(id, out value);
            
            if (removed)
            {
                Interlocked.Decrement(ref count);
                order.TryRemove(id, out var x);
            }
            return removed;
        }

        public void SetOrder(IEnumerable<int> ids)
        {

            var index = 0;
            // Positions restart at 1 in the given order, and ids that are left out keep their old
            // positions.
            foreach (var id in ids)
                order[id] = ++index;
        }
    }
}
