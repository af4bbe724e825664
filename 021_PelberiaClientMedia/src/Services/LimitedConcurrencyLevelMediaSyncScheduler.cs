/*
 * Concurrent task scheduler whose cap includes one reserved high-priority slot.
 */
namespace Pelberia.Client.Media.Services;

public class LimitedConcurrencyLevelMediaSyncScheduler : MediaSyncScheduler
{
    public override TaskScheduler Scheduler { get; }

    public LimitedConcurrencyLevelMediaSyncScheduler(int maximumConcurrencyLevel) : base(maximumConcurrencyLevel)
    {
        ReserveSlotsForHighPriorityJobs = true;
        // Set after the reserve flag, so the cap is raised: 3 requested gives 4.
        Scheduler = new ConcurrentExclusiveSchedulerPair(TaskScheduler.Default, MaximumConcurrencyLevel).ConcurrentScheduler;
    }
}
