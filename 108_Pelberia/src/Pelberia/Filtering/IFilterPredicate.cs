using Pelberia.Common;

namespace Pelberia.Filtering
{
    /// <summary>
    /// A predicate over items of any type, as an untyped filterable collection exposes it.
    /// </summary>
    public interface IFilterPredicate
    {
    }

    /// <summary>
    /// Defines the base contract for a predicate that can be used to filter an item of type <typeparamref name="T"/>
    /// </summary>
    /// <typeparam name="T">The type of the items to be filtered by this filter</typeparam>
    public interface IFilterPredicate<T> : IFilterPredicate
    {
        /// <summary>
        /// Tests a single item against this filter.
        /// </summary>
        bool IsFiltered(T item);
    }
}
