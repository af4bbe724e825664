using System;
using System.Reactive.Linq;

namespace Avalonia.Controls.ApplicationLifetimes
{
    /// <summary>
    /// Contains extension methods that wrap the events of types in this namespace.
    /// </summary>
    public static class EventExtensions
    {
        /// <summary>
        /// Returns an observable wrapper around a ClassicDesktopStyleApplicationLifetime object.
        /// </summary>
        /// <param name="item">The data target.</param>
        /// <returns>Provides an observable wrapper around a ClassicDesktopStyleApplicationLifetime object.</returns>
        public static RxClassicDesktopStyleApplicationLifetimeEvents Events(this ClassicDesktopStyleApplicationLifetime item) => new RxClassicDesktopStyleApplicationLifetimeEvents(item);

        /// <summary>
        /// Returns an observable wrapper around a IClassicDesktopStyleApplicationLifetime object.
        /// </summary>
        /// <param name="item">The data target.</param>
        /// <returns>Provides an observable wrapper around a IClassicDesktopStyleApplicationLifetime object.</returns>
        public static RxIClassicDesktopStyleApplicationLifetimeEvents Events(this IClassicDesktopStyleApplicationLifetime item) => new RxIClassicDesktopStyleApplicationLifetimeEvents(item);

        /// <summary>
        /// Returns an observable wrapper around a IControlledApplicationLifetime object.
        /// </summary>
        /// <param name="item">The data target.</param>
        /// <returns>Provides an observable wrapper around a IControlledApplicationLifetime object.</returns>
        public static RxIControlledApplicationLifetimeEvents Events(this IControlledApplicationLifetime item) => new RxIControlledApplicationLifetimeEvents(item);
    }

    /// <summary>Represents an observable wrapper for a ClassicDesktopStyleApplicationLifetime object.</summary>
    public class RxClassicDesktopStyleApplicationLifetimeEvents
    {
        /// <summary>
        /// Wraps the concrete lifetime class, which exposes startup, exit and shutdown-request
        /// events together.
        /// </summary>
        private readonly ClassicDesktopStyleApplicationLifetime _data;

        /// <summary>
        /// Initializes a new instance of the <see cref="RxClassicDesktopStyleApplicationLifetimeEvents"/> class
        /// using the specified <see cref="ClassicDesktopStyleApplicationLifetime"/> data target.
        /// </summary>
        /// <param name="data">The wrapped data target.</param>
        public RxClassicDesktopStyleApplicationLifetimeEvents(ClassicDesktopStyleApplicationLifetime data)
        {
            // A null target only fails when a stream is subscribed.
            _data = data;
        }

        /// <inheritdoc cref="ClassicDesktopStyleApplicationLifetime.Exit"/>
        public IObservable<ControlledApplicationLifetimeExitEventArgs> Exit => Observable.FromEvent<EventHandler<ControlledApplicationLifetimeExitEventArgs>, ControlledApplicationLifetimeExitEventArgs>(
            eventHandler =>
            {
                // The sender is dropped; subscribers see only the exit arguments.
                return (sender, e) =>
                {
                    eventHandler(e);
                };
            },
            x => _data.Exit += x,
            x => _data.Exit -= x);

        /// <inheritdoc cref="ClassicDesktopStyleApplicationLifetime.ShutdownRequested"/>
        public IObservable<ShutdownRequestedEventArgs> ShutdownRequested => Observable.FromEvent<EventHandler<ShutdownRequestedEventArgs>, ShutdownRequestedEventArgs>(
            eventHandler =>
            {
                // The arguments object reaches the subscriber while the event is still being
                // raised, so changes a subscriber makes to it are seen by the raising code after
                // handlers return.
                return (sender, e) =>
                {
                    eventHandler(e);
                };
            },
            x => _data.ShutdownRequested += x,
            x => _data.ShutdownRequested -= x);

