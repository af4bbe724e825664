// Stand-in for ReactiveUI's old ReactiveList<T> (removed from ReactiveUI), written from the project's
// callers: a list that reports its changes as observables and INotifyCollectionChanged, and
// optionally the property changes of its items (ChangeTrackingEnabled).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Subjects;

namespace ReactiveUI
{
    public class ReactiveList<T> : IReactiveList<T>, IReadOnlyReactiveList<T>, IList
    {
        private readonly List<T> _inner = new List<T>();
        private readonly Subject<T> _beforeItemsAdded = new Subject<T>(), _itemsAdded = new Subject<T>();
        private readonly Subject<T> _beforeItemsRemoved = new Subject<T>(), _itemsRemoved = new Subject<T>();
        private readonly Subject<IMoveInfo<T>> _beforeItemsMoved = new Subject<IMoveInfo<T>>(), _itemsMoved = new Subject<IMoveInfo<T>>();
        private readonly Subject<NotifyCollectionChangedEventArgs> _changing = new Subject<NotifyCollectionChangedEventArgs>(), _changed = new Subject<NotifyCollectionChangedEventArgs>();
        private readonly Subject<int> _countChanging = new Subject<int>(), _countChanged = new Subject<int>();
        private readonly Subject<bool> _isEmptyChanged = new Subject<bool>();
        private readonly Subject<Unit> _shouldReset = new Subject<Unit>();
        private readonly Subject<IReactivePropertyChangedEventArgs<T>> _itemChanging = new Subject<IReactivePropertyChangedEventArgs<T>>(), _itemChanged = new Subject<IReactivePropertyChangedEventArgs<T>>();
        private readonly Dictionary<object, (IDisposable Subscription, int Count)> _tracked = new Dictionary<object, (IDisposable, int)>(ReferenceEqualityComparer.Instance);
        private bool _changeTrackingEnabled;
        private int _suppressCount;

        public ReactiveList()
        {
        }

        public ReactiveList(IEnumerable<T> initialContents)
        {
            if (initialContents != null) _inner.AddRange(initialContents);
        }

        public event NotifyCollectionChangedEventHandler CollectionChanged;
        /// <summary>Raised before the list changes, with the same arguments CollectionChanged gets after it.</summary>
        public event NotifyCollectionChangedEventHandler CollectionChanging;
        public event PropertyChangedEventHandler PropertyChanged;
        public event PropertyChangingEventHandler PropertyChanging;

        public IObservable<T> BeforeItemsAdded => _beforeItemsAdded;
        public IObservable<T> ItemsAdded => _itemsAdded;
        public IObservable<T> BeforeItemsRemoved => _beforeItemsRemoved;
        public IObservable<T> ItemsRemoved => _itemsRemoved;
        /// <summary>
        /// BeforeItemsMoved and ItemsMoved never emit here, because this list has no Move method.
        /// ReactiveUI's ReactiveList reports its Move calls through them.
        /// </summary>
        public IObservable<IMoveInfo<T>> BeforeItemsMoved => _beforeItemsMoved;
        public IObservable<IMoveInfo<T>> ItemsMoved => _itemsMoved;
        public IObservable<NotifyCollectionChangedEventArgs> Changing => _changing;
        public IObservable<NotifyCollectionChangedEventArgs> Changed => _changed;
        public IObservable<int> CountChanging => _countChanging;
        public IObservable<int> CountChanged => _countChanged;
        public IObservable<bool> IsEmptyChanged => _isEmptyChanged;
        public IObservable<Unit> ShouldReset => _shouldReset;
        public IObservable<IReactivePropertyChangedEventArgs<T>> ItemChanging => _itemChanging;
        public IObservable<IReactivePropertyChangedEventArgs<T>> ItemChanged => _itemChanged;

        /// <summary>When set, the property changes of the items are reported through ItemChanging/ItemChanged.</summary>
        public bool ChangeTrackingEnabled
        {
            get => _changeTrackingEnabled;
            set
            {
                if (_changeTrackingEnabled == value) return;
                _changeTrackingEnabled = value;
                if (value) foreach (var item in _inner) Track(item);
                else UntrackAll();
            }
        }

