/*
 * Adapts a PubSubEvent to IObservable. AsObservable wraps the event, and each Subscribe call on
 * that wrapper creates its own PubSubEventSubscription, which subscribes the observer's OnNext to
 * the event. Disposing that object removes the subscription. Observers get payloads through OnNext
 * only and never receive OnCompleted or OnError from this path.
 */
using System;

namespace Pelberia.Editor.Infrastructure.Events
{
    public static class PubSubEventExtensions
	{
		public static IObservable<TEventArgs> AsObservable<TEventArgs>(this PubSubEvent<TEventArgs> @event)
		{
			return new PubSubEventObservable<TEventArgs>(@event);
		}
	}

	public class PubSubEventObservable<TEventArgs> : IObservable<TEventArgs>
	{
		private readonly PubSubEvent<TEventArgs> @event;

		public PubSubEventObservable(PubSubEvent<TEventArgs> @event)
		{
			// Rejects a null event when the observable is built, not later when someone
			// subscribes.
			this.@event = @event ?? throw new ArgumentNullException(nameof(@event));
		}

		public IDisposable Subscribe(IObserver<TEventArgs> observer)
		{
			// Each call creates a separate event subscription, so two Subscribe calls deliver
			// every payload twice.
			return new PubSubEventSubscription<TEventArgs>(this.@event, observer);
		}
	}

	public class PubSubEventSubscription<TEventArgs> : IDisposable
	{
		private readonly IObserver<TEventArgs> observer;

		private readonly PubSubEvent<TEventArgs> @event;

		private IDisposable subscription;

		public PubSubEventSubscription(PubSubEvent<TEventArgs> @event, IObserver<TEventArgs> observer)
		{
			this.@event = @event ?? throw new ArgumentNullException(nameof(@event));
			this.observer = observer ?? throw new ArgumentNullException(nameof(observer));
			// Only OnNext is passed to the event, so the observer's completion and error callbacks
			// are never used here.
			this.subscription = @event.Subscribe(observer.OnNext);
		}

		protected virtual void Dispose(bool disposing)
		{
			if (disposing)
			{
				// Ends delivery to the observer by disposing the subscription taken in the
				// constructor.
				this.subscription.Dispose();
			}
		}

		public void Dispose()
		{
			// Do not change this code. Put cleanup code in 'Dispose(bool disposing)' method
			Dispose(disposing: true);
			// Dispose has already run, so the finalizer is not needed.
			GC.SuppressFinalize(this);
		}

		/// <summary>
		/// The finalizer passes false, so it does not touch the event subscription.
		/// </summary>
		~PubSubEventSubscription()
		{
			// Do not change this code. Put cleanup code in 'Dispose(bool disposing)' method
			Dispose(disposing: false);
		}
	}
}
