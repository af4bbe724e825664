/*
 * Base for the subscription classes. Derived constructors store the Rx subscription, and Dispose
 * disposes it to stop delivery. It does nothing if none was set.
 */
namespace Pelberia.Editor.Infrastructure.Events.Reactive;

using System.Reactive;
using System.Reactive.Concurrency;
using System.Reactive.Linq;
using System.Reactive.Subjects;


internal class ReactiveEventSubscription<TArg> : IEventSubscription
{
	protected IDisposable? Observer { get; set; }

	protected ReactiveEventSubscription() { }

	public void Dispose()
	{
		Observer?.Dispose();
	}
}
