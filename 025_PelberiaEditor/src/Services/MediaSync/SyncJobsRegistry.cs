/*
 * Tracks media sync jobs per piece of syncable content and copies each job's progress and state
 * back onto that content through the dispatcher. ScheduleSyncJobs creates or reuses a job per
 * request through the job factory and the sync service. CancelSyncJobs drops registrations and
 * cancels a job only once nothing else refers to it. A JobCompleted handler attached in the
 * constructor removes finished jobs from the internal registry.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using ReactiveUI;
using Pelberia.Client.Media;
using Pelberia.Client.Media.Interfaces;
using Pelberia.Editor.Model;
using Pelberia.Editor.Model.Content.Interfaces;
using Pelberia.Editor.Model.Services.Interfaces;
using Pelberia.Editor.Services.Interfaces;
using Serilog;

namespace Pelberia.Editor.Services.MediaSync;

public sealed class SyncJobsRegistry : Infrastructure.Interfaces.ISyncJobsRegistry
{
  private readonly IMediaSyncService _mediaSyncService;
  private readonly IMediaSyncJobFactory _syncJobFactory;
  private readonly IDispatcher _dispatcher;
  private readonly ILogger _logger;
  private readonly IScopeAccessProvider _scopeAccess;
  private readonly SyncJobsInternalRegistry _syncJobsRegistry = new(new object());

  public SyncJobsRegistry(IMediaSyncService mediaSyncService,
                          IMediaSyncJobFactory syncJobFactory,
                          IDispatcher dispatcher,
                          IScopeAccessProvider scopeAccess)
  {
    _mediaSyncService = mediaSyncService ?? throw new ArgumentNullException(nameof(mediaSyncService));
    _syncJobFactory = syncJobFactory ?? throw new ArgumentNullException(nameof(syncJobFactory));
    _dispatcher = dispatcher ?? throw new ArgumentNullException(nameof(dispatcher));
    _logger = Log.ForContext(GetType());
    _scopeAccess = scopeAccess ?? throw new ArgumentNullException(nameof(scopeAccess));
    _mediaSyncService.JobCompleted += job => _syncJobsRegistry.Remove(job);
  }

  /// <summary>
  /// Schedule sync jobs for provided assets
  /// </summary>
  /// <param name="syncRequests"></param>
  /// <returns>Assigned sync job IDs</returns>
  public MediaSyncJob[] ScheduleSyncJobs(IEnumerable<Infrastructure.MediaSyncRequest> syncRequests)
  {
    if (syncRequests == null)
      return Array.Empty<MediaSyncJob>();

    // ToArray runs RegisterJob for every request at once. A request with null content throws and
    // stops the rest, while earlier requests stay registered.
    return syncRequests.Select(RegisterJob).ToArray();
  }

  public void CancelSyncJobs(string[] syncIds, bool revert = false, string? reason = default)
  {
    if(syncIds == null || !syncIds.Any())
      return;

    foreach (var syncId in syncIds)
    {
      // A job shared by several sync ids is cancelled only when its last registration goes. For
      // example, with ids A and B on job J, cancelling A leaves J running, and cancelling B then
      // cancels it.
      if(_syncJobsRegistry.Remove(syncId, out var jobId) &&
         !_syncJobsRegistry.HasRegisteredJob(jobId))
      {
        TryCancelJob(jobId, revert, reason);
      }
    }
  }

  private void TryCancelJob(Guid id, bool revert, string reason)
  {
    if (_syncJobsRegistry.GetJobById(id) is { } job)
    {
      // Because && binds tighter than ||, InProgress and Canceled jobs always get the cancel
      // action. Other states get it only when revert is set and the state is neither
      // NoDownloadNeeded nor Pending. For example, revert false with Completed gives false.
      var includeCancelAction = revert &&
                                job.State != MediaSyncJobState.NoDownloadNeeded &&
                                job.State != MediaSyncJobState.Pending ||
                                job.State == MediaSyncJobState.InProgress ||
                                job.State == MediaSyncJobState.Canceled;

      job.Cancel(includeCancelAction, reason);
    }
  }

  private MediaSyncJob RegisterJob(Infrastructure.MediaSyncRequest request)
  {
    MediaSyncJob job;

    if (request.Content == null)
      throw new ArgumentNullException(nameof(request.Content));

    try
    {
      job = _syncJobFactory.Create<ISyncableContent>(request.Content, jobId: Guid.NewGuid());
    }
    catch (Exception ex)
    {
      _logger.Error(
        "Failed to start new syncing job {ContentType} {@Exception}",
        request.ContentType, ex);
      // A factory exception becomes a failed job carrying the exception message instead of
      // propagating.
      job = MediaSyncJob.FailedJob(ex.Message);
    }

    if (job == null)
    {
      _logger.Information("Cannot create new syncing job for {ContentType}", request.ContentType);
      job = MediaSyncJob.CompletedJob();
    }

    // Content already at 100 percent or more gets a completed job, and any job just created is
    // discarded.
    if (!CheckOutOfSyncState(request.ContentType, request.Content))
      job = MediaSyncJob.CompletedJob();

    var vmUpdate = CreateUpdateHandler(request.Content);

    // A completed or failed job updates the content once and is never handed to the sync service.
    if (job.State == MediaSyncJobState.Completed ||
        job.State == MediaSyncJobState.Failure)
    {
      vmUpdate?.Invoke(job);
      return job;
    }

    job.Priority = request.Priority;

    // If the service refuses registration, it yields an existing job, which is reused and has its
    // priority raised to the request's.
    if (!_mediaSyncService.RegisterJob(job, out var existingJob, groupId: request.GroupId))
    {
      job = existingJob;
      job.ElevatePriority(request.Priority);
    }

    // The sampling and disposing subscriptions are attached only when Add returns false, and they
    // are disposed with the job's subscriptions.
    if (!_syncJobsRegistry.Add(request.Content, job))
    {
      // Each 1 second sample job execution status and reflect it on VM
      job.WhenAnyValue(x => x.State, x => x.Progress)
         .Sample(TimeSpan.FromSeconds(1))
         .Subscribe(_ => vmUpdate?.Invoke(job))
         .DisposeWith(job.Subscriptions);
      // Job execution status is reflected on VM
      Observable.FromEventPattern(h => job.Disposing += h, h => job.Disposing -= h)
        .Subscribe(_ => vmUpdate?.Invoke(job))
        .DisposeWith(job.Subscriptions);
    }

    return job;
  }

  private Action<MediaSyncJob> CreateUpdateHandler(ISyncableContent mediaContent)
  {
    // BeginInvoke queues the copy onto the dispatcher, so the caller does not wait for the content
    // to be written.
    return job => _dispatcher.BeginInvoke(() =>
    {
      mediaContent.DownloadProgress = job.Progress;
      mediaContent.MediaSyncState = job.State;
      mediaContent.MediaSyncError = job.Error;
      mediaContent.MediaSyncCancelReasoning = job.CancelReasoning;
    });
  }

  private bool CheckOutOfSyncState(MediaContentType contentType, ISyncableContent mediaContent)
  {
    // For example, progress 99 still needs a sync, and 100 does not.
    return mediaContent.DownloadProgress < 100;
  }
}
