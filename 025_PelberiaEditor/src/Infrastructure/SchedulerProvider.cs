/*
 * Supplies the Rx schedulers used by the app and reports throttling as enabled.
 */
using System.Reactive.Concurrency;
using ReactiveUI;
using Pelberia.Client;

namespace Pelberia.Editor.Infrastructure
{
    public class SchedulerProvider : ISchedulerProvider
    {
        public IScheduler MainThread => RxApp.MainThreadScheduler;
        public IScheduler CurrentThread => Scheduler.CurrentThread;
        public IScheduler TaskPool => TaskPoolScheduler.Default;
        /// <summary>
        /// Each read creates a new EventLoopScheduler with its own thread.
        /// </summary>
        public IScheduler EventLoopSchedulerInstance => new EventLoopScheduler();
        public bool IsThrottlingEnabled => true;
    }
}
