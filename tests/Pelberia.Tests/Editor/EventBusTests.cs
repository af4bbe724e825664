/*
 * Tests the reactive event manager, where each event type is looked up by GetEvent and fired with
 * Raise, and the events queue, which holds raises until it is marked loaded.
 */
using System.Reactive;
using Pelberia.Editor.Infrastructure.Events;
using Pelberia.Editor.Infrastructure.Events.Reactive;

namespace Pelberia.Tests.Editor;

public class EventBusTests
{
    /// <summary>
    /// The event type is the lookup key and int is its payload, so Raise&lt;NumberEvent, int&gt;
    /// reaches every subscriber of this type.
    /// </summary>
    public sealed class NumberEvent : Event<int> { }

    [Fact]
    public void A_failing_subscriber_goes_to_the_exception_handler_and_the_others_still_get_the_event()
    {
        var errors = new List<Exception>();
        // Exceptions thrown by subscribers are sent to this observer, so the test can collect
        // them.
        var events = new ReactiveEventManager { ExceptionHandler = Observer.Create<Exception>(errors.Add) };
        var received = new List<int>();

        // The first subscriber throws on every event; it is subscribed before the one that records
        // values, so a stop at the first failure would leave received empty.
        events.GetEvent<NumberEvent>().Subscribe(_ => throw new InvalidOperationException("boom"));
        events.GetEvent<NumberEvent>().Subscribe(received.Add);
        events.Raise<NumberEvent, int>(7);

        Assert.Equal(new[] { 7 }, received);
        Assert.Equal("boom", Assert.Single(errors).Message);
    }

    [Fact]
    public void A_disposed_subscription_gets_no_more_events()
    {
        var events = new ReactiveEventManager();
        var received = new List<int>();

        var subscription = events.GetEvent<NumberEvent>().Subscribe(received.Add);
        events.Raise<NumberEvent, int>(1);
        subscription.Dispose();
        events.Raise<NumberEvent, int>(2);

        Assert.Equal(new[] { 1 }, received);
    }

    // A raise held until the queue is loaded runs once: loaded again later (after a sign-out and sign-in) it does
    // not run again.
    [Fact]
    public void A_held_raise_runs_once_when_the_queue_is_loaded_again()
    {
        var queue = new EventsQueue();
        var ran = 0;
        // The raise is queued while the queue is not yet loaded, so it must be held.
        queue.Queue(() => Interlocked.Increment(ref ran));

        queue.Loaded = true;
        // The held raise runs on another thread, so the test waits up to 5 s for it.
        SpinWait.SpinUntil(() => Volatile.Read(ref ran) > 0, 5000);
        queue.Loaded = false;
        queue.Loaded = true;
        // A second run is not expected, so this wait is kept short and times out at 500 ms.
        SpinWait.SpinUntil(() => Volatile.Read(ref ran) > 1, 500);

        Assert.Equal(1, Volatile.Read(ref ran));
    }
}
