/*
 * Typed wrapper over ItemFilter that adapts Func<T, bool> filters to the untyped
 * ItemFilterDelegate and rejects items that are not T before the base check runs.
 */
using System;

namespace Pelberia.Controls
{
    public class ItemFilter<T> : ItemFilter
    {
        internal bool IsConform(T item) => base.IsConform(item);

        internal override bool IsConform(object item)
        {
            if (item is T nItem)
                return base.IsConform(nItem);

            throw new ArgumentException($"{nameof(item)} has to be type of {typeof(T)}");
        }

        /// <summary>
        /// The lambda casts each item to T, so the wrapped filter fails on any item that is not T.
        /// </summary>
        public void AddOrUpdate(object sender, Func<T, bool> filter)
            => AddOrUpdate(sender, new ItemFilterDelegate(x => filter((T)x)));
        public void Reset(object sender, Func<T, bool> filter)
            => Reset(sender, new ItemFilterDelegate(x => filter((T)x)));
    }
}
