/*
 * Uploads an asset's local HLS files through the upload manager. It resumes a saved upload for the
 * same asset id if one exists, and otherwise creates a new one. It attaches progress handlers,
 * starts the transfer and waits for either completion or cancellation, then records the outcome in
 * the telemetry activity and, on error, on the job. For live jobs, an encoding-status stream
 * decides when to finish the live upload or to cancel the job. The finally block always detaches
 * the handlers and disposes the subscription and the transfer.
 */
using System;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Reactive.Linq;
using System.Threading;
using System.Threading.Tasks;
using Serilog;
using Pelberia.Asset.UploadService.Client;
using Pelberia.Client.Media.Core.Lookup;
using Pelberia.Client.Media.Core.Utilities;
using Pelberia.Client.Media.Services;
using Pelberia.Client.Telemetry;
using Keys = Pelberia.Client.Media.Sync.Telemetry.Keys;

namespace Pelberia.Client.Media.Sync.Services;

public class UploadHlsProvider : MediaSyncProviderBase<UploadHyperMediaSyncJob>
{
    private readonly ILocalStoragePathBuilder _localStoragePathBuilder;
    private readonly IUploadManager _uploadManager;

    public UploadHlsProvider(ILocalStoragePathBuilderFactory localStoragePathBuilderFactory, IUploadManager uploadManager, IMediaFileAnalyzer mediaFileAnalyzer)
        : base(mediaFileAnalyzer)
    {
        _localStoragePathBuilder = localStoragePathBuilderFactory.Create(true);
        _uploadManager = uploadManager;
    }

    /// <summary>
    /// The types must match exactly, so classes derived from these two job types are not accepted.
    /// </summary>
    protected override bool CanHandleInternal(UploadHyperMediaSyncJob job) => 
        job.GetType() == typeof(UploadHyperMediaSyncJob) ||
        job.GetType() == typeof(UploadLiveAssetJob);

