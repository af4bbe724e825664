/*
 * Creates a ReactiveEvent for an argument type known only at run time, passing the manager's
 * ExceptionHandler as its default exception observer.
 */
namespace Pelberia.Editor.Infrastructure.Events.Reactive;

public class ReactiveEventManager
	: EventManager
{
	protected override object? CreateNativeEvent(Type argumentType)
	{
		var type = typeof(ReactiveEvent<>).MakeGenericType(argumentType);
		return Activator.CreateInstance(type, ExceptionHandler);
	}
}
