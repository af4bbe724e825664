/*
 * A list guarded by one lock that raises Count property changes and collection change events for
 * each edit. Every mutation changes the backing list inside the lock and raises events only after
 * leaving it, so handlers run unlocked. Readers either lock for one lookup or copy the list, so
 * enumeration sees a snapshot. Two suspension modes mute Count notifications or both kinds.
 * Disposing the returned token re-raises what listeners need to catch up, with a Reset carrying
 * the full contents after a notification suspension.
 */
using System.Collections;
using System.Collections.Specialized;
using DynamicData.Binding;
using ReactiveUI;
using System.Reactive.Disposables;

namespace Pelberia.Client.Skia;

public class ThreadSafeObservableCollection<T> : ReactiveObject, IObservableCollection<T>, INotifyCollectionChangedSuspender
{
    /// <summary>
    /// Guards _allItems and is held only around list access, never while raising events.
    /// </summary>
    private readonly object _lock = new object();
    private readonly List<T> _allItems = new List<T>();
    /// <summary>
    /// Mutes Count property changes while set; both suspension methods set it and their tokens
    /// clear it.
    /// </summary>
    private bool _suspendCount;
    /// <summary>
    /// Mutes CollectionChanged while set; only SuspendNotifications sets it.
    /// </summary>
    private bool _suspendNotifications;

    public event NotifyCollectionChangedEventHandler? CollectionChanged;

    public int Count => _allItems.Count;

    public bool IsReadOnly => false;

    public T this[int index]
    {
        get => GetItem(index);
        set => SetItem(value, index);
    }

    private T GetItem(int index)
    {
        lock (_lock)
        {
            return _allItems[index];
        }
    }

