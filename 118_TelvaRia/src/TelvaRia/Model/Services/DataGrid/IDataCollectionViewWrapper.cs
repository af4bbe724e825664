/*
 * Wraps a collection view with a settable predicate on untyped items and observables for filter,
 * collection and sort-description changes. It also offers a Refresh call and a read-only
 * collection of sort descriptions.
 */
namespace TelvaRia.Model.Services.DataGrid;

using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;

public interface IDataCollectionViewWrapper
{
    IEnumerable Items { get; }

    Func<object, bool> Filter { get; set; }

    IObservable<Func<object, bool>> FilterChanged { get; }

    IObservable<NotifyCollectionChangedEventArgs> CollectionChanged { get; }

    IObservable<NotifyCollectionChangedEventArgs> SortDescriptionsCollectionChanged { get; }

    void Refresh();

    IReadOnlyCollection<IDataSortDescription> GetSortDescriptions();
}
