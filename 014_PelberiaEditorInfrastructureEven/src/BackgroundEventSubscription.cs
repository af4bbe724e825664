/*
 * Delivers each published value to the handler on the Rx default scheduler, so the handler runs
 * off the publisher's thread and Publish does not wait for it.
 */
namespace Pelberia.Editor.Infrastructure.Events.Reactive;

using System.Reactive.Concurrency;
using System.Reactive.Linq;
using System.Reactive.Subjects;


internal class BackgroundEventSubscription<TArg> 
	: ReactiveEventSubscription<TArg>
{
	public BackgroundEventSubscription(IObservable<TArg> observable, Action<TArg> handler)
	{
		Observer = observable.ObserveOn(Scheduler.Default).Subscribe(a => handler(a));
	}

	/// <summary>
	/// The returned Task is discarded, so Rx does not await it before delivering the next value.
	/// </summary>
	public BackgroundEventSubscription(IObservable<TArg> observable, Func<TArg, Task> handler)
	{
		Observer = observable.ObserveOn(Scheduler.Default).Subscribe(a => handler(a));
	}
}
