/*
 * Implements an event as an Rx Subject. Publish pushes a value into the subject, and each
 * Subscribe call wraps the handler with filtering and exception routing, then picks a subscription
 * class that decides the handler's thread. Disposing the event disposes the subject.
 */
namespace Pelberia.Editor.Infrastructure.Events.Reactive;

using System.Reactive.Concurrency;
using System.Reactive.Linq;
using System.Reactive.Subjects;

using System.Threading.Tasks;

internal class ReactiveEvent<TArg> 
	: IEvent<TArg>
{
	private readonly Subject<TArg> _subject;
	private readonly IObservable<TArg> _observable;
	private readonly IObserver<Exception> _defaultExceptionHandler;

	public ReactiveEvent(IObserver<Exception> defaultExceptionHandler)
	{
		_subject = new Subject<TArg>();
		// Subscribers see only the observable, so they cannot cast it back to the subject and
		// publish.
		_observable = _subject.AsObservable();
		_defaultExceptionHandler = defaultExceptionHandler;
	}

	public void Dispose()
	{
		_subject.Dispose();
	}
	
	public void Publish(TArg arg)
	{
		// Subscribers are called in turn inside this call, and publisher-thread subscribers finish
		// before it returns.
		_subject.OnNext(arg);
	}

	public IEventSubscription Subscribe(
		Action<TArg> handler, 
		ThreadOption threadOption = ThreadOption.PublisherThread,
		IObserver<Exception>? exceptionHandler = null,
		Predicate<TArg>? filter = null)
	{
		// The filter also runs inside the try, so its exceptions go to the exception handler too.
		// Because nothing escapes to Rx, OnError is never raised and one failure does not end the
		// subscription.
		var observer = new Action<TArg>(a =>
		{
			try
			{
				if (filter is null || filter(a))
				{
					handler(a);
				}
			}
			catch (Exception e)
			{
				(exceptionHandler ?? _defaultExceptionHandler).OnNext(e);
			}
		});

		// Any option other than BackgroundThread or UIThread, including PublisherThread, takes the
		// final branch.
		if (threadOption == ThreadOption.BackgroundThread)
		{
			return new BackgroundEventSubscription<TArg>(_observable, observer); ;
		}
		else if (threadOption == ThreadOption.UIThread)
		{
			return new DispatcherEventSubscription<TArg>(_observable, observer);;
		}
		else
		{
			return new EventSubscription<TArg>(_observable, observer);
		}
	}

	public IEventSubscription SubscribeAsync(
		Func<TArg, Task> handler,
		ThreadOption threadOption = ThreadOption.PublisherThread,
		IObserver<Exception>? exceptionHandler = null,
		Predicate<TArg>? filter = null)
	{
		// Awaiting inside the try routes faults from the handler's Task to the exception observer
		// as well as synchronous throws.
		var observer = new Func<TArg, Task>(async a =>
		{
			try
			{
				if (filter is null || filter(a))
				{
					await handler(a);
				}
			}
			catch (Exception e)
			{
				(exceptionHandler ?? _defaultExceptionHandler).OnNext(e);
			}
		});

		if (threadOption == ThreadOption.BackgroundThread)
		{
			return new BackgroundEventSubscription<TArg>(_observable, observer); ;
		}
		else if (threadOption == ThreadOption.UIThread)
		{
			return new DispatcherEventSubscription<TArg>(_observable, observer); ;
		}
		else
		{
			return new EventSubscription<TArg>(_observable, observer);
		}
	}
}
