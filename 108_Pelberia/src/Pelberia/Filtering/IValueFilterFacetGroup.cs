using System.Collections.Generic;

namespace Pelberia.Filtering
{
    /// <summary>
    /// A facet group whose facets are built from distinct TValue values and tested through
    /// ValuePredicate.
    /// </summary>
    public interface IValueFilterFacetGroup<T, TValue> : IFilterFacetGroup<T>
    {
        /// <summary>
        /// Represents the base predicate this group uses for filtering items based on their value.
        /// </summary>
        IValueFilterPredicate<T, TValue> ValuePredicate { get; }

        /// <summary>
        /// Builds one facet per value; preserveSelection keeps the earlier selection for values
        /// that are still present.
        /// </summary>
        void CreateFacets(IEnumerable<TValue> values, bool preserveSelection);
    }
}
