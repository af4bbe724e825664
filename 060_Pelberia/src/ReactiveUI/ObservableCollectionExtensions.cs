/*
 * Gives any IReactiveObject Changed and Changing streams: a ReactiveObject supplies its own, and
 * any other object gets one built from its INotifyPropertyChanged or INotifyPropertyChanging
 * events, each event wrapped as reactive args carrying the sender and property name.
 */
using System.ComponentModel;
using System.Reactive;
using System.Reactive.Linq;

namespace ReactiveUI;

public static class ObservableCollectionExtensions
{
    public static IObservable<IReactivePropertyChangedEventArgs<IReactiveObject>> GetChanged(this IReactiveObject @this, bool probe = false)
    {
        var changed = (@this as ReactiveObject)?.Changed;
        // With probe true the event-based fallback is skipped, so a non-ReactiveObject yields null
        // rather than a stream; GetChanging behaves the same way. A sender that is not an
        // IReactiveObject becomes null in the args.
        return changed != null || probe
            ? changed!
            : @this
                .ObservePropertyChanged()
                .Select(v => new ReactivePropertyChangedEventArgs<IReactiveObject>(v.Sender as IReactiveObject, v.EventArgs.PropertyName));
    }

    public static IObservable<IReactivePropertyChangedEventArgs<IReactiveObject>> GetChanging(this IReactiveObject @this, bool probe = false)
    {
        var changing = (@this as ReactiveObject)?.Changing;
        return changing != null || probe
            ? changing!
            : @this
                .ObservePropertyChanging()
                .Select(v => new ReactivePropertyChangedEventArgs<IReactiveObject>(v.Sender as IReactiveObject, v.EventArgs.PropertyName));
    }

    /// <summary>
    /// Each subscription hooks its own handler onto PropertyChanged and unhooks it on disposal, so
    /// nothing stays attached once subscribers leave.
    /// </summary>
    public static IObservable<EventPattern<PropertyChangedEventArgs>> ObservePropertyChanged(this INotifyPropertyChanged inpc) =>
        Observable.FromEventPattern<PropertyChangedEventHandler, PropertyChangedEventArgs>(
            handler => (sender, e) => handler(sender, e),
            handler => inpc.PropertyChanged += handler,
            handler => inpc.PropertyChanged -= handler);

    public static IObservable<EventPattern<PropertyChangingEventArgs>> ObservePropertyChanging(this INotifyPropertyChanging inpc) =>
        Observable.FromEventPattern<PropertyChangingEventHandler, PropertyChangingEventArgs>(
            handler => (sender, e) => handler(sender, e),
            handler => inpc.PropertyChanging += handler,
            handler => inpc.PropertyChanging -= handler);
}
