/*
 * Presents a reactive list of TItem as a read-only reactive list of the derived type TCast without
 * copying it. Every member reads or subscribes through the wrapped list. Counts, events and reset
 * signals pass straight through, while items, item change events and move notifications are cast
 * to TCast on the way out. Subscriptions, change tracking and notification suppression therefore
 * act on the wrapped list itself, and other holders of that list see their effects.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Reactive;
using System.Reactive.Linq;
using ReactiveUI;
using Splat;

namespace TelvaRia.Core.Utilities
{
    public class ReadOnlyReactiveAdapterList<TCast, TItem> : IReadOnlyReactiveList<TCast>
        where TCast : TItem
    {
        private readonly IReadOnlyReactiveList<TItem> _innerList;

        public ReadOnlyReactiveAdapterList(IReadOnlyReactiveList<TItem> innerList)
        {
            _innerList = innerList;
        }

        /// <summary>
        /// The explicit cast throws InvalidCastException when the stored item is not a TCast; a
        /// null item of a reference type comes back as null.
        /// </summary>
        public TCast this[int index] => (TCast)_innerList[index];

        public bool IsEmpty => _innerList.IsEmpty;

        /// <summary>
        /// The cast runs inside Select, so an item that isn't a TCast ends that subscription with
        /// an error instead of throwing to the list.
        /// </summary>
        public IObservable<TCast> ItemsAdded => _innerList.ItemsAdded.Select(i => (TCast)i);

        public IObservable<TCast> BeforeItemsAdded => _innerList.BeforeItemsAdded.Select(i => (TCast)i);

        public IObservable<TCast> ItemsRemoved => _innerList.ItemsRemoved.Select(i => (TCast)i);

        public IObservable<TCast> BeforeItemsRemoved => _innerList.BeforeItemsRemoved.Select(i => (TCast)i);

        /// <summary>
        /// The cast succeeds only when the runtime move info already implements
        /// IMoveInfo&lt;TCast&gt;; implementing IMoveInfo&lt;TItem&gt; alone is not enough.
        /// </summary>
        public IObservable<IMoveInfo<TCast>> BeforeItemsMoved => _innerList.BeforeItemsMoved.Select(i => (IMoveInfo<TCast>)i);

        public IObservable<IMoveInfo<TCast>> ItemsMoved => _innerList.ItemsMoved.Select(i => (IMoveInfo<TCast>)i);

        public IObservable<NotifyCollectionChangedEventArgs> Changing => _innerList.Changing;

        public IObservable<NotifyCollectionChangedEventArgs> Changed => _innerList.Changed;

        public IObservable<int> CountChanging => _innerList.CountChanging;

        public IObservable<int> CountChanged => _innerList.CountChanged;

        public IObservable<bool> IsEmptyChanged => _innerList.IsEmptyChanged;

        public IObservable<Unit> ShouldReset => _innerList.ShouldReset;

        public IObservable<IReactivePropertyChangedEventArgs<TCast>> ItemChanging => _innerList.ItemChanging.Select(i => (IReactivePropertyChangedEventArgs<TCast>)i);

        public IObservable<IReactivePropertyChangedEventArgs<TCast>> ItemChanged => _innerList.ItemChanged.Select(i => (IReactivePropertyChangedEventArgs<TCast>)i);

        /// <summary>
        /// Setting this changes tracking on the wrapped list for all its consumers.
        /// </summary>
        public bool ChangeTrackingEnabled { get => _innerList.ChangeTrackingEnabled; set => _innerList.ChangeTrackingEnabled = value; }

        public int Count => _innerList.Count;

        public event NotifyCollectionChangedEventHandler CollectionChanged
        {
            add => _innerList.CollectionChanged += value;
            remove => _innerList.CollectionChanged -= value;
        }

        public event PropertyChangedEventHandler PropertyChanged
        {
            add => _innerList.PropertyChanged += value;
            remove => _innerList.PropertyChanged -= value;
        }

        public event PropertyChangingEventHandler PropertyChanging
        {
            add => _innerList.PropertyChanging += value;
            remove => _innerList.PropertyChanging -= value;
        }

        public IEnumerator<TCast> GetEnumerator()
        {
            // OfType skips null items and items that aren't TCast, where the indexer's cast would
            // throw.
            return _innerList.OfType<TCast>().GetEnumerator();
        }

        public void RaisePropertyChanged(PropertyChangedEventArgs args)
        {
            _innerList.RaisePropertyChanged(args);
        }

        public void RaisePropertyChanging(PropertyChangingEventArgs args)
        {
            _innerList.RaisePropertyChanging(args);
        }

        public void Reset()
        {
            _innerList.Reset();
        }

        public IDisposable SuppressChangeNotifications()
        {
            return _innerList.SuppressChangeNotifications();
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            // The non-generic enumerator yields the wrapped list's items unfiltered.
            return _innerList.GetEnumerator();
        }
    }
}
