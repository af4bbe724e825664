/*
 * Fixed-size history holding the last max items added, seven by default, and overwriting the
 * oldest once full. pos is the next slot to write and n is the total number ever added.
 */
using System.Collections.Generic;
using System.Linq;

namespace Pelberia.VideoExpress.Model.Extensions
{
    public class RingBuffer<T>
    {
        protected T[] history;
        protected int pos;
        protected int n;

        public RingBuffer(int max = 7)
        {
            history = new T[max];
        }

        /// <summary>
        /// With max 7 after 8 adds, pos is 1, so Last reads index 0.
        /// </summary>
        public T Last { get => n == 0 ? default(T) : history[(pos + history.Length - 1) % history.Length]; }
        public T First
        {
            get
            {
                if (n== 0) return default(T);
                // Once the buffer is full, pos points at the oldest item; before that the oldest
                // item sits at index 0.
                if (n >= history.Length) return history[pos];
                return history[0];
            }
        }

        public IEnumerable<T> All
        {
            get
            {
                if (n >= history.Length)
                    return history.Skip(pos).Concat(history.Take(pos));
                return history.Take(n);
            }
        }

        public int Count {
            get
            {
                if (n > history.Length)
                    return history.Length;
                return n;
            }
        }

        public int Counter { get => n; }

        public virtual void Add(T t)
        {
            history[pos] = t;
            n++;
            pos = n % history.Length;
        }
    }
}
