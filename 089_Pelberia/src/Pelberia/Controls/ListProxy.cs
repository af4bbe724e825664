using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Reactive.Concurrency;
using System.Reactive.Disposables;
using Pelberia.Client;

namespace Pelberia.Controls;

/// <summary>
/// The view over a source collection that a grid shows: the source items that pass <see cref="Filter"/>,
/// ordered by the priority sort (when set) and then the sort keys (the first is the primary one), or
/// in source order without sorting. It follows the source's changes (on the given scheduler when
/// one is given) and raises its own collection changes: adds and removes where the view only grew
/// or shrank, a Reset otherwise. While notifications are suspended the view is left as it is.
/// </summary>
public abstract class ListProxy : IList, INotifyCollectionChanged, INotifyPropertyChanged
{
    private readonly List<ListProxySortDescription> _sorting = new();
    private ListProxySortDescription? _prioritySorting;
    private int _suspendCount;

    protected ListProxy(ItemFilter filter)
    {
        Filter = filter;
        Filter.Changed += (_, _) => BuildList();
    }

    protected object SyncRoot { get; } = new();

    public event NotifyCollectionChangedEventHandler? CollectionChanged;

    public event PropertyChangedEventHandler? PropertyChanged;

    public event EventHandler? SortingChanged;

    public ItemFilter Filter { get; }

    /// <summary>The source items, filter and sorting aside.</summary>
    public IEnumerable OriginalItems => GetOriginalItems();

    public bool HasSort => _sorting.Count > 0;

    public bool HasPrioritySorting => _prioritySorting != null;

    public bool IsNotificationSuspended => _suspendCount > 0;

    public abstract int Count { get; }

    protected abstract IEnumerable GetOriginalItems();

    protected abstract IList GetView();

    public void RaiseCollectionChanged(NotifyCollectionChangedEventArgs args)
    {
        CollectionChanged?.Invoke(this, args);
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Count)));
    }

    /// <summary>The sort keys, primary first (the priority sort not included).</summary>
    public IEnumerable<ListProxySortDescription> GetSortDescription()
    {
        return _sorting.Select(s => new ListProxySortDescription(s.PropertyName, s.Ascending)).ToArray();
    }

    public IEnumerable<(string PropertyName, bool IsAscending)> GetSortedProperties()
    {
        return _sorting.Select(s => (s.PropertyName, s.Ascending)).ToArray();
    }

    /// <summary>
    /// Makes the property the primary sort key (the others follow it). Without a direction a key
    /// already sorted keeps its direction; a new one sorts ascending.
    /// </summary>
    public void UpdateSorting(string propertyName, bool? ascending = null)
    {
        var existing = _sorting.FirstOrDefault(s => s.PropertyName == propertyName);
        if (existing != null)
        {
            _sorting.Remove(existing);
        }

        _sorting.Insert(0, new ListProxySortDescription(propertyName, ascending ?? existing?.Ascending ?? true));
        OnSortingChanged();
    }

    public void RemoveSorting()
    {
        if (_sorting.Count == 0)
        {
            return;
        }

        _sorting.Clear();
        OnSortingChanged();
    }

    /// <summary>Back to the source order.</summary>
    public void SetDefaultOrder() => RemoveSorting();

    /// <summary>
    /// A sort applied before the sort keys (rows stay under their group); null removes it.
    /// </summary>
    public void UpdatePrioritySorting(string? propertyName, bool ascending = true)
    {
        _prioritySorting = propertyName == null ? null : new ListProxySortDescription(propertyName, ascending);
        BuildList();
    }

    public void UpdatePrioritySorting<TItem>(string? propertyName, bool ascending = true)
    {
        if (propertyName != null && typeof(TItem).GetProperty(propertyName) == null)
        {
            throw new ArgumentException($"{typeof(TItem)} has no property {propertyName}", nameof(propertyName));
        }

        UpdatePrioritySorting(propertyName, ascending);
    }

    /// <summary>
    /// Holds the view (no rebuilds, no events) until the returned handle is disposed; the view is
    /// then rebuilt.
    /// </summary>
    public IDisposable SuspendNotifications()
    {
        lock (SyncRoot)
        {
            _suspendCount++;
        }

        return Disposable.Create(() =>
        {
            bool resumed;
            lock (SyncRoot)
            {
                resumed = --_suspendCount == 0;
            }

            if (resumed)
            {
                BuildList();
            }
        });
    }

    public void DoWithSuppressNotification(Action action)
    {
        using (SuspendNotifications())
        {
            action();
        }
    }

    /// <summary>
    /// Filters and sorts the source again. With dontCloseEditPanel an unchanged view raises
    /// nothing (an open cell editor stays open) and a grown or shrunk one raises adds or removes;
    /// without it the view always raises a Reset.
    /// </summary>
    public abstract void BuildList(bool dontCloseEditPanel = true);

    protected int CompareItems(object? x, object? y)
    {
        if (_prioritySorting != null)
        {
            int result = CompareBy(_prioritySorting, x, y);
            if (result != 0)
            {
                return result;
            }
        }

        foreach (var sort in _sorting)
        {
            int result = CompareBy(sort, x, y);
            if (result != 0)
            {
                return result;
            }
        }

        return 0;
    }

    protected bool IsSorted => _prioritySorting != null || _sorting.Count > 0;

    private static int CompareBy(ListProxySortDescription sort, object? x, object? y)
    {
        object? xValue = x.GetPropertyValue(sort.PropertyName);
        object? yValue = y.GetPropertyValue(sort.PropertyName);
        int result = System.Collections.Comparer.Default.Compare(xValue, yValue);
        return sort.Ascending ? result : -result;
    }

    private void OnSortingChanged()
    {
        BuildList();
        SortingChanged?.Invoke(this, EventArgs.Empty);
    }

    #region IList

    bool IList.IsFixedSize => false;

    bool IList.IsReadOnly => false;

    bool ICollection.IsSynchronized => true;

    object ICollection.SyncRoot => SyncRoot;

    object? IList.this[int index]
    {
        get => GetView()[index];
        set => throw new NotSupportedException();
    }

    int IList.Add(object? value) => throw new NotSupportedException();

    void IList.Clear() => throw new NotSupportedException();

    bool IList.Contains(object? value)
    {
        lock (SyncRoot)
        {
            return GetView().Contains(value);
        }
    }

    int IList.IndexOf(object? value)
    {
        lock (SyncRoot)
        {
            return GetView().IndexOf(value);
        }
    }

    void IList.Insert(int index, object? value) => throw new NotSupportedException();

    void IList.Remove(object? value) => throw new NotSupportedException();

    void IList.RemoveAt(int index) => throw new NotSupportedException();

    void ICollection.CopyTo(Array array, int index)
    {
        lock (SyncRoot)
        {
            GetView().CopyTo(array, index);
        }
    }

    IEnumerator IEnumerable.GetEnumerator() => GetEnumeratorCore();

    public IEnumerator GetEnumerator() => GetEnumeratorCore();

    protected abstract IEnumerator GetEnumeratorCore();

    #endregion
}