        /// <inheritdoc cref="ClassicDesktopStyleApplicationLifetime.Startup"/>
        public IObservable<ControlledApplicationLifetimeStartupEventArgs> Startup => Observable.FromEvent<EventHandler<ControlledApplicationLifetimeStartupEventArgs>, ControlledApplicationLifetimeStartupEventArgs>(
            eventHandler =>
            {
                // Startup is raised once per run, so a subscription made after startup receives
                // nothing from it.
                return (sender, e) =>
                {
                    eventHandler(e);
                };
            },
            x => _data.Startup += x,
            x => _data.Startup -= x);
    }

    /// <summary>Represents an observable wrapper for a IClassicDesktopStyleApplicationLifetime object.</summary>
    public class RxIClassicDesktopStyleApplicationLifetimeEvents
    {
        /// <summary>
        /// The interface wrapper exposes only shutdown requests; the other lifetime events come
        /// through the controlled-lifetime wrapper.
        /// </summary>
        private readonly IClassicDesktopStyleApplicationLifetime _data;

        /// <summary>
        /// Initializes a new instance of the <see cref="RxIClassicDesktopStyleApplicationLifetimeEvents"/> class
        /// using the specified <see cref="IClassicDesktopStyleApplicationLifetime"/> data target.
        /// </summary>
        /// <param name="data">The wrapped data target.</param>
        public RxIClassicDesktopStyleApplicationLifetimeEvents(IClassicDesktopStyleApplicationLifetime data)
        {
            // A null target only fails when the stream is subscribed.
            _data = data;
        }


        /// <inheritdoc cref="IClassicDesktopStyleApplicationLifetime.ShutdownRequested"/>
        public IObservable<ShutdownRequestedEventArgs> ShutdownRequested => Observable.FromEvent<EventHandler<ShutdownRequestedEventArgs>, ShutdownRequestedEventArgs>(
            eventHandler =>
            {
                // Subscribers run synchronously inside the shutdown request, in subscription
                // order, before the raising code continues.
                return (sender, e) =>
                {
                    eventHandler(e);
                };
            },
            x => _data.ShutdownRequested += x,
            x => _data.ShutdownRequested -= x);
    }

    /// <summary>Represents an observable wrapper for a IControlledApplicationLifetime object.</summary>
    public class RxIControlledApplicationLifetimeEvents
    {
        /// <summary>
        /// Covers any lifetime implementing the controlled interface, not just the desktop one.
        /// </summary>
        private readonly IControlledApplicationLifetime _data;

        /// <summary>
        /// Initializes a new instance of the <see cref="RxIControlledApplicationLifetimeEvents"/> class
        /// using the specified <see cref="IControlledApplicationLifetime"/> data target.
        /// </summary>
        /// <param name="data">The wrapped data target.</param>
        public RxIControlledApplicationLifetimeEvents(IControlledApplicationLifetime data)
        {
            // A null target only fails when a stream is subscribed.
            _data = data;
        }

        /// <inheritdoc cref="IControlledApplicationLifetime.Exit"/>
        public IObservable<ControlledApplicationLifetimeExitEventArgs> Exit => Observable.FromEvent<EventHandler<ControlledApplicationLifetimeExitEventArgs>, ControlledApplicationLifetimeExitEventArgs>(
            eventHandler =>
            {
                // Only the exit arguments are forwarded; the sender is dropped.
                return (sender, e) =>
                {
                    eventHandler(e);
                };
            },
            x => _data.Exit += x,
            x => _data.Exit -= x);

        /// <inheritdoc cref="IControlledApplicationLifetime.Startup"/>
        public IObservable<ControlledApplicationLifetimeStartupEventArgs> Startup => Observable.FromEvent<EventHandler<ControlledApplicationLifetimeStartupEventArgs>, ControlledApplicationLifetimeStartupEventArgs>(
            eventHandler =>
            {
                // Subscribe before the lifetime starts, or this stream never fires.
                return (sender, e) =>
                {
                    eventHandler(e);
                };
            },
            x => _data.Startup += x,
            x => _data.Startup -= x);
    }
}
