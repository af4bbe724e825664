/*
 * Presents a read-only, filtered and optionally ordered view over a source sequence. The
 * constructor uses the source as a reactive list, wrapping it if needed, then derives a collection
 * keeping only items the filter predicate does not mark as filtered. ApplyFilter resets that
 * derived collection so it is rebuilt against the predicate's current behaviour, with overridable
 * hooks before and after. Nearly all list and change-notification members delegate to the derived
 * collection, and non-generic IList writes throw InvalidOperationException.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Reactive;
using System.Reactive.Concurrency;
using System.Windows;
using ReactiveUI;
using Splat;

namespace Pelberia.Filtering
{
    /// <summary>
    /// See https://codereview.stackexchange.com/questions/170660/implementing-ilist-in-a-type-safe-manner for read-only list information
    /// </summary>
    public class FilterableCollection<T> : ReactiveObject, IFilterableCollection<T>, IList
    {
        public FilterableCollection(IEnumerable<T> source, IFilterPredicate<T> filter, Func<T, T, int> orderer = null)
        {
            Filter = filter;
            // A source that already is a reactive list is used directly, so its later changes
            // reach the view; any other sequence is copied into a new list.
            if (source is IReactiveList<T>)
            {
                Source = source as IReactiveList<T>;
            }
            else
            {
                Source = new ReactiveList<T>(source);
            }
            // Items are kept when IsFiltered returns false; the orderer compares two items and is
            // passed on as given, possibly null.
            FilteredItems = Source.CreateDerivedCollection(t => t, t => !IsFiltered(t), orderer);
        }

        public IReactiveList<T> Source { get; }

        public IReadOnlyReactiveList<T> FilteredItems { get; }

        /// <summary>
        /// Re-evaluates the predicate on each enumeration, so it reflects the current filter
        /// without ApplyFilter.
        /// </summary>
        public IEnumerable<T> LiveFilteredItems => Source.Where(t => !IsFiltered(t));

        public IFilterPredicate<T> Filter { get; }

        IFilterPredicate IFilterableCollection.Filter => Filter;

        private bool IsFiltered(T item)
        {
            return Filter.IsFiltered(item);
        }

        /// <summary>
        /// Reset makes the derived collection recompute membership; OnBeforeFilter runs first and
        /// OnAfterFilter runs after the rebuild.
        /// </summary>
        public void ApplyFilter()
        {
            OnBeforeFilter();

            FilteredItems.Reset();

            OnAfterFilter();
        }

        protected virtual void OnBeforeFilter()
        { }

        protected virtual void OnAfterFilter()
        { }

        private Exception ReadOnlyException() => new InvalidOperationException("List is read only!");

        bool IList.IsFixedSize => (FilteredItems as IList).IsFixedSize;

        /// <summary>
        /// Reported read-only regardless of the derived collection, matching the write members
        /// below that throw.
        /// </summary>
        bool IList.IsReadOnly => true;

        bool ICollection.IsSynchronized => (FilteredItems as IList).IsSynchronized;

        object ICollection.SyncRoot => (FilteredItems as IList).SyncRoot;

        /// <summary>
        /// Reading indexes the filtered view, not Source; writing throws.
        /// </summary>
        object IList.this[int index] { get => FilteredItems[index]; set => throw ReadOnlyException(); }

        int IList.Add(object value) => throw ReadOnlyException();

        void IList.Clear() => throw ReadOnlyException();

        bool IList.Contains(object value) => (FilteredItems as IList).Contains(value);

        /// <summary>
        /// Positions are within the filtered view, so an item hidden by the filter is not found.
        /// </summary>
        public int IndexOf(object value) => (FilteredItems as IList).IndexOf(value);

        void IList.Insert(int index, object value) => throw ReadOnlyException();

        void IList.Remove(object value) => throw ReadOnlyException();

        void IList.RemoveAt(int index) => throw ReadOnlyException();

        void ICollection.CopyTo(Array array, int index) => (FilteredItems as IList).CopyTo(array, index);

        /// <summary>
        /// Index 0 is the first item passing the filter, which need not be Source[0].
        /// </summary>
        public T this[int index] => FilteredItems[index];

        public IObservable<T> BeforeItemsAdded => FilteredItems.BeforeItemsAdded;

        public IObservable<IMoveInfo<T>> BeforeItemsMoved => FilteredItems.BeforeItemsMoved;

        public IObservable<T> BeforeItemsRemoved => FilteredItems.BeforeItemsRemoved;

        /// <summary>
        /// Setting this changes tracking on the derived collection, not on Source.
        /// </summary>
        public bool ChangeTrackingEnabled { get => FilteredItems.ChangeTrackingEnabled; set => FilteredItems.ChangeTrackingEnabled = value; }

        public int Count => FilteredItems.Count;

        public IObservable<int> CountChanged => FilteredItems.CountChanged;

        public IObservable<int> CountChanging => FilteredItems.CountChanging;

        public bool IsEmpty => FilteredItems.IsEmpty;

        public IObservable<bool> IsEmptyChanged => FilteredItems.IsEmptyChanged;

        public IObservable<IReactivePropertyChangedEventArgs<T>> ItemChanged => FilteredItems.ItemChanged;

        public IObservable<IReactivePropertyChangedEventArgs<T>> ItemChanging => FilteredItems.ItemChanging;

        public IObservable<T> ItemsAdded => FilteredItems.ItemsAdded;

        public IObservable<IMoveInfo<T>> ItemsMoved => FilteredItems.ItemsMoved;

        public IObservable<T> ItemsRemoved => FilteredItems.ItemsRemoved;

        public IObservable<Unit> ShouldReset => FilteredItems.ShouldReset;

        IObservable<NotifyCollectionChangedEventArgs> IReactiveNotifyCollectionChanged<T>.Changed => FilteredItems.Changed;

        IObservable<NotifyCollectionChangedEventArgs> IReactiveNotifyCollectionChanged<T>.Changing => FilteredItems.Changing;

        /// <summary>
        /// Handlers attach directly to the derived collection's event.
        /// </summary>
        public event NotifyCollectionChangedEventHandler CollectionChanged
        {
            add => FilteredItems.CollectionChanged += value;
            remove => FilteredItems.CollectionChanged -= value;
        }

        public IEnumerator<T> GetEnumerator() => FilteredItems.GetEnumerator();

        /// <summary>
        /// Same as ApplyFilter, so both hooks run.
        /// </summary>
        public void Reset() => ApplyFilter();

        IEnumerator IEnumerable.GetEnumerator() => FilteredItems.GetEnumerator();
    }
}
