using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Linq;

namespace ReactiveUI
{
    /// <summary>
    /// Extension methods for ObservableCollections
    /// </summary>
    public static class ObservableCollectionExtensions
    {
        /// <summary>
        /// Binds an observable collection to a reactive list. If any items
        /// were in the ReactiveList before binding it will be reset to match the observable collection.
        /// </summary>
        /// <param name="This">The reactive list.</param>
        /// <param name="sourceCollection">The source collection to bind.</param>
        /// <returns>An IDisposable connected to the collection change notifications. Best practice is to
        /// dispose this IDisposable if you intend to change the binding or just want to free the memory after the list is no longer needed.
        /// The items in the list will remain, but they will not be synchronized any longer.</returns>
        /// <exception cref="System.ArgumentNullException">Required to be INotifyCollectionChanged! - sourceCollection</exception>
        public static IDisposable BindReactiveListTo<T>(this IReactiveList<T> This, IEnumerable<T> sourceCollection)
        {
            return BindReactiveListTo(This, sourceCollection, x => x);
        }


        /// <summary>
        /// Binds an observable collection to a reactive list. If any items
        /// were in the ReactiveList before binding it will be reset to match the observable collection. Allows specifying a selector to select the items of the list.
        /// </summary>
        /// <param name="This">The reactive list.</param>
        /// <param name="sourceCollection">The source collection to bind.</param>
        /// <param name="selector">The projection to apply to the collection items.</param>
        /// <returns>An IDisposable connected to the collection change notifications. Best practice is to
        /// dispose this IDisposable if you intend to change the binding or just want to free the memory after the list is no longer needed.
        /// The items in the list will remain, but they will not be synchronized any longer.</returns>
        /// <exception cref="System.ArgumentNullException">Required to be INotifyCollectionChanged! - sourceCollection</exception>
        public static IDisposable BindReactiveListTo<TFrom, TTo>(this IReactiveList<TTo> This, IEnumerable<TFrom> sourceCollection, Func<TFrom, TTo> selector)
        {
            // Items already in the list are cleared first so that the list mirrors only the
            // source.
            if (This.Count != 0) This.Reset();
            // The thrown exception type is ArgumentNullException even when the argument is not
            // null but lacks change notifications.
            if (!(sourceCollection is INotifyCollectionChanged collectionChanged))
                throw new ArgumentNullException(nameof(sourceCollection),
                    "Required to be INotifyCollectionChanged!");
            // The collection is observed weakly for the list, so the subscription need not keep
            // the list alive.
            var collectionChangedObservable = collectionChanged.ObserveCollectionChangedWeakly(This);
            // The selector runs once for each source item at bind time and again for each item
            // added later.
            This.AddRange(sourceCollection.Select(x => selector(x)));
            return collectionChangedObservable.Subscribe(e =>
                                      {
                                          var args = e.EventArgs;
                                          switch (args.Action)
                                          {
                                              case NotifyCollectionChangedAction.Add:
                                                  // The items are inserted one at a time at increasing
                                                  // positions, e.g. two items at index 3 go to
                                                  // positions 3 and 4.
                                                  var location = args.NewStartingIndex;
                                                  foreach (var item in args.NewItems.OfType<TFrom>())
                                                      This.Insert(location++, selector(item));
                                                  break;
                                              case NotifyCollectionChangedAction.Remove:
                                                  // Removed items are dropped by count only, so the
                                                  // list must still match the source index for index.
                                                  This.RemoveRange(args.OldStartingIndex, args.OldItems.Count);
                                                  break;
                                              case NotifyCollectionChangedAction.Reset:
                                                  // Reset empties the list and does not reload the
                                                  // source, so the list stays empty until new Add
                                                  // events arrive.
                                                  This.Reset();
                                                  break;
                                              // Replace and Move throw from inside the
                                              // subscription instead of being mirrored.
                                              default:
                                                  throw new NotSupportedException();
                                          }
                                      });
        }


