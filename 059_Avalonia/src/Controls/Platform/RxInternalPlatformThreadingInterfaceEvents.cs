using System;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using Avalonia.Threading;

namespace Avalonia.Controls.Platform
{
    /// <summary>
    /// Events helper class for the InternalPlatformThreadingInterface type
    /// </summary>
    public class RxInternalPlatformThreadingInterfaceEvents
    {
        /// <summary>
        /// Stores the reference to the original object
        /// </summary>
        private readonly InternalPlatformThreadingInterface _data;

        /// <summary>
        /// Initializes a new instance of the <see cref="RxInternalPlatformThreadingInterfaceEvents"/> class.
        /// </summary>
        /// <param name="data">The original object source</param>
        public RxInternalPlatformThreadingInterfaceEvents(InternalPlatformThreadingInterface data)
        {
            // No base class here, so only the Signaled and Tick events of the threading interface
            // are exposed.
            _data = data;
        }


        /// <summary>
        /// Gets the event Signaled as an observable
        /// </summary>
        /// <returns>An observable Signaled</returns>
        public IObservable<DispatcherPriority?> Signaled => Observable.FromEvent<Action<DispatcherPriority?>, DispatcherPriority?>(
            eventHandler =>
            {
                // The event is a plain Action with no sender, so the nullable priority is
                // forwarded as is, including null.
                return delegate(DispatcherPriority? obj) { eventHandler(obj); };
            },
            x => _data.Signaled += x,
            x => _data.Signaled -= x);


        /// <summary>
        /// Gets the event Tick as an observable
        /// </summary>
        /// <returns>An observable Tick</returns>
        public IObservable<TimeSpan> Tick => Observable.FromEvent<Action<TimeSpan>, TimeSpan>(
            eventHandler =>
            {
                // Tick is raised by the platform threading interface, so subscribers run on
                // whichever thread raises it.
                return delegate(TimeSpan obj) { eventHandler(obj); };
            },
            x => _data.Tick += x,
            x => _data.Tick -= x);
    }
}
