/*
 * Delivers each published value to the handler through ReactiveUI's main-thread scheduler, so the
 * handler runs on the UI thread whatever thread published it.
 */
namespace Pelberia.Editor.Infrastructure.Events.Reactive;

using System.Reactive.Concurrency;
using System.Reactive.Linq;
using System.Reactive.Subjects;

using ReactiveUI;

using System.Threading.Tasks;

internal class DispatcherEventSubscription<TArg> 
	: ReactiveEventSubscription<TArg>
{
	public DispatcherEventSubscription(IObservable<TArg> observable, Action<TArg> handler)
	{
		Observer = observable.ObserveOn(RxApp.MainThreadScheduler).Subscribe(handler);
	}

	/// <summary>
	/// The handler's Task is not awaited by Rx, so only its part up to the first await runs before
	/// the next queued value.
	/// </summary>
	public DispatcherEventSubscription(IObservable<TArg> observable, Func<TArg, Task> handler)
	{
		Observer = observable.ObserveOn(RxApp.MainThreadScheduler).Subscribe(a => handler(a));
	}
}