        /// <summary>
        /// Subscribes an add and remove handler for a collection.
        /// </summary>
        /// <typeparam name="T">The type of the collection</typeparam>
        /// <param name="This">The collection</param>
        /// <param name="onAdd">Called when the collection fires a <see cref="NotifyCollectionChangedAction.Add"/> or an item has been inserted into the collection in a <see cref="NotifyCollectionChangedAction.Replace"/>.
        /// Supplies the index at which the collection was inserted into and the collection which was inserted into the collection.</param>
        /// <param name="onRemove">Called when the collection fires a <see cref="NotifyCollectionChangedAction.Remove"/> or an item has been removed from the list in a <see cref="NotifyCollectionChangedAction.Replace"/>.
        /// Supplies the index at which the collection it removed from and the collection which is removed from the collection.</param>
        /// <returns>The subscription encapsulated in a disposable</returns>
        public static IDisposable SubscribeForCollectionChanges<T>(this IReactiveList<T> This, Action<int, IEnumerable<T>> onAdd, Action<int, IEnumerable<T>> onRemove)
        {
            // onAdd first receives the whole current list at index 0, so callers need not read the
            // initial items separately.
            onAdd(0, This);
            // On a Reset, Changing fires while the old items are still in the list, so onRemove
            // can see them before the list is cleared.
            var changingDisp = This.Changing.Where(x => x.Action == NotifyCollectionChangedAction.Reset)
                                    .Subscribe(_ => onRemove(0, This));
            var changedDisp = This.Changed.Subscribe(x =>
            {
                switch (x.Action)
                {
                    case NotifyCollectionChangedAction.Add:
                        onAdd(x.NewStartingIndex, x.NewItems.OfType<T>());
                        break;
                    case NotifyCollectionChangedAction.Replace:
                        onRemove(x.OldStartingIndex, x.OldItems.OfType<T>());
                        onAdd(x.NewStartingIndex, x.NewItems.OfType<T>());
                        break;
                    case NotifyCollectionChangedAction.Remove:
                        onRemove(x.OldStartingIndex, x.OldItems.OfType<T>());
                        break;
                    case NotifyCollectionChangedAction.Reset:
                        // After a reset, the new contents are reported as a single add at index 0.
                        onAdd(0, This);
                        break;
                }
            });
            // Disposing unsubscribes both streams and then reports the whole list as removed, so
            // onAdd and onRemove stay balanced.
            return Disposable.Create(() =>
            {
                changingDisp.Dispose();
                changedDisp.Dispose();
                onRemove(0, This);
            });
        }


        /// <summary>
        /// Subscribes an add and remove handler for a collection.
        /// </summary>
        /// <typeparam name="T">The type of the collection</typeparam>
        /// <param name="This">The collection</param>
        /// <param name="onAdd">Called when the collection fires a <see cref="NotifyCollectionChangedAction.Add"/> or an item has been inserted into the collection in a <see cref="NotifyCollectionChangedAction.Replace"/>.
        /// Supplies the index at which the collection was inserted into and the collection which was inserted into the collection.</param>
        /// <param name="onRemove">Called when the collection fires a <see cref="NotifyCollectionChangedAction.Remove"/> or an item has been removed from the list in a <see cref="NotifyCollectionChangedAction.Replace"/>.
        /// Supplies the index at which the collection it removed from and the collection which is removed from the collection.</param>
        /// <returns>The subscription encapsulated in a disposable</returns>
        public static IDisposable SubscribeForNotifyCollectionChanges<T>(this IEnumerable<T> This, Action<int, IEnumerable<T>> onAdd, Action<int, IEnumerable<T>> onRemove)
        {
            if (!(This is INotifyCollectionChanged collectionChanged))
                throw new ArgumentNullException(nameof(This),
                    "Required to be INotifyCollectionChanged!");
            var collChanges = collectionChanged.ObserveCollectionChanged();
            // onAdd is called only after the event observable has been created.
            onAdd(0, This);
            return collChanges.Subscribe(x =>
                                         {
                                             switch (x.EventArgs.Action)
                                             {
                                                 case NotifyCollectionChangedAction.Add:
                                                     onAdd(x.EventArgs.NewStartingIndex, x.EventArgs.NewItems.OfType<T>());
                                                     break;
                                                 case NotifyCollectionChangedAction.Remove:
                                                     onRemove(x.EventArgs.OldStartingIndex, x.EventArgs.OldItems.OfType<T>());
                                                     break;
                                                 case NotifyCollectionChangedAction.Reset:
                                                     // On Reset the collection is already cleared, so
                                                     // onRemove gets the items as they are after the
                                                     // reset and no onAdd follows.
                                                     onRemove(0, This);
                                                     break;
                                                 // Replace and Move raise NotSupportedException
                                                 // inside the subscription.
                                                 default:
                                                     throw new NotSupportedException();
                                             }
                                         });
        }

        /// <summary>
        /// Clears the reactive list. And adds the supplied items.
        /// </summary>
        /// <param name="list">The list.</param>
        /// <param name="items">The items.</param>
        public static void Replace<T>(this IReactiveList<T> list, IEnumerable<T> items, bool suppressChangeNotifications = false)
        {
            using (suppressChangeNotifications ? list.SuppressChangeNotifications() : Disposable.Empty)
            {
                list.Clear();
                list.AddRange(items);
            }
        }

