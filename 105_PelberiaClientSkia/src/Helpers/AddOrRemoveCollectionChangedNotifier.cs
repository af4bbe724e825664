/*
 * Keeps a private snapshot of a collection's items and turns each CollectionChanged notification
 * from a source into two lists: items added and items removed. The constructor copies the current
 * items and subscribes to the source; every change then computes the difference, updates the
 * snapshot under a lock, and raises ItemsAdded and ItemsRemoved. The same notifications are also
 * offered as observables that attach to and detach from those events. Dispose only detaches from
 * the source.
 */
using System.Collections;
using System.Collections.Specialized;
using System.Reactive.Concurrency;
using System.Reactive.Linq;
using ReactiveUI;
using DynamicData;
using Pelberia.Client.Skia.Utilities;
using Pelberia.Client.Skia.Extensions;
using Pelberia.Client.Skia.Services;
using Pelberia.Client.Skia.Shapes.Interfaces;

namespace Pelberia.Client.Skia.Helpers;

public class AddOrRemoveCollectionChangedNotifier<T> : IDisposable
    where T : class
{
    private readonly INotifyCollectionChanged _notifier;
    /// <summary>
    /// Enumerated again on every Replace or Reset, so it must reflect the source's current contents
    /// for the diff against the snapshot to be right.
    /// </summary>
    private readonly IEnumerable<T> _currentItemsIterator;
    /// <summary>
    /// Items as last reported; this is also the lock object that serialises concurrent change
    /// handlers.
    /// </summary>
    private readonly List<T> _currentItemsSnapshot;

    public event EventHandler<IReadOnlyList<T>>? ItemsAdded;

    public event EventHandler<IReadOnlyList<T>>? ItemsRemoved;

    public IObservable<IReadOnlyList<T>> ItemsAddedObservable { get; }

    public IObservable<IReadOnlyList<T>> ItemsRemovedObservable { get; }

    public AddOrRemoveCollectionChangedNotifier(
            INotifyCollectionChanged notifier,
            IEnumerable<T> currentItems)
    {
        _notifier = notifier;
        _currentItemsIterator = currentItems;
        _currentItemsSnapshot = [.. currentItems];
        _notifier.CollectionChanged += Notifier_CollectionChanged;

        // FromEvent adds a handler to ItemsAdded when a subscriber arrives and removes it when
        // that subscription is disposed; the immediate scheduler does this synchronously on the
        // subscribing thread.
        ItemsAddedObservable =
            Observable.FromEvent<EventHandler<IReadOnlyList<T>>, IReadOnlyList<T>>(
                nh => (_, args) => nh(args),
                h => ItemsAdded += h,
                h => ItemsAdded -= h,
                ImmediateScheduler.Instance);

        ItemsRemovedObservable =
            Observable.FromEvent<EventHandler<IReadOnlyList<T>>, IReadOnlyList<T>>(
                nh => (_, args) => nh(args),
                h => ItemsRemoved += h,
                h => ItemsRemoved -= h,
                ImmediateScheduler.Instance);
    }

    private void Notifier_CollectionChanged(object? sender, NotifyCollectionChangedEventArgs e)
    {
        // Both lists start empty, so an action the switch does not handle, such as Move, raises no
        // event.
        var newItems = new List<T>();
        var oldItems = new List<T>();

        lock (_currentItemsSnapshot)
        {
            switch (e.Action)
            {
                case NotifyCollectionChangedAction.Add:
                    // OfType drops entries that are not T, so a mixed add reports only the T
                    // items.
                    newItems = e.NewItems!.OfType<T>().ToList();
                    break;
                case NotifyCollectionChangedAction.Remove:
                    oldItems = e.OldItems!.OfType<T>().ToList();
                    break;
                case NotifyCollectionChangedAction.Replace:
                    // Replace is handled by comparing the live sequence with the snapshot;
                    // replacing X with Y turns snapshot [X] and live [Y] into added [Y] and
                    // removed [X].
                    var currentSnapshot = _currentItemsIterator.ToList();
                    newItems = currentSnapshot.Except(_currentItemsSnapshot).ToList();
                    oldItems = _currentItemsSnapshot.Except(currentSnapshot).ToList();
                    break;
                case NotifyCollectionChangedAction.Reset:
                    var snapshot = _currentItemsIterator.ToList();
                    newItems = snapshot.Except(_currentItemsSnapshot).ToList();
                    oldItems = _currentItemsSnapshot.Except(snapshot).ToList();
                    break;
            }

            // Removal takes out the first equal entry for each old item, keeping the snapshot in
            // step with what was reported.
            _currentItemsSnapshot.AddRange(newItems);
            oldItems.ForEach(i => _currentItemsSnapshot.Remove(i));
        }

        // Events fire after the lock is released, and only for non-empty lists, so handlers never
        // run while the snapshot is locked.
        if (newItems.Count > 0)
            ItemsAdded?.Invoke(this, newItems.AsReadOnly());
        if (oldItems.Count > 0)
            ItemsRemoved?.Invoke(this, oldItems.AsReadOnly());
    }

    public void Dispose()
    {
        _notifier.CollectionChanged -= Notifier_CollectionChanged;
    }
}
