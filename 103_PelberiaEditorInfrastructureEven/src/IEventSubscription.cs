namespace Pelberia.Editor.Infrastructure.Events;

/// <summary>
/// One handler's subscription to an event; disposing it unsubscribes the handler.
/// </summary>
public interface IEventSubscription : IDisposable
{
}
