/*
 * Adapts a two-argument delegate, which takes the item and a facet value, to the value filter
 * predicate interface.
 */
using System;

namespace Pelberia.Filtering
{
    public class FuncValueFilterPredicate<T, TValue> : IValueFilterPredicate<T, TValue>
    {
        private Func<T, TValue, bool> _predicate;

        public FuncValueFilterPredicate(Func<T, TValue, bool> predicate)
        {
            _predicate = predicate;
        }

        public bool IsFiltered(T itemValue, TValue value) => _predicate(itemValue, value);
    }
}