        /// <summary>
        /// Observes the collection changed.
        /// </summary>
        public static IObservable<EventPattern<NotifyCollectionChangedEventArgs>> ObserveCollectionChanged(this INotifyCollectionChanged collection)
        {
            // The event handler is attached at subscription time and detached on dispose, once for
            // each subscriber.
            return Observable.FromEventPattern<NotifyCollectionChangedEventHandler, NotifyCollectionChangedEventArgs>(
                handler => new NotifyCollectionChangedEventHandler((sender, e) => handler(sender, e)),
                handler => collection.CollectionChanged += handler, handler => collection.CollectionChanged -= handler);
        }

        /// <summary>
        /// Observes when an object implementing <see cref="IReactiveNotifyPropertyChanged{TSender}"/> changes either through it raising the changed event (if it is a <see cref="ReactiveObject"/> vm)
        /// or through <see cref="INotifyPropertyChanged"/>.
        /// </summary>
        /// <returns>An <see cref="IObservable{T}"/> which propagates events whenever a property changes.</returns>
        /// <param name="this">The object to observe property changes on.</param>
        /// <param name="probe">Indicates whether to skip the cast to <see cref="ReactiveObject"/> and just use the <see cref="INotifyPropertyChanged"/> interface everywhere.</param>
        public static IObservable<IReactivePropertyChangedEventArgs<IReactiveObject>> GetChanged(this IReactiveObject @this, bool probe = false)
        {
            // ReactiveObject uses its own Changed stream; any other IReactiveObject is adapted
            // from PropertyChanged. The probe flag is not read.
            return (@this as ReactiveObject)?.Changed ?? @this.ObservePropertyChanged().Select(v => new ReactivePropertyChangedEventArgs<IReactiveObject>(v.Sender as IReactiveObject, v.EventArgs.PropertyName));
        }

        /// <summary>
        /// Observes when an object implementing <see cref="IReactiveNotifyPropertyChanging{TSender}"/> is starting changing either through it raising the changing event (if it is a <see cref="ReactiveObject"/> vm)
        /// or through <see cref="INotifyPropertyChanging"/>.
        /// </summary>
        /// <returns>An <see cref="IObservable{T}"/> which propagates events whenever a property changes.</returns>
        /// <param name="this">The object to observe property changes on.</param>
        /// <param name="probe">Indicates whether to skip the cast to <see cref="ReactiveObject"/> and just use the <see cref="INotifyPropertyChanged"/> interface everywhere.</param>
        public static IObservable<IReactivePropertyChangedEventArgs<IReactiveObject>> GetChanging(this IReactiveObject @this, bool probe = false)
        {
            // The same fallback applies here through PropertyChanging; the probe flag is not read.
            return (@this as ReactiveObject)?.Changing ?? @this.ObservePropertyChanging().Select(v => new ReactivePropertyChangedEventArgs<IReactiveObject>(v.Sender as IReactiveObject, v.EventArgs.PropertyName));
        }


        /// <summary>
        /// Observes when an object raises a PropertyChanged event
        /// </summary>
        /// <returns>An Observable which fires whenever a property changes on the object</returns>
        public static IObservable<EventPattern<PropertyChangedEventArgs>> ObservePropertyChanged(this INotifyPropertyChanged inpc)
        {
            return Observable.FromEventPattern<PropertyChangedEventHandler, PropertyChangedEventArgs>(
                handler => new PropertyChangedEventHandler((sender, e) => handler(sender, e)),
                handler => inpc.PropertyChanged += handler, handler => inpc.PropertyChanged -= handler);
        }

        /// <summary>
        /// Observes when an object raises a PropertyChanging event
        /// </summary>
        /// <returns>An Observable which fires whenever a property is about to change on the object</returns>
        public static IObservable<EventPattern<PropertyChangingEventArgs>> ObservePropertyChanging(this INotifyPropertyChanging inpc)
        {
            return Observable.FromEventPattern<PropertyChangingEventHandler, PropertyChangingEventArgs>(
                handler => new PropertyChangingEventHandler((sender, e) => handler(sender, e)),
                handler => inpc.PropertyChanging += handler, handler => inpc.PropertyChanging -= handler);
        }

        /// <summary>
        /// Observes when the collection changes
        /// </summary>
        /// <returns>An Observable which fires whenever a collection changed event is fired</returns>
        public static IObservable<EventPattern<NotifyCollectionChangedEventArgs>> ObserveCollectionChangedWeakly(this INotifyCollectionChanged collection, object trackingTarget)
        {
            return ObserveCollectionChanged(collection).AsWeakObservableFor(trackingTarget);
        }
    }
}
