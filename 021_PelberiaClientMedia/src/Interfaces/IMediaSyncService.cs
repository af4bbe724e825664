/*
 * Defines a job-sync service: registering jobs, optionally under a group id, starting and
 * stopping, and events for registered and completed jobs.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

namespace Pelberia.Client.Media.Interfaces;

public interface IMediaSyncService
{
    int JobsCount { get; }
    bool RegisterJob(MediaSyncJob job, out MediaSyncJob alreadyExistingJob, string? groupId = null);
    Task Start();
    Task Stop(TimeSpan timeout, CancellationToken token = default);
    event Action<MediaSyncJob> JobRegistered;
    event Action<MediaSyncJob> JobCompleted;
}
