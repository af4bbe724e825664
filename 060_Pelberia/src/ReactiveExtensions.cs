/*
 * Helpers for ReactiveUI objects: moving observable delivery onto the UI scheduler or a supplied
 * main-thread scheduler, turning PropertyChanging events into an observable, and raising
 * property-change notifications for one or several names.
 */
using System.ComponentModel;
using System.Reactive;
using System.Reactive.Linq;
using System.Runtime.CompilerServices;
using ReactiveUI;
using Pelberia.Client;

namespace Pelberia;

public static class ReactiveExtensions
{
    public static IObservable<T> ObserveOnUI<T>(this IObservable<T> observable) =>
        observable.ObserveOn(RxApp.MainThreadScheduler);

    public static IObservable<T> ObserveOnMainThread<T>(this IObservable<T> observable, ISchedulerProvider schedulerProvider)
    {
        ArgumentNullException.ThrowIfNull(schedulerProvider);

        return observable.ObserveOn(schedulerProvider.MainThread);
    }

    /// <summary>
    /// Each subscription attaches its own handler to PropertyChanging and detaches it when that
    /// subscription is disposed.
    /// </summary>
    public static IObservable<EventPattern<PropertyChangingEventArgs>> ObservePropertyChanging(this INotifyPropertyChanging inpc) =>
        Observable.FromEventPattern<PropertyChangingEventHandler, PropertyChangingEventArgs>(
            handler => (sender, e) => handler(sender, e),
            h => inpc.PropertyChanging += h,
            h => inpc.PropertyChanging -= h);

    public static void RaisePropertyChanged(this IReactiveObject obj, [CallerMemberName] string propertyName = "") => IReactiveObjectExtensions.RaisePropertyChanged(obj, propertyName);

    public static void RaisePropertyChanged(this IReactiveObject obj, params string[] propertyNames)
    {
        foreach (string name in propertyNames)
        {
            IReactiveObjectExtensions.RaisePropertyChanged(obj, name);
        }
    }

    /// <summary>
    /// Compares with the default equality comparer first so the caller learns whether anything
    /// changed; RaiseAndSetIfChanged then stores the value and raises the notifications. Equal
    /// values return false and raise nothing.
    /// </summary>
    public static bool TrySetAndRaiseIfChanged<TRet>(this IReactiveObject obj, ref TRet backingField, TRet newValue, [CallerMemberName] string? propertyName = null)
    {
        if (EqualityComparer<TRet>.Default.Equals(backingField, newValue))
        {
            return false;
        }

        obj.RaiseAndSetIfChanged(ref backingField, newValue, propertyName);
        return true;
    }
}
