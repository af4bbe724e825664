/*
 * Keeps a registry of sync jobs and runs a background loop that starts, reverts and removes them
 * through the registered providers. Start launches JobMonitor, which calls Process over and over.
 * StartJobs groups jobs by runtime type and hands them to each type's scheduler within its slot
 * limits. Only when nothing was started does RevertAndCleanupJobs launch reverts and drop finished
 * jobs, raising JobCompleted. JobSync and JobRevert use the first provider that accepts the job
 * and record the outcome on it. Locker guards the job collection.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Serilog;
using Pelberia.Data.Web;
using Pelberia.Client.Media.Exceptions;
using Pelberia.Client.Media.Interfaces;
using Pelberia.Client.Media.Sync.Services;
using Pelberia.Client.Media.Sync.Telemetry;
using Pelberia.Client.Telemetry;
using Pelberia.Threading.Extensions;

namespace Pelberia.Client.Media.Services
{
    public class MediaSyncService : IMediaSyncService
    {
        protected static readonly int MaxConcurrentJobs = 4;
        /// <summary>
        /// Static, so every MediaSyncService instance, subclasses included, shares this one
        /// scheduler instance unless GetScheduler is overridden.
        /// </summary>
        protected static MediaSyncScheduler DefaultScheduler { get; } = new DefaultMediaSyncScheduler();
        private readonly OrderedJobCollection _registeredJobs = new OrderedJobCollection();
        private readonly MediaSyncJobPicker _jobPicker = new MediaSyncJobPicker();
        private readonly object _locker = new object();

        protected OrderedJobCollection RegisteredJobs => _registeredJobs;
        public IList<IMediaSyncProvider> SyncProviders { get; } = new List<IMediaSyncProvider>();
        /// <summary>
        /// Read under Locker; JobMonitor uses it to decide when a stopping service may leave its
        /// loop.
        /// </summary>
        public int JobsCount { get { lock (Locker) return _registeredJobs.Count; } }

        protected readonly ManualResetEvent _doneEvent = new ManualResetEvent(false);
        private readonly IOnline _online;
        protected bool _isShuttingDown;
        private ILogger _logger;

        protected object Locker => _locker;

        protected virtual TaskScheduler MonitorScheduler { get; } = TaskScheduler.Default;
        /// <summary>
        /// Created on first use with the runtime type, so log entries from a subclass carry the
        /// subclass as context.
        /// </summary>
        protected ILogger Logger => _logger ?? (_logger = Log.ForContext(GetType()));

        public MediaSyncService(IEnumerable<IMediaSyncProvider> syncProviders, IOnline online)
        {
            _online = online;

            // With a null provider list, SyncProviders stays empty until RegisterProvider adds
            // some, and JobSync then gives jobs the no-provider error.
            if (syncProviders != null) RegisterProvider(syncProviders.ToArray());
        }

        protected internal void RegisterProvider(params IMediaSyncProvider[] syncProvider)
        {
            if (syncProvider == null) return;

            // Skips nulls, instances already in the list and any provider whose runtime type is
            // already registered, so the first provider of each type wins. The list order is the
            // order JobSync and JobRevert search.
            syncProvider.Where(p => !SyncProviders.Contains(p)).ToList().ForEach(p =>
            {
                if (p == null) return;
                if (SyncProviders.Any(ex => ex.GetType() == p.GetType())) return;

                SyncProviders.Add(p);
                Logger.Information("Registered sync provider {$Provider}", p);
            });
        }

        /// <summary>
        /// Adds a job to be processed by the Media sync service.
        /// </summary>
        /// <param name="job">to be processed by the media sync service</param>
        /// <param name="alreadyExistingJob">will be the instance created by another consumer if our instance is rejected</param>
        /// <param name="groupId">groups jobs together so all can be tracked with this Id, i.e. multiple files for uploading/downloading</param>
        /// <returns>Returns false if job is null or was not unique (the same is true, or currently in progress).</returns>
        public bool RegisterJob(MediaSyncJob job, out MediaSyncJob alreadyExistingJob, string groupId = null)
        {
            alreadyExistingJob = null;
            lock (Locker)
            {
                // Jobs are unique by GetJobIdentifier: a second job for the same identifier
                // returns false and gets the registered instance back through alreadyExistingJob.
                if (job == null || _registeredJobs.TryGetJob(job.GetJobIdentifier(), out alreadyExistingJob)) return false;

                job.Properties.AddOrUpdate("GroupId", groupId);

                _registeredJobs.Add(job);
            }
            // Raised after the lock is released, so handlers do not run while Locker is held.
            JobRegistered?.Invoke(job);
            return true;
        }

        public virtual async Task Start()
        {
            _isShuttingDown = false;
            _doneEvent.Reset();

            // StartNew with an async delegate returns a task of a task. Awaiting it only yields
            // JobMonitor's task without awaiting that task, so Start returns once the loop reaches
            // its first await, and the loop keeps running.
            await Task.Factory.StartNew(JobMonitor, CancellationToken.None, TaskCreationOptions.LongRunning, MonitorScheduler);
        }

        public virtual async Task Stop(TimeSpan timeout, CancellationToken token = default)
        {
            // Jobs are only asked to cancel here; they stay registered until RevertAndCleanupJobs
            // removes them, and only that lets JobsCount reach zero.
            lock (Locker)
                foreach (var registeredJob in _registeredJobs.AsEnumerable())
                    registeredJob.Cancel(true, "Stopping sync service");

            // Set after the cancel calls; from then on JobMonitor polls every 50 ms and exits,
            // setting _doneEvent, once JobsCount is zero.
            _isShuttingDown = true;

            await _doneEvent.WaitOneAsync(timeout, token).ConfigureAwait(false);
        }

        public event Action<MediaSyncJob> JobRegistered;
        public event Action<MediaSyncJob> JobCompleted;

        /// <summary>
        /// On a match, replaces the caller's job with the registered instance, so the caller works
        /// on the object the service tracks.
        /// </summary>
        protected bool TryGetSameActiveJob(ref MediaSyncJob job)
        {
            if (job == null) return false;

            lock (Locker)
            {
                if (_registeredJobs.TryGetJob(job.GetJobIdentifier(), out var retryJob))
                {
                    job = retryJob;
                    return true;
                }
            }
            return false;
        }

        protected MediaSyncJob TryGetJobById(Guid jobId)
        {
            // Returns null when no registered job has the id.
            return _registeredJobs.AsEnumerable()
                .FirstOrDefault(j => j.Id == jobId);
        }

        protected bool Process()
        {
            // Short-circuits: reverts and cleanup run only on a pass where StartJobs started
            // nothing, so a busy start queue delays the removal of finished jobs.
            return StartJobs() || RevertAndCleanupJobs();
        }

        private bool StartJobs()
        {
            bool startedAnyJob = false;
            IEnumerable<IGrouping<Type, MediaSyncJob>> byTypeGroups;

            lock (Locker)
            {
                // The groups are built under the lock and then handled without it; the state
                // changes below are made on the job instances in this snapshot.
                byTypeGroups = _registeredJobs
                    .AsEnumerable()
                    .GroupBy(j => j.GetType(), j => j).ToList();
            }

            foreach (var byTypeGroup in byTypeGroups)
            {
                var scheduler = GetScheduler(byTypeGroup.Key);

                var maxAllowed = scheduler.MaximumConcurrencyLevel;

                // Candidates are jobs that should start or retry given the online state, gathered
                // into an OrderedJobCollection for the picker.
                OrderedJobCollection orderedJobs = byTypeGroup
                    .Where(j => j.ShouldStart(_online) || j.ShouldRetry(_online))
                    .ToOrderedJobs();

                // New jobs in the Unknown state become Pending, with progress reset, before they
                // can be picked.
                foreach (var job in orderedJobs.AsEnumerable()
                    .Where(j => j.State == MediaSyncJobState.Unknown))
                {
                    job.Progress = 0;
                    job.State = MediaSyncJobState.Pending;
                }

                var inProgress = byTypeGroup
                    .Where(j => j.State == MediaSyncJobState.InProgress)
                    .ToArray();

                var inProgressHighPriority = inProgress.Count(j => j.Priority == SyncJobPriority.High || j.Priority == SyncJobPriority.Critical);

                // Example: 3 allowed, 1 reserved and 1 in progress leave 1 free slot; with 2 in
                // progress the result is 0.
                var freeSlots = maxAllowed - scheduler.ReservedSlotsForHighPriorityJobs - inProgress.Length;

                if (freeSlots <= 0)
                {
                    // When there is no free slot, this group gets nothing if a high or critical
                    // job is already running, or if the scheduler keeps no reserve. The type
                    // groups after this one are still examined.
                    if (inProgressHighPriority > 0) continue;
                    
                    if(!scheduler.ReserveSlotsForHighPriorityJobs) continue;
                }

                // At least one job is asked for even with no free slot, so a reserved slot can go
                // to a high or critical job; in that case normal jobs are skipped by the check
                // below.
                var jobs = _jobPicker.TryTake(orderedJobs, Math.Max(1, freeSlots));

                var usedJobs = new List<MediaSyncJob>();
                foreach (var job in jobs)
                {
                    if (freeSlots <= 0 && job.Priority != SyncJobPriority.High && job.Priority != SyncJobPriority.Critical)
                        continue;

                    startedAnyJob = true;

                    // Marked InProgress before the task is queued, so the next pass counts it
                    // against the free slots.
                    job.State = MediaSyncJobState.InProgress;

                    // Nothing awaits this task; JobSync records its own outcome on the job.
                    Task.Factory.StartNew(async () => await JobSync(job).ConfigureAwait(true),
                        CancellationToken.None, TaskCreationOptions.PreferFairness, scheduler.Scheduler);

                    usedJobs.Add(job);
                }

                // Take gets only the jobs actually started, not those skipped for their priority.
                _jobPicker.Take(usedJobs);
            }
            return startedAnyJob;
        }

        private bool RevertAndCleanupJobs()
        {
            bool startedAnyJob = false;
            lock (Locker)
            {
                // The whole pass holds Locker, and that includes the JobCompleted handlers raised
                // below.
                _registeredJobs.AsEnumerable()
                    .Where(j => j.ShouldRevert()).ToList().ForEach(j =>
                    {
                        // The revert runs asynchronously; startedAnyJob is set before it is
                        // started.
                        startedAnyJob = true;
                        // Reverts run on MonitorScheduler, not on the scheduler of the job's type.
                        Task.Factory.StartNew(async () =>
                            {
                                try
                                {
                                    await JobRevert(j).ConfigureAwait(true);
                                }
                                catch (Exception e)
                                {
                                    Logger.Error(e, "Job revert failed");
                                }
                            }, CancellationToken.None, TaskCreationOptions.PreferFairness,
                            MonitorScheduler);
                    });
                _registeredJobs.AsEnumerable()
                    .Where(j => j.ShouldCleanup()).ToList().ForEach(j =>
                    {
                        // Removal, the JobCompleted event and disposal happen in this order, so
                        // handlers see a job already gone from the registry but not yet disposed.
                        _registeredJobs.Remove(j);
                        OnJobCompleted(j);
                        j.Dispose();
                    });
            }
            return startedAnyJob;
        }

        private async Task JobMonitor()
        {
            while (true)
            {
                try
                {
                    var processed = Process();
                    // Polling interval: 50 ms while stopping, 100 ms after a pass that started
                    // work, 500 ms when idle.
                    await Task.Delay(_isShuttingDown ? 50 : processed ? 100 : 500);

                    // Exceptions are logged and the loop goes on, so this break is the only way
                    // out; it is checked after the delay.
                    if (_isShuttingDown && JobsCount == 0) break;
                }
                catch (Exception ex)
                {
                    Logger.Error(ex, "Error during processing media synchronization jobs.");
                }
            }
            _doneEvent.Set();
        }

        protected virtual void OnJobCompleted(MediaSyncJob job)
        {
            JobCompleted?.Invoke(job);
        }

        /// <summary>
        /// Override to give job types their own schedulers and slot limits; by default every type
        /// shares DefaultScheduler.
        /// </summary>
        protected virtual MediaSyncScheduler GetScheduler(Type jobType)
        {
            return DefaultScheduler;
        }

        private async Task JobSync(MediaSyncJob job)
        {
            // The first provider, in registration order, whose CanHandle accepts the job handles
            // it.
            var provider = SyncProviders.FirstOrDefault(p => p.CanHandle(job));

            if (provider == null)
            {
                job.SetError("No provider can handle the media sync", null);
                return;
            }

            job.State = MediaSyncJobState.InProgress;
            Exception jobEx = null;
            try
            {
                await provider.ProcessAsync(job, job.CancellationToken).ConfigureAwait(true);

                job.State = MediaSyncJobState.Done;
                job.Error = null;
            }
            catch (OperationCanceledException ex)
            {
                // Cancellation counts only when the job's own token was cancelled; any other
                // OperationCanceledException, such as one from a timeout elsewhere, is treated as
                // a failure.
                if (job.CancellationToken.IsCancellationRequested)
                {
                    job.State = MediaSyncJobState.Canceled;
                    // Returning still runs the finally block, so a cancelled job is recorded in
                    // telemetry with the Canceled state.
                    return;
                }

                jobEx = ex.InnerException ?? ex;

            }
            catch (AggregateException ex)
            {
                jobEx = ex.Flatten();
            }
            catch (MediaSyncException ex)
            {
                // A fatal MediaSyncException also calls NoRetry on the job before its error is
                // recorded.
                if (ex.IsFatal) job.NoRetry();
                jobEx = ex;
            }
            catch (Exception ex)
            {
                jobEx = ex;
            }
            finally
            {
                // Records the state of jobs that finished without an error. A job that failed is
                // recorded after SetError below.
                if (jobEx == null)
                    OpenTelemetryClient.Instance.Meter
                        .AddFinishedMediaSyncJob(job.Type, job.State);
            }

            if (jobEx != null)
                job.Progress = 0;

            // MediaSyncException brings its own friendly message. Any other failure gets the fixed
            // connectivity text plus whatever AppendIfNotEmpty adds for the message chosen by
            // exception type.
            if (jobEx is MediaSyncException mediaSyncEx)
                job.SetError(mediaSyncEx.FriendlyMessage, jobEx);
            else if (jobEx != null)
            {
                var message = new System.Text.StringBuilder()
                    .AppendLine("Video could not be retrieved.")
                    .AppendLine("Please verify connectivity.")
                    .AppendIfNotEmpty(jobEx.GetErrorFriendlyMessageByExceptionType(true));

                job.SetError(message.ToString(), jobEx);
            }           

            // Failures are counted here, after SetError, so the recorded state is the one SetError
            // left on the job.
            if (jobEx != null)
                OpenTelemetryClient.Instance.Meter
                    .AddFinishedMediaSyncJob(job.Type, job.State);
        }

        private async Task JobRevert(MediaSyncJob job)
        {
            // Without a provider the job gets an error and is not marked reverted.
            var provider = SyncProviders.FirstOrDefault(p => p.CanHandle(job));
            if (provider == null)
            {
                job.SetError("No provider can handle the media sync", null);
                return;
            }

            try
            {
                await provider.RevertAsync(job).ConfigureAwait(true);
            }
            catch (Exception e)
            {
                // A failed provider revert is only logged; the job is still marked reverted below.
                Logger.Warning(e, "Error while reverting {JobId}", job.Id);
            }

            job.SetReverted();
        }
    }
}
