/*
 * Turns a collection's CollectionChanged event into an observable of its event arguments.
 */
namespace Pelberia.Editor.Infrastructure
{
    using System;
    using System.Collections.Specialized;
    using System.Reactive.Linq;

    public static class INotifyCollectionChangedExtensions
    {
        public static IObservable<NotifyCollectionChangedEventArgs> CollectionChangedNotificationStream(this INotifyCollectionChanged collection)
        {
            // Each subscription attaches its own handler, and disposing the subscription detaches
            // that handler.
            return Observable
                .FromEventPattern<NotifyCollectionChangedEventHandler, NotifyCollectionChangedEventArgs>(
                    h => collection.CollectionChanged += h,
                    h => collection.CollectionChanged -= h)
                .Select(x => x.EventArgs);
        }
    }
}
