/*
 * Exposes each ThreadOption value as a property so it can be reached through
 * IEventSchedulerProvider.
 */
namespace Pelberia.Editor.Infrastructure.Events;

public class EventSchedulerProvider : IEventSchedulerProvider
{
    public ThreadOption PublisherThread => ThreadOption.PublisherThread;
    public ThreadOption UIThread => ThreadOption.UIThread;
    public ThreadOption BackgroundThread => ThreadOption.BackgroundThread;
}