/// <inheritdoc />
public class ListProxy<T> : ListProxy, IList<T>, IReadOnlyList<T>, IComparer<T>
{
    private readonly IEnumerable<T> _source;
    private readonly IScheduler? _scheduler;
    private List<T> _view = new();

    public ListProxy(IEnumerable<T> source, IScheduler? scheduler = null)
        : base(new ItemFilter<T>())
    {
        _source = source ?? throw new ArgumentNullException(nameof(source));
        _scheduler = scheduler;
        if (source is INotifyCollectionChanged notifying)
        {
            notifying.CollectionChanged += OnSourceChanged;
        }

        _view = Compute();
    }

    public new ItemFilter<T> Filter => (ItemFilter<T>)base.Filter;

    public new IEnumerable<T> OriginalItems => _source;

    public override int Count
    {
        get
        {
            lock (SyncRoot)
            {
                return _view.Count;
            }
        }
    }

    public bool IsReadOnly => false;

    public T this[int index]
    {
        get
        {
            lock (SyncRoot)
            {
                return _view[index];
            }
        }
        set => throw new NotSupportedException();
    }

    public new IEnumerator<T> GetEnumerator() => ((IEnumerable<T>)ToArraySynced()).GetEnumerator();

    protected override IEnumerator GetEnumeratorCore() => GetEnumerator();

    protected override IEnumerable GetOriginalItems() => _source;

    protected override IList GetView() => _view;

    public T[] ToArraySynced()
    {
        lock (SyncRoot)
        {
            return _view.ToArray();
        }
    }

    public int IndexOf(T item)
    {
        lock (SyncRoot)
        {
            return _view.IndexOf(item);
        }
    }

    public bool Contains(T item)
    {
        lock (SyncRoot)
        {
            return _view.Contains(item);
        }
    }

