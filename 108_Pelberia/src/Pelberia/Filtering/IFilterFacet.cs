using Pelberia.Common;
using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace Pelberia.Filtering
{
    /// <summary>
    /// A facet that selects items by one value of type <typeparamref name="TValue"/>.
    /// </summary>
    public interface IFilterFacet<T, TValue> : IFilterFacet<T>
    {
    }

    /// <summary>
    /// Also an IObservable of bool, so subscribers are told when the facet's selection changes.
    /// </summary>
    public interface IFilterFacet<T> : IFilterPredicate<T>, ISelectableModel, INotifyPropertyChanged, IObservable<bool>
    {
        string Name { get; }

        /// <summary>
        /// Number of items matching this facet, refreshed by UpdateState.
        /// </summary>
        int Count { get; }

        void UpdateState(IEnumerable<T> items);
    }
}
