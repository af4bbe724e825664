/*
 * Supplies Rx schedulers for main-thread, task-pool, current-thread and event-loop work, plus a
 * throttling flag.
 */
using System.Reactive.Concurrency;

namespace Pelberia.Client;

public interface ISchedulerProvider
{
    IScheduler MainThread { get; }
    IScheduler TaskPool { get; }
    IScheduler CurrentThread { get; }
    IScheduler EventLoopSchedulerInstance { get; }
    bool IsThrottlingEnabled { get; }
}