    /// <summary>
    /// Swaps the item under the lock and reports a Replace carrying both the new and the old item
    /// at the same index.
    /// </summary>
    private void SetItem(T item, int index)
    {
        T oldItem;
        lock (_lock)
        {
            oldItem = _allItems[index];
            _allItems[index] = item;
        }
        OnCountChanged();
        OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Replace, item, oldItem, index));
    }

    public void Add(T item)
    {
        int index;
        lock (_lock)
        {
            // The index is the old count, taken inside the lock so it matches the slot the item
            // lands in.
            index = _allItems.Count;
            _allItems.Add(item);
        }
        OnCountChanged();
        OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add, item, index));
    }

    public void AddRange(IEnumerable<T> collection)
    {
        // The source is materialised before locking, so its enumeration never runs under the lock,
        // and the same array is handed to the event as the new items.
        var collectionArray = collection.ToArray();
        int index;
        lock (_lock)
        {
            index = _allItems.Count;
            _allItems.AddRange(collectionArray);
        }
        OnCountChanged();
        OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add, collectionArray, index));
    }

    public void Clear()
    {
        lock (_lock)
        {
            _allItems.Clear();
        }
        OnCountChanged();
        // Clear reports a Reset whose ResetItems is an empty array.
        OnCollectionChanged(NotifyCollectionChangedEventArgsWithReset.CreateWithReset(Array.Empty<T>()));
    }

    public bool Contains(T item)
    {
        lock (_lock)
        {
            return _allItems.Contains(item);
        }
    }

    /// <summary>
    /// Copies a snapshot and stops at the end of the target instead of throwing. With 5 items, an
    /// array of length 3 and arrayIndex 1, only items 0 and 1 land, at slots 1 and 2.
    /// </summary>
    void ICollection<T>.CopyTo(T[] array, int arrayIndex)
    {
        List<T> listCopy;
        lock (_lock)
        {
            listCopy = _allItems.ToList();
        }

        for (int i = 0; i < listCopy.Count; i++)
        {
            if (arrayIndex + i >= array.Length)
            {
                break;
            }

            array[arrayIndex + i] = listCopy[i];
        }
    }

    public IEnumerator<T> GetEnumerator()
    {
        lock (_lock)
        {
            // The enumerator runs over a copy, so iteration holds no lock and edits made during it
            // do not disturb it.
            return _allItems.ToList().GetEnumerator();
        }
    }

    IEnumerator IEnumerable.GetEnumerator()
    {
        return GetEnumerator();
    }

    public int IndexOf(T item)
    {
        lock (_lock)
        {
            return _allItems.IndexOf(item);
        }
    }

    public void Insert(int index, T item)
    {
        lock (_lock)
        {
            _allItems.Insert(index, item);
        }
        OnCountChanged();
        // The single item is wrapped in a list, matching the multi-item Add form that InsertRange
        // uses.
        OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add, new List<T> { item }, index));
    }

    public void InsertRange(IEnumerable<T> collection, int index)
    {
        var collectionList = collection.ToList();
        lock (_lock)
        {
            _allItems.InsertRange(index, collectionList);
        }
        OnCountChanged();
        OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add, collectionList, index));
    }

    /// <summary>
    /// Replaces all contents in one locked step and reports a single Reset whose ResetItems is a
    /// copy of the new items.
    /// </summary>
    public void Load(IEnumerable<T> items)
    {
        var itemsList = items.ToList();
        lock (_lock)
        {
            _allItems.Clear();
            _allItems.AddRange(itemsList);
        }
        OnCountChanged();
        OnCollectionChanged(NotifyCollectionChangedEventArgsWithReset.CreateWithReset(itemsList.ToList()));
    }

    /// <summary>
    /// Listeners get a Remove at oldIndex, then an Add at newIndex for the same item. newIndex
    /// applies to the list after the removal, so for [a,b,c], Move(0,2) gives [b,c,a].
    /// </summary>
    public void Move(int oldIndex, int newIndex)
    {
        T oldItem;
        lock (_lock)
        {
            oldItem = _allItems[oldIndex];
            _allItems.RemoveAt(oldIndex);
            _allItems.Insert(newIndex, oldItem);
        }
        OnCountChanged();
        OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Remove, oldItem, oldIndex));
        OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add, oldItem, newIndex));
    }

    public bool Remove(T item)
    {
        bool removed;
        int index;
        lock (_lock)
        {
            // IndexOf and Remove both act on the first equal item, so the reported index matches
            // the removed element; for [a,b,a], removing a reports index 0. Nothing is raised when
            // the item is absent.
            index = _allItems.IndexOf(item);
            removed = _allItems.Remove(item);
        }

        if (removed)
        {
            OnCountChanged();
            OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Remove, new List<T> { item }, index));
        }
        return removed;
    }

    public void RemoveAt(int index)
    {
        T item;
        lock (_lock)
        {
            item = _allItems[index];
            _allItems.RemoveAt(index);
        }
        OnCountChanged();
        OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Remove, new List<T> { item }, index));
    }

    public void RemoveRange(int index, int count)
    {
        List<T> removedItems;
        lock (_lock)
        {
            // The removed items are captured before removal for the event; on [a,b,c,d],
            // RemoveRange(1,2) reports [b,c] at index 1. An out-of-range request throws from
            // RemoveRange inside the lock, so no event is raised.
            removedItems = _allItems.ToList().Skip(index).Take(count).ToList();
            _allItems.RemoveRange(index, count);
        }
        OnCountChanged();
        OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Remove, removedItems, index));
    }

    /// <summary>
    /// Mutes only Count changes, so CollectionChanged still fires. On dispose, Count is raised only
    /// if it differs from the count at suspension: adding two items to three raises it once for 5,
    /// while adding and then removing one raises nothing.
    /// </summary>
    public IDisposable SuspendCount()
    {
        var currentCount = Count;
        _suspendCount = true;

        return Disposable.Create(() =>
        {
            _suspendCount = false;

            if (Count != currentCount)
            {
                OnCountChanged();
            }
        });
    }

    /// <summary>
    /// Mutes both notification kinds. Disposing clears the flags and sends one Count change plus a
    /// Reset whose ResetItems is a snapshot of all items, so listeners rebuild from the full
    /// contents instead of replaying the skipped edits.
    /// </summary>
    public IDisposable SuspendNotifications()
    {
        _suspendCount = true;
        _suspendNotifications = true;

        return Disposable.Create(() =>
        {
            List<T> itemsCopy;
            lock (_lock)
            {
                itemsCopy = _allItems.ToList();
            }
            _suspendCount = false;
            _suspendNotifications = false;
            OnCountChanged();
            OnCollectionChanged(NotifyCollectionChangedEventArgsWithReset.CreateWithReset(itemsCopy));
        });
    }

    protected virtual void OnCountChanged()
    {
        if (_suspendCount)
        {
            return;
        }

        this.RaisePropertyChanged(nameof(Count));
    }

    protected virtual void OnCollectionChanged(NotifyCollectionChangedEventArgs args)
    {
        if (_suspendNotifications)
        {
            return;
        }

        CollectionChanged?.Invoke(this, args);
    }

    /// <summary>
    /// Returns a copy made under the lock; an empty collection yields the shared empty array
    /// instead of a new one.
    /// </summary>
    public T[] ToArraySynced()
    {
        lock (_lock)
        {
            var count = _allItems.Count;
            if (count == 0)
            {
                return Array.Empty<T>();
            }
            var array = new T[count];
            _allItems.CopyTo(array, 0);
            return array;
        }
    }

    public List<T> ToListSynced()
    {
        lock (_lock)
        {
            // Create a copy to prevent modification of the internal list
            return _allItems.ToList();
        }
    }
}
