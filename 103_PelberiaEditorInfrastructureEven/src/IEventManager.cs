/*
 * Contract for event lookup by type plus a settable exception handler.
 */
using System;

namespace Pelberia.Editor.Infrastructure.Events;

public interface IEventManager
{
    TEventType GetEvent<TEventType>() where TEventType : EventBase;

    IObserver<Exception> ExceptionHandler { get; set; }

}
