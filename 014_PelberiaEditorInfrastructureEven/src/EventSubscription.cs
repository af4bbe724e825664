/*
 * Subscribes the handler directly without ObserveOn, so it runs synchronously on the publishing
 * thread inside each Publish call.
 */
namespace Pelberia.Editor.Infrastructure.Events.Reactive;

using System.Reactive.Linq;
using System.Reactive.Subjects;

using System.Threading.Tasks;

internal class EventSubscription<TArg> 
	: ReactiveEventSubscription<TArg>
{
	public EventSubscription(IObservable<TArg> observable, Action<TArg> handler)
	{
		Observer = observable.Subscribe(a => handler(a));
	}

	/// <summary>
	/// The returned Task is dropped, so Publish returns once the handler reaches its first
	/// incomplete await.
	/// </summary>
	public EventSubscription(IObservable<TArg> observable, Func<TArg, Task> handler)
	{
		Observer = observable.Subscribe(a => handler(a));
	}
}
