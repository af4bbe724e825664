using System;
using System.Reactive.Linq;

namespace ReactiveUI.Compat
{
    internal static class IReactiveObjectExtensions
    {
        /// <summary>
        /// Returns the object's stream of changed properties, or, if it has none,
        /// a shared weak stream built from its property changed events.
        /// </summary>
        internal static IObservable<IReactivePropertyChangedEventArgs<IReactiveObject>> GetChangedObservable(
            this IReactiveObject @this,
            object list)
        {
            // Prefers the object's own changed stream. Otherwise the event-based stream is tied
            // weakly to list and shared through Publish and RefCount, so one event subscription
            // serves every subscriber and ends when the last one leaves.
            return ObservableCollectionExtensions.GetChanged(@this, true)
                       ?? ObservableCollectionExtensions.ObservePropertyChanged(@this)
                            .Select(v => new ReactivePropertyChangedEventArgs<IReactiveObject>((IReactiveObject) v.Sender, v.EventArgs.PropertyName))
                            .AsWeakObservableFor(list)
                            .Publish()
                            .RefCount();
        }

        /// <summary>
        /// Returns the object's stream of changing properties, or, if it has none,
        /// a shared weak stream built from its property changing events.
        /// </summary>
        internal static IObservable<IReactivePropertyChangedEventArgs<IReactiveObject>> GetChangingObservable(
            this IReactiveObject @this,
            object list)
        {
            // Same pattern as the changed stream, built from the property changing events instead.
            return ObservableCollectionExtensions.GetChanging(@this, true)
                       ?? ObservableCollectionExtensions.ObservePropertyChanging(@this)
                            .Select(v => new ReactivePropertyChangedEventArgs<IReactiveObject>((IReactiveObject) v.Sender, v.EventArgs.PropertyName))
                            .AsWeakObservableFor(list)
                            .Publish()
                            .RefCount();
        }
    }
}
