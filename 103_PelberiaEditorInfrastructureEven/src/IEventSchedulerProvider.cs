/*
 * Gives the three ThreadOption values as properties; EventSchedulerProvider implements it.
 */
namespace Pelberia.Editor.Infrastructure.Events;

public interface IEventSchedulerProvider
{
    ThreadOption PublisherThread { get; }
    ThreadOption UIThread { get; }
    ThreadOption BackgroundThread { get; }
}
