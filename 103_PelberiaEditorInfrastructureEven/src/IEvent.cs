/*
 * IEvent is the contract that Event<TArg> forwards to and that CreateNativeEvent must return.
 * Event passes null for exceptionHandler and filter when a caller omits them.
 */
using System;
using System.Threading.Tasks;

namespace Pelberia.Editor.Infrastructure.Events;

public interface IEvent<TArg>
{
    void Publish(TArg arg);

    IEventSubscription Subscribe(Action<TArg> handler, ThreadOption threadOption, IObserver<Exception> exceptionHandler, Predicate<TArg> filter);
    IEventSubscription SubscribeAsync(Func<TArg, Task> handler, ThreadOption threadOption, IObserver<Exception> exceptionHandler, Predicate<TArg> filter);
}
