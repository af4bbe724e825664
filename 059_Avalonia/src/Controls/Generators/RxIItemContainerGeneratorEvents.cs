using System;
using System.Reactive.Linq;
using System.Reactive.Subjects;

namespace Avalonia.Controls.Generators
{
    /// <summary>
    /// Events helper class for the IItemContainerGenerator type
    /// </summary>
    public class RxIItemContainerGeneratorEvents
    {
        /// <summary>
        /// Stores the reference to the original object
        /// </summary>
        private readonly IItemContainerGenerator _data;

        /// <summary>
        /// Initializes a new instance of the <see cref="RxIItemContainerGeneratorEvents"/> class.
        /// </summary>
        /// <param name="data">The original object source</param>
        public RxIItemContainerGeneratorEvents(IItemContainerGenerator data)
        {
            // No base class here, so only the three container lifecycle events are exposed.
            _data = data;
        }


        /// <summary>
        /// Gets the event Dematerialized as an observable
        /// </summary>
        /// <returns>An observable Dematerialized</returns>
        public IObservable<ItemContainerEventArgs> Dematerialized => Observable.FromEvent<EventHandler<ItemContainerEventArgs>, ItemContainerEventArgs>(
            eventHandler =>
            {
                // Dematerialized, Materialized and Recycled are separate streams, so their
                // relative order is seen only by merging them.
                return delegate(object sender, ItemContainerEventArgs e) { eventHandler(e); };
            },
            x => _data.Dematerialized += x,
            x => _data.Dematerialized -= x);


        /// <summary>
        /// Gets the event Materialized as an observable
        /// </summary>
        /// <returns>An observable Materialized</returns>
        public IObservable<ItemContainerEventArgs> Materialized => Observable.FromEvent<EventHandler<ItemContainerEventArgs>, ItemContainerEventArgs>(
            eventHandler =>
            {
                // Handlers attach only on subscription, so containers created before subscribing
                // produce no items.
                return delegate(object sender, ItemContainerEventArgs e) { eventHandler(e); };
            },
            x => _data.Materialized += x,
            x => _data.Materialized -= x);


        /// <summary>
        /// Gets the event Recycled as an observable
        /// </summary>
        /// <returns>An observable Recycled</returns>
        public IObservable<ItemContainerEventArgs> Recycled => Observable.FromEvent<EventHandler<ItemContainerEventArgs>, ItemContainerEventArgs>(
            eventHandler =>
            {
                // The args are forwarded unchanged, so the container and index come directly from
                // the generator's raise.
                return delegate(object sender, ItemContainerEventArgs e) { eventHandler(e); };
            },
            x => _data.Recycled += x,
            x => _data.Recycled -= x);
    }
}
