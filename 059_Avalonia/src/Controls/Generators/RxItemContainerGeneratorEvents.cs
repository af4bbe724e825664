/*
 * Exposes the Dematerialized, Materialized and Recycled events of an ItemContainerGenerator as Rx
 * observables through Observable.FromEvent. Each property getter builds a new observable;
 * subscribing adds a handler to the generator's event and disposing the subscription removes it.
 * Observers receive only the event args, since the sender is dropped.
 */
using System;
using System.Reactive.Linq;

namespace Avalonia.Controls.Generators
{
    /// <summary>Represents an observable wrapper for a ItemContainerGenerator object.</summary>
    public class RxItemContainerGeneratorEvents
    {
        /// <summary>
        /// Read by the add and remove lambdas at subscription and disposal time.
        /// </summary>
        private readonly ItemContainerGenerator _data;

        /// <summary>
        /// Initializes a new instance of the <see cref="RxItemContainerGeneratorEvents"/> class
        /// using the specified <see cref="ItemContainerGenerator"/> data target.
        /// </summary>
        /// <param name="data">The wrapped data target.</param>
        public RxItemContainerGeneratorEvents(ItemContainerGenerator data)
        {
            // Not checked for null; a null target fails only when a sequence is subscribed.
            _data = data;
        }

        /// <inheritdoc cref="ItemContainerGenerator.Dematerialized"/>
        public IObservable<ItemContainerEventArgs> Dematerialized => Observable.FromEvent<EventHandler<ItemContainerEventArgs>, ItemContainerEventArgs>(
            eventHandler =>
            {
                // Adapts the args-only Rx callback to the EventHandler signature the event
                // requires.
                return (sender, e) =>
                {
                    eventHandler(e);
                };
            },
            x => _data.Dematerialized += x,
            x => _data.Dematerialized -= x);

        /// <inheritdoc cref="ItemContainerGenerator.Materialized"/>
        public IObservable<ItemContainerEventArgs> Materialized => Observable.FromEvent<EventHandler<ItemContainerEventArgs>, ItemContainerEventArgs>(
            eventHandler =>
            {
                // Same adaptation as Dematerialized.
                return (sender, e) =>
                {
                    eventHandler(e);
                };
            },
            x => _data.Materialized += x,
            x => _data.Materialized -= x);

        /// <inheritdoc cref="ItemContainerGenerator.Recycled"/>
        public IObservable<ItemContainerEventArgs> Recycled => Observable.FromEvent<EventHandler<ItemContainerEventArgs>, ItemContainerEventArgs>(
            eventHandler =>
            {
                // Same adaptation; the sender is ignored.
                return (sender, e) =>
                {
                    eventHandler(e);
                };
            },
            x => _data.Recycled += x,
            x => _data.Recycled -= x);
    }
}