        public int Count => _inner.Count;
        public bool IsEmpty => _inner.Count == 0;
        public bool IsReadOnly => false;

        public T this[int index]
        {
            get => _inner[index];
            set
            {
                var old = _inner[index];
                var args = new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Replace, value, old, index);
                if (Notifying)
                {
                    _beforeItemsRemoved.OnNext(old);
                    _beforeItemsAdded.OnNext(value);
                    _changing.OnNext(args);
                    CollectionChanging?.Invoke(this, args);
                }
                Untrack(old);
                _inner[index] = value;
                Track(value);
                if (Notifying)
                {
                    _itemsRemoved.OnNext(old);
                    _itemsAdded.OnNext(value);
                    RaiseChanged(args, Count);
                }
            }
        }

        public void Add(T item) => Insert(_inner.Count, item);

        public void Insert(int index, T item) => InsertItems(index, new List<T> { item });

        public void AddRange(IEnumerable<T> collection) => InsertItems(_inner.Count, collection.ToList());

        public void InsertRange(int index, IEnumerable<T> collection) => InsertItems(index, collection.ToList());

        public bool Remove(T item)
        {
            var index = _inner.IndexOf(item);
            if (index < 0) return false;
            RemoveAt(index);
            return true;
        }

        public void RemoveAt(int index) => RemoveRange(index, 1);

        public void RemoveAll(IEnumerable<T> items)
        {
            foreach (var item in items.ToList()) Remove(item);
        }

