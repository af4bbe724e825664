/*
 * Wraps a delegate as a filter predicate, where a true result means the item is filtered out. A
 * null delegate is rejected at construction.
 */
using System;

namespace Pelberia.Filtering
{
    public class FilterPredicate<T> : IFilterPredicate<T>
    {
        private Func<T, bool> _predicate;

        public FilterPredicate(Func<T, bool> predicate)
        {
            CommonContract.Requires<ArgumentNullException>(predicate != null);

            _predicate = predicate;
        }

        public virtual bool IsFiltered(T item) => _predicate(item);
    }
}