    protected override Task<bool> Exists(UploadHyperMediaSyncJob job) => Task.FromResult(false);

#pragma warning disable CA1031
    [SuppressMessage("Critical Bug", "S2228:Console logging should not be used", Justification = "Ok")]
    protected override async Task ProcessInternal(UploadHyperMediaSyncJob job, CancellationToken token)
    {
        // Only a live job whose encoding is still running counts as live. A live job whose
        // encoding is done is uploaded as a normal upload.
        var isLiveUpload = job is UploadLiveAssetJob { IsEncodingDone  : false };
        var telemetryActivityName = isLiveUpload
            ? Keys.Activities.Video.LiveUpload 
            : Keys.Activities.Video.Upload;
        using var telemetryActivity = OpenTelemetryClient.Instance.StartActivity(telemetryActivityName);
        
        var fileName = _localStoragePathBuilder.GetPath(job.AssetId);
        
        telemetryActivity?.SetTag(Keys.Properties.File, fileName);
        telemetryActivity?.SetTag(Keys.Properties.AssetId, job.AssetId);

        job.NoRetry();

        // Removal in the finally block works because delegates made from the same local function
        // and target compare equal.
        void OnProgressUpdate(ProgressChangedEventArgs p) => this.OnProgressUpdate(p, job);
        void OnStatusChanged(StatusChangedEventArgs s) => this.OnStatusChanged(s, job);
        void OnFileUploaded(FileUploadedCompletedEventArgs f) => this.OnFileUploaded(f, job);
        void OnError(Exception e) => this.OnError(e, job);

        IAssetUpload? transfer = null;
        IDisposable? encodingSubscription = null;
        try
        {
            // The first saved upload with this asset id is reused, so an interrupted upload
            // resumes instead of starting over.
            transfer = _uploadManager.GetUploads(t => t.AssetId == job.AssetId).FirstOrDefault();
            if (transfer is not null)
            {
                Log.Information("Restoring saved upload {JobId} {AssetId}", job.Id, job.AssetId);
                // A NaN progress becomes 0, and any other value is truncated; for example, 42.7
                // becomes 42.
                job.Progress = double.IsNaN(transfer.Progress) ? 0 : (int)transfer.Progress;
                // If a saved live upload now serves a job that is no longer live, it is switched
                // to a finished live upload before it starts.
                if (transfer.IsLive && !isLiveUpload)
                {
                    transfer.CompleteLiveUpload();
                }
            }
            else
            {
                transfer = await _uploadManager.CreateHlsUpload(job.AssetId, fileName, isLiveUpload, null, token);
            }

            if (job is UploadLiveAssetJob liveJob)
            {
                // Because Cached, Completed and Ended alias Done, they also complete the live
                // upload here. Failed encoding cancels the job instead.
                encodingSubscription = liveJob.EncodingStatus.Subscribe(status =>
                {
                    switch (status)
                    {
                        case MediaSyncJobState.Done:
                            transfer.CompleteLiveUpload();
                            Log.Information("Live asset {JobAssetId} is completed", job.AssetId);
                            break;

                        case MediaSyncJobState.Failed:
                            job.Cancel(true, "Encoding failed");
                            break;
                    }
                });
            }

            transfer.ProgressChanged += OnProgressUpdate;
            transfer.StatusChanged += OnStatusChanged;
            transfer.FileUploadCompleted += OnFileUploaded;
            transfer.Error += OnError;

            job.Transfer = transfer;

            // This check keeps a token canceled during upload creation from starting the transfer.
            token.ThrowIfCancellationRequested();

            transfer.Start();
            var cancellation = token.ToTask();
            // Waits for whichever comes first, the transfer's Completed task or the task from the
            // token.
            await Task.WhenAny(transfer.Completed, cancellation);
            // On cancellation the transfer is paused first, and then the next line throws so the
            // catch below resets telemetry to Unset.
            if (token.IsCancellationRequested)
            {
                transfer.Pause(false);
            }

            token.ThrowIfCancellationRequested();
            // Awaiting a faulted task rethrows its exception into the general catch, which logs
            // it, stores the message on the job and enriches the telemetry.
            if (transfer.Completed.IsFaulted)
            {
                await transfer.Completed; // just rethrow
            }

            telemetryActivity?.SetStatus(ActivityStatusCode.Ok);
        }
        catch (OperationCanceledException)
        {
            telemetryActivity?.SetStatus(ActivityStatusCode.Unset);
            throw;
        }
        catch (Exception err)
        {
            Log.Warning(err, "Asset {JobAssetId} upload error", job.AssetId);
            job.SetError(err.Message);

            telemetryActivity?.EnrichFromException(err, err.ToStringDemystified());

            throw;
        }
        finally
        {
            encodingSubscription?.Dispose();
            if (transfer is not null)
            {
                transfer.FileUploadCompleted -= OnFileUploaded;
                transfer.StatusChanged -= OnStatusChanged;
                transfer.ProgressChanged -= OnProgressUpdate;
                transfer.Error -= OnError;
                transfer.Dispose();
            }
        }
    }
#pragma warning restore CA1031

    protected virtual void OnProgressUpdate(ProgressChangedEventArgs args, UploadHyperMediaSyncJob job)
    {
        if (!args.Upload.IsLive)
        {
            // Progress never goes backwards: with the job at 60 and an event reporting 55, it
            // stays 60. Live uploads do not update it.
            job.Progress = Math.Max(job.Progress, args.ProgressPercent);
        }
    }

    /// <summary>
    /// This hook and the next two do nothing here, and subclasses can override them to react to
    /// transfer events.
    /// </summary>
    protected virtual void OnStatusChanged(StatusChangedEventArgs args, UploadHyperMediaSyncJob job)
    {
    }

    protected virtual void OnFileUploaded(FileUploadedCompletedEventArgs args, UploadHyperMediaSyncJob job)
    {
    }

    protected virtual void OnError(Exception err, UploadHyperMediaSyncJob job)
    {
    }

    /// <summary>
    /// Pauses any running transfer and detaches it from the job, returning an already completed
    /// task.
    /// </summary>
    protected override Task RevertInternal(UploadHyperMediaSyncJob job)
    {
        job.Transfer?.Pause(false);
        job.Transfer = null;
        return Task.FromResult(true);
    }
}
