using System;
using System.Reactive.Linq;

namespace Avalonia.Controls.Generators
{
    /// <summary>Represents an observable wrapper for a TreeContainerIndex object.</summary>
    public class RxTreeContainerIndexEvents
    {
        /// <summary>
        /// Same pattern as the generator wrapper, but only materialization and dematerialization
        /// are exposed here.
        /// </summary>
        private readonly TreeContainerIndex _data;

        /// <summary>
        /// Initializes a new instance of the <see cref="RxTreeContainerIndexEvents"/> class
        /// using the specified <see cref="TreeContainerIndex"/> data target.
        /// </summary>
        /// <param name="data">The wrapped data target.</param>
        public RxTreeContainerIndexEvents(TreeContainerIndex data)
        {
            // A null target is accepted and only fails on first subscription.
            _data = data;
        }


        /// <inheritdoc cref="TreeContainerIndex.Dematerialized"/>
        public IObservable<ItemContainerEventArgs> Dematerialized => Observable.FromEvent<EventHandler<ItemContainerEventArgs>, ItemContainerEventArgs>(
            eventHandler =>
            {
                // Only the event arguments are forwarded; the sender argument is discarded.
                return (sender, e) =>
                {
                    eventHandler(e);
                };
            },
            x => _data.Dematerialized += x,
            x => _data.Dematerialized -= x);

        /// <inheritdoc cref="TreeContainerIndex.Materialized"/>
        public IObservable<ItemContainerEventArgs> Materialized => Observable.FromEvent<EventHandler<ItemContainerEventArgs>, ItemContainerEventArgs>(
            eventHandler =>
            {
                // Each subscription adds a separate handler, so two subscribers mean two handlers
                // on the index.
                return (sender, e) =>
                {
                    eventHandler(e);
                };
            },
            x => _data.Materialized += x,
            x => _data.Materialized -= x);
    }
}
