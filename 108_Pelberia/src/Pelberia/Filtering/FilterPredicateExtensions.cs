/*
 * Combines filter predicates. IsFiltered true means an item is excluded, and WhereItem true means
 * it is kept.
 */
using System.Linq;
using System.Collections.Generic;

namespace Pelberia.Filtering
{
    public static class FilterPredicateExtensions
    {
        public static bool WhereItem<T>(this IFilterPredicate<T> @this, T item) => !@this.IsFiltered(item);

        public static bool IsFilteredMany<T>(this IEnumerable<IFilterPredicate<T>> predicates, T item, bool useOr = false)
        {
            if (!predicates.Any())
                return false;

            // With useOr false, an item is filtered only if no predicate keeps it. For example,
            // with two predicates where one keeps the item, the item is not filtered.
            return useOr
                ? predicates.Any(p => p.IsFiltered(item))
                : !predicates.Any(p => p.WhereItem(item));
        }

        public static bool WhereItemMany<T>(this IEnumerable<IFilterPredicate<T>> predicates, T item, bool useOr = true) => !predicates.IsFilteredMany(item, !useOr);
    }
}
