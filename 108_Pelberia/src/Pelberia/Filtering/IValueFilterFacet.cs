using Pelberia.Common;

namespace Pelberia.Filtering
{
    /// <summary>
    /// A facet bound to one TValue, tested against items through Predicate.
    /// </summary>
    public interface IValueFilterFacet<T, TValue> : IFilterFacet<T, TValue>, ISelectableModel<TValue>
    {
        /// <summary>
        /// Represents the value predicate of this facet.
        /// </summary>
        IValueFilterPredicate<T, TValue> Predicate { get; }
    }
}
