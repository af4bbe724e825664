/*
 * Exposes platform lifetime and threading events as observables through Events overloads that wrap
 * the object in an adapter. Each adapter property converts its event's delegate into an Action and
 * hooks it only for the life of a subscription.
 */
using System;
using System.Reactive.Linq;
using Avalonia.Controls.ApplicationLifetimes;
using Avalonia.Platform;
using Avalonia.Threading;
#pragma warning disable 1591

namespace Avalonia.Platform
{
    public static class EventExtensions
    {
        public static RxIPlatformLifetimeEventsImplEvents Events(this IPlatformLifetimeEventsImpl item) => new RxIPlatformLifetimeEventsImplEvents(item);
        
        public static RxIPlatformThreadingInterfaceEvents Events(this IPlatformThreadingInterface item) => new RxIPlatformThreadingInterfaceEvents(item);
    }
    
    public class RxIPlatformLifetimeEventsImplEvents
    {
        private readonly IPlatformLifetimeEventsImpl _data;

        public RxIPlatformLifetimeEventsImplEvents(IPlatformLifetimeEventsImpl data)
        {
            _data = data;
        }
        
        /// <summary>
        /// The ShutdownRequestedEventArgs object from the event is passed straight to subscribers,
        /// without being copied or wrapped.
        /// </summary>
        public IObservable<ShutdownRequestedEventArgs> ShutdownRequested => Observable.FromEvent<EventHandler<ShutdownRequestedEventArgs>, ShutdownRequestedEventArgs>(
            eventHandler => (sender, e) => eventHandler(e),
            x => _data.ShutdownRequested += x,
            x => _data.ShutdownRequested -= x);
    }
    
    public class RxIPlatformThreadingInterfaceEvents
    {
        private readonly IPlatformThreadingInterface _data;

        public RxIPlatformThreadingInterfaceEvents(IPlatformThreadingInterface data)
        {
            _data = data;
        }
        
        /// <summary>
        /// Signaled is an Action&lt;DispatcherPriority?&gt;, not an EventHandler, so there is no
        /// sender to drop. The nullable priority, including null, is forwarded unchanged.
        /// </summary>
        public IObservable<DispatcherPriority?> Signaled => Observable.FromEvent<Action<DispatcherPriority?>, DispatcherPriority?>(
            eventHandler => obj => eventHandler(obj),
            x => _data.Signaled += x,
            x => _data.Signaled -= x);
    }
}