    public void CopyTo(T[] array, int arrayIndex)
    {
        lock (SyncRoot)
        {
            _view.CopyTo(array, arrayIndex);
        }
    }

    public int Compare(T? x, T? y) => CompareItems(x, y);

    /// <summary>Adds the item to the source and shows it at the index.</summary>
    public void Insert(int index, T item)
    {
        var source = MutableSource();
        this.LockChanges(SyncRoot, changes =>
        {
            _view.Insert(index, item);
            changes.Add(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add, item, index));
        });
        source.Add(item);
    }

    public void Add(T item) => MutableSource().Add(item);

    public bool Remove(T item) => MutableSource().Remove(item);

    public void RemoveAt(int index) => Remove(this[index]);

    public void Clear() => MutableSource().Clear();

    /// <summary>
    /// Moves the item at oldIndex so it stands before the item now at newIndex (newIndex equal to
    /// Count moves it to the end).
    /// </summary>
    public void Move(int oldIndex, int newIndex)
    {
        this.LockChanges(SyncRoot, changes =>
        {
            T item = _view[oldIndex];
            _view.RemoveAt(oldIndex);
            int target = newIndex > oldIndex ? newIndex - 1 : newIndex;
            target = Math.Clamp(target, 0, _view.Count);
            _view.Insert(target, item);
            if (target != oldIndex)
            {
                changes.Add(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Move, item, target, oldIndex));
            }
        });
    }

    /// <summary>Moves the items, in their current order, before the item now at index.</summary>
    public void Move(IEnumerable<T> items, int index)
    {
        this.LockChanges(SyncRoot, changes =>
        {
            var moved = _view.Where(items.Contains).ToList();
            if (moved.Count == 0)
            {
                return;
            }

            int target = Math.Clamp(index, 0, _view.Count) - _view.Take(Math.Clamp(index, 0, _view.Count)).Count(moved.Contains);
            _view.RemoveAll(moved.Contains);
            _view.InsertRange(Math.Clamp(target, 0, _view.Count), moved);
            changes.Add(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
        });
    }

    /// <summary>
    /// Shows or hides one item after a change of it that the filter or the sorting reads.
    /// </summary>
    public void CheckItemForFiltering(T item) => BuildList();

    public override void BuildList(bool dontCloseEditPanel = true)
    {
        if (IsNotificationSuspended)
        {
            return;
        }

        this.LockChanges(SyncRoot, changes =>
        {
            var newView = Compute();
            var oldView = _view;
            _view = newView;
            if (dontCloseEditPanel)
            {
                if (oldView.SequenceEqual(newView))
                {
                    return;
                }

                if (TryDiff(oldView, newView, changes))
                {
                    return;
                }
            }

            changes.Add(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
        });
    }

    private List<T> Compute()
    {
        IEnumerable<T> items = _source.ToArray().Where(item => Filter.IsConform(item));
        if (IsSorted)
        {
            items = items.OrderBy(item => item, this);
        }

        return items.ToList();
    }

    /// <summary>Adds or removes only, when one view is the other with items added or taken out.</summary>
    private static bool TryDiff(List<T> oldView, List<T> newView, List<NotifyCollectionChangedEventArgs> changes)
    {
        bool grown = newView.Count > oldView.Count;
        var longer = grown ? newView : oldView;
        var shorter = grown ? oldView : newView;
        var extra = new List<(int Index, T Item)>();
        int j = 0;
        for (int i = 0; i < longer.Count; i++)
        {
            if (j < shorter.Count && EqualityComparer<T>.Default.Equals(longer[i], shorter[j]))
            {
                j++;
            }
            else
            {
                extra.Add((i, longer[i]));
            }
        }

        if (j != shorter.Count)
        {
            return false;
        }

        if (grown)
        {
            // Ascending: each index is where the item stands once the ones before it are in.
            extra.ForEach(e => changes.Add(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add, e.Item, e.Index)));
        }
        else
        {
            // Descending, so each index is still valid when its remove is raised.
            extra.Reverse();
            extra.ForEach(e => changes.Add(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Remove, e.Item, e.Index)));
        }

        return true;
    }

    private void OnSourceChanged(object? sender, NotifyCollectionChangedEventArgs e)
    {
        if (_scheduler == null)
        {
            BuildList();
        }
        else
        {
            _scheduler.Schedule(() => BuildList());
        }
    }

    private ICollection<T> MutableSource()
    {
        return _source is ICollection<T> { IsReadOnly: false } collection
            ? collection
            : throw new NotSupportedException("The source of this list proxy is read-only.");
    }
}
