/*
 * Rx helpers that turn property and collection change events into observables, subscribe with
 * callback exceptions contained, and filter by type. The item observable merges one event stream
 * per element, optionally filtered to one property name. Each event handler is attached only while
 * the result is subscribed. SubscribeSafe lets a failing callback be logged without ending the
 * subscription.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Collections.Specialized;
using System.Reactive.Linq;
using Serilog;

namespace Pelberia.Editor;

public static class ObservableEx
{
    public static IObservable<(object sender, PropertyChangedEventArgs args)> GetItemPropertyChangedObservable(this IEnumerable<INotifyPropertyChanged> objs)
    {
        // A null property name means no filter, so every change from every item is passed on.
        return objs.GetItemPropertyChangedObservable(null);
    }

    public static IObservable<(object sender, PropertyChangedEventArgs args)> GetItemPropertyChangedObservable(this IEnumerable<INotifyPropertyChanged> objs, string propertyName)
    {
        IObservable<(object sender, PropertyChangedEventArgs args)> observable = null;
        // The sequence is enumerated once, here, so items added to it later are not observed.
        foreach (var source in objs)
        {
            var observableItem = Observable.FromEventPattern<PropertyChangedEventHandler, PropertyChangedEventArgs>(
                    h => source.PropertyChanged += h,
                    h => source.PropertyChanged -= h)
                .Select(x => (sender: x.Sender, args: x.EventArgs));
            if (propertyName != null)
                observableItem = observableItem.Where(k => k.args.PropertyName == propertyName);

            if (observable == null)
                observable = observableItem;
            else
                observable = observable.Merge(observableItem);
        }

        // With no items the loop leaves observable null, so an empty observable is returned that
        // completes at once.
        return observable ?? Observable.Empty<(object sender, PropertyChangedEventArgs args)>();
    }

    /// <summary>
    /// The handler is attached on subscribe and removed when the subscription is disposed, and each
    /// subscriber gets its own handler.
    /// </summary>
    public static IObservable<NotifyCollectionChangedEventArgs> GetCollectionChangedObservable(this INotifyCollectionChanged collection)
    {
        return Observable
            .FromEventPattern<NotifyCollectionChangedEventHandler, NotifyCollectionChangedEventArgs>(
                h => collection.CollectionChanged += h,
                h => collection.CollectionChanged -= h)
            .Select(x => x.EventArgs);
    }

    public static IDisposable SubscribeSafe<T>(this IObservable<T> source, Action<T> onNext)
    {
        return source.Subscribe(obj =>
        {
            // An exception from onNext is logged as a warning and swallowed, so later values still
            // arrive; errors that the source itself signals are not caught here.
            try
            {
                onNext(obj);
            }
            catch (Exception exception)
            {
                Log.Warning(exception, "Unhandled subscription error");
            }
        });
    }

    public static IObservable<TDerived> WhenOfType<TDerived, TBase>(this IObservable<TBase> observable) where TDerived : TBase where TBase : class
    {
        // Null items fail the is test and are dropped; the rest are passed on typed as TDerived.
        return observable.Where(x => x is TDerived).OfType<TDerived>();
    }
}
