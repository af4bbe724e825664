using System;
using System.Reactive.Linq;
using Avalonia.Controls.Primitives;

namespace Avalonia.Controls.Diagnostics
{
    /// <summary>
    /// Contains extension methods that wrap the events of types in this namespace.
    /// </summary>
    public static class EventExtensions
    {
        /// <summary>
        /// Returns an observable wrapper around a IPopupHostProvider object.
        /// </summary>
        /// <param name="item">The data target.</param>
        /// <returns>Provides an observable wrapper around a IPopupHostProvider object.</returns>
        public static RxIPopupHostProviderEvents Events(this IPopupHostProvider item) => new RxIPopupHostProviderEvents(item);
    }

    /// <summary>Represents an observable wrapper for a IPopupHostProvider object.</summary>
    public class RxIPopupHostProviderEvents
    {
        /// <summary>
        /// Held as the interface, so any implementer of the provider can be wrapped.
        /// </summary>
        private readonly IPopupHostProvider _data;

        /// <summary>
        /// Initializes a new instance of the <see cref="RxIPopupHostProviderEvents"/> class
        /// using the specified <see cref="IPopupHostProvider"/> data target.
        /// </summary>
        /// <param name="data">The wrapped data target.</param>
        public RxIPopupHostProviderEvents(IPopupHostProvider data)
        {
            // A null target is not rejected here; the failure comes later, on subscription.
            _data = data;
        }


        /// <inheritdoc cref="IPopupHostProvider.PopupHostChanged"/>
        public IObservable<IPopupHost> PopupHostChanged => Observable.FromEvent<Action<IPopupHost>, IPopupHost>(
            eventHandler =>
            {
                // The event is an Action of one argument rather than an EventHandler, so the new
                // popup host passes through unchanged with no sender to drop.
                return obj =>
                {
                    eventHandler(obj);
                };
            },
            x => _data.PopupHostChanged += x,
            x => _data.PopupHostChanged -= x);
    }
}
