/*
 * Turns a collection that raises collection-changed events into a stream of change sets. Each
 * subscription copies the current items into its own ChangeAwareList and emits them as a first
 * change set when there are any. It then replays every later event onto that list inside Scan.
 * After each event, CaptureChanges yields only the changes recorded since the previous capture, so
 * subscribers receive diffs rather than whole lists.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Reactive;
using System.Reactive.Linq;
using DynamicData.Binding;

namespace DynamicData
{
    /// <summary>
    /// Extension methods to create change sets from observable collections
    /// </summary>
    public static class ObservableCollectionExtensions
    {
        /// <summary>
        /// Creates an <see cref="IObservable{IChangeSet}"/> from an observable collection
        /// </summary>
        /// <typeparam name="T">The type of object.</typeparam>
        /// <param name="source">The source.</param>
        /// <returns>An observable which emits the initial list and the changes from an observable collection.</returns>
        public static IObservable<IChangeSet<T>> ToObservableChangeSetEx<T>(this IEnumerable<T> source)
        {
            if (source == null)
            {
                throw new ArgumentNullException(nameof(source));
            }

            var collectionChanged = source as INotifyCollectionChanged;
            // The cast result is the only thing the subscription listens to, so a source without
            // collection-changed events cannot be turned into a stream here.
            if (collectionChanged == null)
            {
                throw new NotSupportedException("source should implement INotifyCollectionChanged");
            }


            // Create defers the work, so the copy of the source and the event subscription happen
            // per subscriber, each with its own backing list.
            return Observable.Create<IChangeSet<T>>(observer =>
            {
                var backingList = new ChangeAwareList<T>(source);
                // An empty source emits nothing until the first collection-changed event arrives.
                if (backingList.Count > 0)
                {
                    observer.OnNext(backingList.CaptureChanges());
                }

                // Scan is seeded with backingList and returns that same instance, so every event
                // mutates one list. Scan does not emit the seed itself, which is why the initial
                // items are pushed separately above.
                return
                    collectionChanged.ObserveCollectionChanges()
                        .Scan(backingList, (list, args) =>
                        {
                            var changeset = args.EventArgs;
                            switch (changeset.Action)
                            {
                                case NotifyCollectionChangedAction.Add:

                                    // A single added item goes through Insert, and several go
                                    // through InsertRange at the same start. For example, two
                                    // items with NewStartingIndex 3 land at positions 3 and 4.
                                    if (changeset.NewItems.Count == 1)
                                        list.Insert(changeset.NewStartingIndex, (T)changeset.NewItems[0]);
                                    else
                                        list.InsertRange(changeset.NewItems.Cast<T>(), changeset.NewStartingIndex);
                                    break;
                                case NotifyCollectionChangedAction.Remove:
                                    // Several removed items are treated as one contiguous block:
                                    // OldItems.Count 2 at OldStartingIndex 5 removes positions 5
                                    // and 6.
                                    if (changeset.OldItems.Count == 1)
                                        list.RemoveAt(changeset.OldStartingIndex);
                                    else
                                        list.RemoveRange(changeset.OldStartingIndex, changeset.OldItems.Count);
                                    break;
                                case NotifyCollectionChangedAction.Replace:
                                    // Writes the first new item over the entry at
                                    // NewStartingIndex.
                                    list[changeset.NewStartingIndex] = (T)changeset.NewItems[0];
                                    break;
                                case NotifyCollectionChangedAction.Reset:
                                    // A reset event carries no items, so the backing list is
                                    // rebuilt from the live source, which already holds its
                                    // post-reset contents.
                                    list.Clear();
                                    list.AddRange(source);
                                    break;
                                case NotifyCollectionChangedAction.Move:
                                    list.Move(changeset.OldStartingIndex, changeset.NewStartingIndex);
                                    break;
                            }

                            return list;
                        })
                        .Select(list => list.CaptureChanges())
                        .SubscribeSafe(observer);
            });
        }
    }
}
