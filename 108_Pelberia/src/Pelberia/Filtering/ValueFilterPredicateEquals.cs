/*
 * Equality predicate for value facets. An item is filtered when its value differs from the facet
 * value, and Negate flips this so that matching items are filtered instead.
 */
using System;

namespace Pelberia.Filtering
{
    public class ValueFilterPredicateEquals<T, TValue> : IValueFilterPredicate<T, TValue>
    {
        private Func<T, TValue> _valueGetter;

        public bool Negate { get; set; }

        public ValueFilterPredicateEquals(Func<T, TValue> valueGetter, bool negate = false)
        {
            CommonContract.Requires<ArgumentNullException>(valueGetter != null);

            _valueGetter = valueGetter;
            Negate = negate;
        }

        public bool IsFiltered(T item, TValue value)
        {
            var itemValue = _valueGetter(item);
            var isEqual = object.Equals(itemValue, value);

            // For example, with item value "L" and facet value "L", isEqual is true, so the item
            // is kept unless Negate is set.
            return Negate ? isEqual : !isEqual;
        }
    }
}
