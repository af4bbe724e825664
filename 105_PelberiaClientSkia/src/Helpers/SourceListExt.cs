using System.Collections;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using DynamicData;

namespace Pelberia.Client.Skia.Helpers;

/// <summary>
/// A DynamicData source list that can also be read as a plain sequence (a snapshot of its items),
/// with the list operations the canvases call and a collection-changed view of its items.
/// </summary>
public class SourceListExt<T> : ISourceList<T>, IEnumerable<T> where T : notnull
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

    public IObservable<IChangeSet<T>> Connect(Func<T, bool>? predicate = null) => _list.Connect(predicate);

    public IObservable<IChangeSet<T>> Preview(Func<T, bool>? predicate = null) => _list.Preview(predicate);

    public void Edit(Action<IExtendedList<T>> updateAction) => _list.Edit(updateAction);

    public void Dispose()
    {
        _binding?.Dispose();
        _list.Dispose();
    }

    public int IndexOf(T item) => Items.ToList().IndexOf(item);

    public void RemoveAll(IEnumerable<T> items) => this.RemoveMany(items.ToList());

    public void InsertRange(int index, IEnumerable<T> items) => this.InsertRange(items.ToList(), index);

    public IEnumerator<T> GetEnumerator() => Items.ToList().GetEnumerator();

    IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
}
