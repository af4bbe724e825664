/*
 * Where returns true when the predicate keeps the item for the given value.
 */
namespace Pelberia.Filtering
{
    public static class ValueFilterPredicateExtensions
    {
        public static bool Where<T, V>(IValueFilterPredicate<T, V> @this, T item, V value) => !@this.IsFiltered(item, value);
    }
}
