using System.Reactive.Concurrency;
using ReactiveUI.Testing;

namespace ReactiveUI.Testing
{
    // Summary:
    //     A custom message bus to be used while running unit tests.
    public class UnitTestMessageBus : DefaultSchedulerMessageBus
    {
        public static UnitTestMessageBus Current { get; set; } = new UnitTestMessageBus();

        public UnitTestMessageBus()
        {
            // The immediate scheduler delivers messages synchronously on the sending thread, so
            // tests see them without advancing any scheduler.
            DefaultScheduler = ImmediateScheduler.Instance;
        }
    }
}
