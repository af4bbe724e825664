/*
 * Holds a concurrency limit and optionally adds one reserved slot for high-priority jobs;
 * subclasses supply the TaskScheduler.
 */
namespace Pelberia.Client.Media.Services;

public abstract class MediaSyncScheduler
{
    private readonly int _maximumConcurrencyLevel;
    public abstract TaskScheduler Scheduler { get; }

    public bool ReserveSlotsForHighPriorityJobs { get; protected set; }
    private int _reservedSlotsForHighPriorityJobs = 1;

    protected MediaSyncScheduler(int maximumConcurrencyLevel)
    {
        _maximumConcurrencyLevel = maximumConcurrencyLevel;
    }

    public int ReservedSlotsForHighPriorityJobs =>
        ReserveSlotsForHighPriorityJobs ? _reservedSlotsForHighPriorityJobs : 0;

    /// <summary>
    /// With reserving on, a base of 2 reports 3; with it off, 2.
    /// </summary>
    public int MaximumConcurrencyLevel =>
        ReserveSlotsForHighPriorityJobs
            ? _maximumConcurrencyLevel + ReservedSlotsForHighPriorityJobs
            : _maximumConcurrencyLevel;
}
