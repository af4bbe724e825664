using System.Collections;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using DynamicData;

namespace Pelberia.Client.Skia.Helpers;

/// <summary>
/// A DynamicData source list that can also be read as a plain sequence (a snapshot of its items),
/// with the list operations the canvases call and a collection-changed view of its items. It is
/// also a plain list, so the shape operations can add, insert and remove shapes on it.
/// </summary>
public class SourceListExt<T> : ISourceList<T>, IList<T> where T : notnull
{
    private readonly SourceList<T> _list = new();
    private ReadOnlyObservableCollection<T>? _bound;
    private IDisposable? _binding;

    public IObservable<IChangeSet<T>> GetObservable() => Connect();

    /// <summary>
    /// The items as an observable collection that follows the list; made on first use.
    /// </summary>
    public INotifyCollectionChanged AsNotifyCollectionChanged()
    {
        if (_bound is null)
        {
            _binding = Connect().Bind(out var bound).Subscribe();
            _bound = bound;
        }
        return _bound;
    }

    public IObservable<int> CountChanged => _list.CountChanged;

    public int Count => _list.Count;

    public IEnumerable<T> Items => _list.Items;

    /// <summary>
    /// A copy of the items, safe to walk while the list changes on another thread.
    /// </summary>
    public T[] AsArray() => _list.Items.ToArray();

    public IObservable<IChangeSet<T>> Connect(Func<T, bool>? predicate = null) => _list.Connect(predicate);

    public IObservable<IChangeSet<T>> Preview(Func<T, bool>? predicate = null) => _list.Preview(predicate);

    public void Edit(Action<IExtendedList<T>> updateAction) => _list.Edit(updateAction);

    /// <summary>
    /// Runs the action over the items inside one edit, so what it changes is reported as one batch.
    /// </summary>
    public void BatchEdit(Action<IEnumerable<T>> action) => _list.Edit(items => action(items));

    public void Dispose()
    {
        _binding?.Dispose();
        _list.Dispose();
    }

    public int IndexOf(T item) => Items.ToList().IndexOf(item);

    public void RemoveAll(IEnumerable<T> items) => _list.RemoveMany(items.ToList());

    public void InsertRange(int index, IEnumerable<T> items) => _list.InsertRange(items.ToList(), index);

    public T this[int index]
    {
        get => Items.ElementAt(index);
        set => _list.Edit(l => l[index] = value);
    }

    public bool IsReadOnly => false;

    public void Add(T item) => _list.Add(item);

    public void AddRange(IEnumerable<T> items) => _list.AddRange(items);

    public void Insert(int index, T item) => _list.Insert(index, item);

    public bool Remove(T item) => _list.Remove(item);

    public void RemoveAt(int index) => _list.RemoveAt(index);

    public void Clear() => _list.Clear();

    public bool Contains(T item) => Items.Contains(item);

    public void CopyTo(T[] array, int arrayIndex) => Items.ToList().CopyTo(array, arrayIndex);

    public IEnumerator<T> GetEnumerator() => Items.ToList().GetEnumerator();

    IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
}
