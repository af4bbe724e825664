/*
 * A predicate whose IsFiltered returns false for every item it is given.
 */
using Pelberia.Filtering;

namespace TelvaRia.Model.DataFilters
{
    public class EmptyPredicate<T> : IFilterPredicate<T>
    {
        public bool IsFiltered(T item)
        {
            return false;
        }
    }
}
