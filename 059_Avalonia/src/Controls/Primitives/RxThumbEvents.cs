using System;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using Avalonia.Input;
using Avalonia.Styling;

namespace Avalonia.Controls.Primitives
{
    /// <summary>
    /// Events helper class for the Thumb type
    /// </summary>
    public class RxThumbEvents : RxTemplatedControlEvents
    {
        /// <summary>
        /// Stores the reference to the original object
        /// </summary>
        private readonly Thumb _data;

        /// <summary>
        /// Initializes a new instance of the <see cref="RxThumbEvents"/> class.
        /// </summary>
        /// <param name="data">The original object source</param>
        public RxThumbEvents(Thumb data) : base(data)
        {
            // Each of the three drag streams subscribes on its own, so the order started, delta,
            // completed holds only as the thumb raises them.
            _data = data;
        }


        /// <summary>
        /// Gets the event DragCompleted as an observable
        /// </summary>
        /// <returns>An observable DragCompleted</returns>
        public IObservable<VectorEventArgs> DragCompleted => Observable.FromEvent<EventHandler<VectorEventArgs>, VectorEventArgs>(
            eventHandler =>
            {
                // The sender is dropped, so subscribers must capture the thumb themselves to tell
                // which one finished dragging.
                return delegate(object sender, VectorEventArgs e) { eventHandler(e); };
            },
            x => _data.DragCompleted += x,
            x => _data.DragCompleted -= x);


        /// <summary>
        /// Gets the event DragDelta as an observable
        /// </summary>
        /// <returns>An observable DragDelta</returns>
        public IObservable<VectorEventArgs> DragDelta => Observable.FromEvent<EventHandler<VectorEventArgs>, VectorEventArgs>(
            eventHandler =>
            {
                // DragDelta can fire many times per drag, and every value reaches the subscriber
                // synchronously with nothing buffered.
                return delegate(object sender, VectorEventArgs e) { eventHandler(e); };
            },
            x => _data.DragDelta += x,
            x => _data.DragDelta -= x);


        /// <summary>
        /// Gets the event DragStarted as an observable
        /// </summary>
        /// <returns>An observable DragStarted</returns>
        public IObservable<VectorEventArgs> DragStarted => Observable.FromEvent<EventHandler<VectorEventArgs>, VectorEventArgs>(
            eventHandler =>
            {
                // All three drag streams use the same args type, so the stream itself is the only
                // way to tell which phase an item came from.
                return delegate(object sender, VectorEventArgs e) { eventHandler(e); };
            },
            x => _data.DragStarted += x,
            x => _data.DragStarted -= x);
    }
}
