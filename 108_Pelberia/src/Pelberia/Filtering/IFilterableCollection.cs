using ReactiveUI;
using System.Collections;
using System.Collections.Generic;

namespace Pelberia.Filtering
{
    public interface IFilterableCollection : IEnumerable
    {
        /// <summary>
        /// Represents the filter that is applied to the current source.
        /// </summary>
        IFilterPredicate Filter { get; }

        /// <summary>
        /// Runs Filter again over the source to rebuild the filtered result.
        /// </summary>
        void ApplyFilter();
    }

    /// <summary>
    /// Defines the contract for a collection that filters its values against a given <see cref="IFilterPredicate{T}"/>.
    /// </summary>
    /// <typeparam name="T"></typeparam>
    public interface IFilterableCollection<T> : IFilterableCollection, IReadOnlyReactiveList<T>, IReadOnlyList<T>
    {
        /// <summary>
        /// Represents the filter that is applied to the current source.
        /// </summary>
        new IFilterPredicate<T> Filter { get; }

        /// <summary>
        /// Represents the source items that can be filtered by this collection.
        /// </summary>
        IReactiveList<T> Source { get; }

        /// <summary>
        /// Represents the items that are filtered against the <see cref="Filter"/>.
        /// </summary>
        IReadOnlyReactiveList<T> FilteredItems { get; }

        /// <summary>
        /// Filtered items computed from the current Filter, as opposed to the FilteredItems list.
        /// </summary>
        IEnumerable<T> LiveFilteredItems { get; }
    }
}
