/*
 * Passed as threadOption when subscribing; PublisherThread is the default wherever one is given.
 */
namespace Pelberia.Editor.Infrastructure.Events;

public enum ThreadOption
{
    PublisherThread,
    UIThread,
    BackgroundThread
}