        public void RemoveRange(int index, int count)
        {
            if (count <= 0) return;
            var removed = _inner.GetRange(index, count);
            var args = new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Remove, removed, index);
            var oldCount = Count;
            if (Notifying)
            {
                foreach (var item in removed) _beforeItemsRemoved.OnNext(item);
                RaiseChanging(args, oldCount);
            }
            _inner.RemoveRange(index, count);
            foreach (var item in removed) Untrack(item);
            if (Notifying)
            {
                foreach (var item in removed) _itemsRemoved.OnNext(item);
                RaiseChanged(args, oldCount);
            }
        }

        /// <summary>Removes all items: each is reported removed, then the list reports a reset.</summary>
        public void Clear()
        {
            var removed = _inner.ToList();
            var args = new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset);
            var oldCount = Count;
            if (Notifying)
            {
                foreach (var item in removed) _beforeItemsRemoved.OnNext(item);
                RaiseChanging(args, oldCount);
            }
            _inner.Clear();
            UntrackAll();
            if (Notifying)
            {
                foreach (var item in removed) _itemsRemoved.OnNext(item);
                RaiseChanged(args, oldCount);
                _shouldReset.OnNext(Unit.Default);
            }
        }

        /// <summary>Tells the listeners to read the whole list again.</summary>
        public virtual void Reset()
        {
            var args = new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset);
            _changing.OnNext(args);
            CollectionChanging?.Invoke(this, args);
            RaiseChanged(args, Count);
            _shouldReset.OnNext(Unit.Default);
        }

        /// <summary>No change is reported until the returned handle is disposed; then the list reports a reset.</summary>
        public IDisposable SuppressChangeNotifications()
        {
            _suppressCount++;
            return Disposable.Create(() =>
            {
                if (--_suppressCount == 0) Reset();
            });
        }

        public bool Contains(T item) => _inner.Contains(item);
        public int IndexOf(T item) => _inner.IndexOf(item);
        public void CopyTo(T[] array, int arrayIndex) => _inner.CopyTo(array, arrayIndex);
        public IEnumerator<T> GetEnumerator() => _inner.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => _inner.GetEnumerator();

        public void RaisePropertyChanging(PropertyChangingEventArgs args) => PropertyChanging?.Invoke(this, args);
        public void RaisePropertyChanged(PropertyChangedEventArgs args) => PropertyChanged?.Invoke(this, args);

        bool IList.IsFixedSize => false;
        bool ICollection.IsSynchronized => false;
        object ICollection.SyncRoot => ((ICollection)_inner).SyncRoot;
        object IList.this[int index] { get => this[index]; set => this[index] = (T)value; }
        int IList.Add(object value) { Add((T)value); return Count - 1; }
        bool IList.Contains(object value) => value is T t && Contains(t);
        int IList.IndexOf(object value) => value is T t ? IndexOf(t) : -1;
        void IList.Insert(int index, object value) => Insert(index, (T)value);
        void IList.Remove(object value) { if (value is T t) Remove(t); }
        void ICollection.CopyTo(Array array, int index) => ((ICollection)_inner).CopyTo(array, index);

        private bool Notifying => _suppressCount == 0;

        private void InsertItems(int index, List<T> items)
        {
            if (items.Count == 0) return;
            var args = new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add, items, index);
            var oldCount = Count;
            if (Notifying)
            {
                foreach (var item in items) _beforeItemsAdded.OnNext(item);
                RaiseChanging(args, oldCount);
            }
            _inner.InsertRange(index, items);
            foreach (var item in items) Track(item);
            if (Notifying)
            {
                foreach (var item in items) _itemsAdded.OnNext(item);
                RaiseChanged(args, oldCount);
            }
        }

        private void RaiseChanging(NotifyCollectionChangedEventArgs args, int oldCount)
        {
            _changing.OnNext(args);
            CollectionChanging?.Invoke(this, args);
            _countChanging.OnNext(oldCount);
            RaisePropertyChanging(new PropertyChangingEventArgs(nameof(Count)));
        }

        private void RaiseChanged(NotifyCollectionChangedEventArgs args, int oldCount)
        {
            _changed.OnNext(args);
            CollectionChanged?.Invoke(this, args);
            // Count and IsEmpty go through ReactiveUI's RaisePropertyChanged, which WhenAnyValue observes on a reactive object,
            // and through the PropertyChanged event, which ReactiveUI's raise does not reach on this list (bindings and relays listen there).
            if (oldCount != Count)
            {
                _countChanged.OnNext(Count);
                this.RaisePropertyChanged(nameof(Count));
                RaisePropertyChanged(new PropertyChangedEventArgs(nameof(Count)));
            }
            if ((oldCount == 0) != IsEmpty)
            {
                _isEmptyChanged.OnNext(IsEmpty);
                this.RaisePropertyChanged(nameof(IsEmpty));
                RaisePropertyChanged(new PropertyChangedEventArgs(nameof(IsEmpty)));
            }
            RaisePropertyChanged(new PropertyChangedEventArgs("Item[]"));
        }

        private void Track(T item)
        {
            if (!_changeTrackingEnabled || item is not INotifyPropertyChanged inpc) return;
            if (_tracked.TryGetValue(item, out var entry))
            {
                _tracked[item] = (entry.Subscription, entry.Count + 1);
                return;
            }
            PropertyChangedEventHandler changed = (_, e) => _itemChanged.OnNext(new ReactivePropertyChangedEventArgs<T>(item, e.PropertyName));
            PropertyChangingEventHandler changing = (_, e) => _itemChanging.OnNext(new ReactivePropertyChangedEventArgs<T>(item, e.PropertyName));
            inpc.PropertyChanged += changed;
            if (item is INotifyPropertyChanging inpcg) inpcg.PropertyChanging += changing;
            _tracked[item] = (Disposable.Create(() =>
            {
                inpc.PropertyChanged -= changed;
                if (item is INotifyPropertyChanging g) g.PropertyChanging -= changing;
            }), 1);
        }

        private void Untrack(T item)
        {
            if (item == null || !_tracked.TryGetValue(item, out var entry)) return;
            if (entry.Count > 1)
            {
                _tracked[item] = (entry.Subscription, entry.Count - 1);
                return;
            }
            entry.Subscription.Dispose();
            _tracked.Remove(item);
        }

        private void UntrackAll()
        {
            foreach (var entry in _tracked.Values) entry.Subscription.Dispose();
            _tracked.Clear();
        }
    }
}
