/*
 * Mirrors an asset upload's progress to the Video Express API and to an optional local callback.
 * Events from IAssetUpload update per-file progress and a job snapshot held in memory. A periodic
 * loop sends the values that changed, each file's completion is sent once that file's completion
 * source is set, and the final job state is sent after the upload finishes and all file
 * completions have gone through. All API calls pass through one semaphore, so they never overlap.
 * Complete joins the three background tasks, and Dispose or a non-complete GetFinalUpdate cancels
 * them through the shared token source.
 */
using Polly;
using Serilog.Events;
using Pelberia.Asset.UploadService.Client;
using Pelberia.VideoExpress.Model.Interfaces;
using Pelberia.VideoExpress.Model.Models;
using Pelberia.VideoExpress.Services.Extensions;
using Pelberia.Video.Express.Client;
using Pelberia.Video.Express.Models;

namespace Pelberia.VideoExpress.Services;

public class UploadReporter : IDisposable
{
    private readonly UploadJob _job;
    private readonly IAssetUpload _assetUpload;
    private readonly IVideoExpressApiService _videoExpressApiService;
    private readonly Action<UploadProgressArgs>? _onUploadProgressUpdated;
    /// <summary>
    /// Keyed by DestinationRelativePath, the same key the file events carry, so an event for a path
    /// not in the definition throws KeyNotFoundException in its handler.
    /// </summary>
    private readonly Dictionary<string, FileStatus> _files;
    private readonly AsyncPolicy _finalFileRetryPolicy;
    private readonly AsyncPolicy _finalJobRetryPolicy;
    private readonly CancellationTokenSource _cts;
    /// <summary>
    /// One permit: a whole periodic pass, each completed-file update and the final job update each
    /// hold it in turn.
    /// </summary>
    private readonly SemaphoreSlim _apiSemaphore = new(1, 1);
    /// <summary>
    /// Replaced as a whole object rather than mutated, so readers that copy the reference get a
    /// consistent percent, bitrate and completed flag.
    /// </summary>
    private JobData _jobData;
    /// <summary>
    /// The last job snapshot the backend accepted; it starts at zero percent and zero bitrate, so
    /// the first periodic pass sends only once either has moved.
    /// </summary>
    private JobData _lastJobData;

    public Task Complete { get; }

    public UploadReporter(UploadJob job,
        IAssetUpload assetUpload,
        Action<UploadProgressArgs>? onUploadProgressUpdated,
        IConfigurationService configurationService,
        IVideoExpressApiService videoExpressApiService)
    {
        _job = job;
        _assetUpload = assetUpload;
        _onUploadProgressUpdated = onUploadProgressUpdated;
        _videoExpressApiService = videoExpressApiService;
        // Linked to the job's token, so cancelling the job also stops every background task here.
        _cts = CancellationTokenSource.CreateLinkedTokenSource(_job.CancellationTokenSource.Token);
        _jobData = new JobData();
        _lastJobData = new JobData();
        // Parsing the upload file id here means a destination path whose last segment is not a
        // number makes the constructor throw.
        _files = assetUpload.Definition.Files.ToDictionary(x=>x.DestinationRelativePath,
            x => new FileStatus
            {
                UploadFileId = GetUploadFileId(x.DestinationRelativePath)
            });
        
        // Both final policies log each failure through the job logger; the file one logs at Error
        // and the job one at Fatal.
        _finalFileRetryPolicy = AsyncRetryPolicies.RetryForeverPolicy(ex =>
        {
            _job.Log(LogEventLevel.Error,  "Failed to update completed upload file status", ex);
        });
        
        _finalJobRetryPolicy = AsyncRetryPolicies.RetryForeverPolicy(ex =>
        {
            _job.Log(LogEventLevel.Fatal,  "Failed to update completed upload job status", ex);

        });

        // The three tasks are started before the event handlers are attached; the file updates
        // only wait on completion sources, so no event can be missed.
        var fileCompletedUpdates = UpdateCompletedFiles(_cts.Token);
        var periodicUpdate = PeriodicUpdate(configurationService.UploadStatusUpdateInterval, fileCompletedUpdates, _cts.Token);
        var jobCompletedUpdates = UpdateCompletedJob(fileCompletedUpdates, _cts.Token);
        
        assetUpload.FileUploadProgressChanged += OnFileUploadProgressChanged;
        assetUpload.FileUploadCompleted += OnFileUploadCompleted;
        assetUpload.ProgressChanged += OnJobProgressChanges;
        assetUpload.UploadSpeedChanged += OnUploadSpeedChanged;

        // Faults or cancels if any part is cancelled, since cancelled completion sources and
        // ThrowIfCancellationRequested surface as exceptions here.
        Complete = Task.WhenAll(
            periodicUpdate,
            fileCompletedUpdates,
            jobCompletedUpdates);
    }

    public void Dispose()
    {
        _assetUpload.FileUploadProgressChanged -= OnFileUploadProgressChanged;
        _assetUpload.FileUploadCompleted -= OnFileUploadCompleted;
        _assetUpload.ProgressChanged -= OnJobProgressChanges;
        _assetUpload.UploadSpeedChanged -= OnUploadSpeedChanged;
        // Cancelling also runs the callback registered in UpdateCompletedFiles; calling
        // CancelFileCompletedTasks again is harmless because TrySetCanceled does nothing on a
        // source that is already set.
        _cts.Cancel();
        CancelFileCompletedTasks();
        _cts.Dispose();
    }

    /// <summary>
    /// The files not reported complete, as "{UploadJobID}_{UploadFileID}".
    /// </summary>
    public IEnumerable<string> GetFailedFileIDs()
        => _files.Values
            .Where(x => !x.Completed.Task.IsCompletedSuccessfully)
            .Select(x => $"{_job.UploadJobID}_{x.UploadFileId}")
            .ToList();

    /// <summary>
    /// The last report of the job: a completed job waits for the final updates to reach the
    /// backend; a failed one stops the updates and gives its last state to the local callback.
    /// </summary>
    public async Task GetFinalUpdate(UploadJobStatus status)
    {
        // Only a complete status waits for the backend; any other status skips the final API
        // updates entirely.
        if (status == UploadJobStatus.Complete)
        {
            await Complete;
            return;
        }

        _cts.Cancel();
        SetJobData();
        RaiseUploadProgressUpdated();
    }

    /// <summary>
    /// Ends every file wait that is still pending, so UpdateCompletedFiles can finish; files
    /// already completed keep their result.
    /// </summary>
    private void CancelFileCompletedTasks()
    {
        foreach (var item in _files.Values)
        {
            item.Completed.TrySetCanceled();
        }
    }

    private async Task PeriodicUpdate(TimeSpan interval, Task fileCompletedUpdates, CancellationToken cancellationToken)
    {
        try
        {
            while (true)
            {
                var delay = Task.Delay(interval, cancellationToken);
                
                // Waking on the file task as well as the delay lets the loop stop as soon as every
                // completion has been sent, without waiting out the interval.
                await Task.WhenAny(delay, fileCompletedUpdates);
                
                // Cancelling the token makes the delay end at once, and this check returns quietly
                // instead of running one more pass.
                if (fileCompletedUpdates.IsCompleted || cancellationToken.IsCancellationRequested)
                    return;

                await ApiAccess(async token => await PeriodicUpdate(token), cancellationToken);
            }
        }
        catch (OperationCanceledException) when (cancellationToken.IsCancellationRequested)
        {
            // Cancellation requested
        }
    }

    private async Task PeriodicUpdate(CancellationToken cancellationToken)
    {
        // Copied once so the check, the send and the record in _lastJobData all use the same
        // snapshot even if an event replaces _jobData meanwhile.
        var jobData = _jobData;

        // A completed snapshot is never sent from here; the final job update in UpdateCompletedJob
        // handles it.
        var updateJob = ShouldUpdateJob(jobData);
        if (updateJob)
            updateJob = await TryUpdateJobProgress(jobData, cancellationToken);
        
        if (updateJob)
            _lastJobData = jobData;

        foreach (var fileUpdate in _files.Values)
        {
            if (cancellationToken.IsCancellationRequested)
                return;
            
            var progress = fileUpdate.Progress;
            // Files at 100 are left to UpdateCompletedFile. Value equality on the struct compares
            // bytes and percent, so a file still at the default (0, 0) sends nothing.
            var updateFile = progress.Percent < 100 && !progress.Equals(fileUpdate.LastProgress);
            
            if (updateFile)
                updateFile = await TryUpdateFileProgress(fileUpdate.UploadFileId, progress, cancellationToken);
       
            // LastProgress moves only after a successful send, so a failed update is tried again
            // on the next pass.
            if (updateFile) 
                fileUpdate.LastProgress = progress;
        }
    }
    
    private async Task<bool> TryUpdateJobProgress(JobData jobData, CancellationToken cancellationToken)
    {
        try
        {
            await UpdateJob(jobData, cancellationToken);
            return true;
        }
        catch (OperationCanceledException) when (cancellationToken.IsCancellationRequested)
        {
            // Ignore cancellation
        }
        catch(Exception ex)
        {
            _job.Log(LogEventLevel.Error, "Failed to update job status", ex);
        }

        return false;
    }
    
    private async Task<bool> TryUpdateFileProgress(uint uploadFileId, FileProgress progress, CancellationToken cancellationToken)
    {
        try
        {
            await UpdateFile(uploadFileId, progress, false, cancellationToken);
            return true;
        }
        catch (OperationCanceledException) when (cancellationToken.IsCancellationRequested)
        {
            // Ignore cancellation
        }
        catch(Exception ex)
        {
            _job.Log(LogEventLevel.Error, "Failed to update file status", ex);
        }

        return false;
    }

    private void SetJobData()
    {
        // Percent is capped at 99 until the upload reports completion, so 100 is seen only with
        // Completed true; for example ProgressPercent 100 before IsCompleted gives 99.
        var percent = _assetUpload.IsCompleted ? 100 : Math.Min(_assetUpload.ProgressPercent, 99);
        _jobData = new JobData
        {
            Percent = percent,
            // Use session speed when reporting results at the end of upload session
            // This will be the best estimate as the actual upload time including retries included
            Bitrate =  _assetUpload.IsCompleted ? _assetUpload.SessionUploadSpeedMbps : _assetUpload.UploadSpeedMbps,
            Completed = _assetUpload.IsCompleted,
        };
    }

    private void RaiseUploadProgressUpdated()
    {
        var jobData = _jobData;
        var data = new UploadProgressArgs
        {
            UploadJobID = _job.UploadJobID,
            GameID = _job.GameID,
            Mbps = jobData.Bitrate,
            Percent = jobData.Percent,
            Complete = jobData.Completed
        };
        _onUploadProgressUpdated?.Invoke(data);
    }

    private void OnUploadSpeedChanged(UploadSpeedChangedEventArgs arg)
    {
        SetJobData();
        RaiseUploadProgressUpdated();
    }

    private void OnJobProgressChanges(ProgressChangedEventArgs arg)
    {
        SetJobData();
        RaiseUploadProgressUpdated();
    }

    private void OnFileUploadProgressChanged(FileUploadProgressChangedEventArgs arg)
    {
        // Capped at 99 for the same reason as the job percent: only the completion event sets 100.
        _files[arg.DestinationRelativePath].Progress =
            new FileProgress(arg.UploadedBytes, Math.Min(arg.ProgressPercent, 99));
    }

    private void OnFileUploadCompleted(FileUploadedCompletedEventArgs arg)
    {
        var fileStatus = _files[arg.DestinationRelativePath];
        // Uses the file length as the uploaded byte count, so the final ActualSize sent is the
        // full size.
        fileStatus.Progress = new FileProgress(arg.Length, 100);
        fileStatus.Completed.TrySetResult(true);
    }

    private Task UpdateJob(JobData jobData, CancellationToken cancellationToken)
    {
        var update = new UpdateUpload
        {
            Percent = (uint) jobData.Percent,
            Complete = jobData.Completed,
            Bitrate = jobData.Bitrate
        };

        return _videoExpressApiService.UpdateUpload((uint) _job.UploadJobID, update, cancellationToken);
    }
    
    private async Task<bool> UpdateFile(uint uploadFileId, FileProgress progress, bool complete, CancellationToken cancellationToken)
    {
        var update = new UpdateUploadFile
        {
            Percent = (uint) progress.Percent,
            Complete = complete,
            ActualSize = (ulong) progress.UploadedBytes
        };

        // Returns true only when the call did not throw; callers read a failure from the
        // exception.
        await _videoExpressApiService.UpdateUploadFile((uint) _job.UploadJobID, uploadFileId, update, cancellationToken);
        return true;
    }

    private async Task UpdateCompletedFiles(CancellationToken cancellationToken)
    {
        // The registration is released when all file updates end, so later cancellation no longer
        // touches the sources.
        using var _ = cancellationToken.Register(CancelFileCompletedTasks);

        await Task.WhenAll(_files.Values.Select(x => 
            UpdateCompletedFile(x, cancellationToken)));
    }

    private async Task UpdateCompletedFile(FileStatus fileStatus, CancellationToken cancellationToken)
    {
        // Throws TaskCanceledException when the source was cancelled, so a cancelled file never
        // sends its completion.
        await fileStatus.Completed.Task;
        
        // The retry runs inside the semaphore, so while one file is retrying, the other API calls
        // wait behind it.
        await ApiAccess(token =>
            _finalFileRetryPolicy.ExecuteAsync(ct =>
                UpdateFile(fileStatus.UploadFileId, fileStatus.Progress, true, ct), token),
            cancellationToken);
    }

    private async Task UpdateCompletedJob(Task fileCompletedUpdates, CancellationToken cancellationToken)
    {
        // Wait for either the asset upload to complete of the cancellation to be requested
        var cancellation = new TaskCompletionSource<bool>(TaskCreationOptions.RunContinuationsAsynchronously);
        // A completion source stands in for the token because Task.WhenAny has no overload that
        // takes a cancellation token.
        using var _ = cancellationToken.Register(() =>
            cancellation.TrySetResult(true));

        await Task.WhenAny(_assetUpload.Completed, cancellation.Task);
        // Turns a cancellation wake-up into an exception so nothing below runs; only a real upload
        // completion goes on to the final update.
        cancellationToken.ThrowIfCancellationRequested();
        
        // Use the actual asset upload completed progress percent and speed when all progress events received
        // to ensure we don't get ugly decimals and a more accurate bit rate from the knife server's POV.
        SetJobData();
        
        // Update all complete file statuses completed
        await fileCompletedUpdates;

        // Task complete!
        await ApiAccess(token =>
            _finalJobRetryPolicy.ExecuteAsync(ct =>
            UpdateJob(_jobData, ct), token), cancellationToken);

        // Raised only after the backend accepted the final job update, so the callback's Complete
        // report never comes before the API record.
        RaiseUploadProgressUpdated();
    }
    
    private bool ShouldUpdateJob(JobData jobData)
    {
        // Example: last sent 40% at 5.00 Mbps; 40% at 5.08 is not sent (difference 0.08), while
        // 40% at 5.2 or 41% at any speed is.
        return !jobData.Completed 
               && (jobData.Percent != _lastJobData.Percent || Math.Abs(jobData.Bitrate - _lastJobData.Bitrate) > 0.1);
    }
    
    private async Task ApiAccess(Func<CancellationToken, Task> action, CancellationToken cancellationToken)
    {
        // Ensure only one update at a time but allow parallelism on file events.
        await _apiSemaphore.WaitAsync(cancellationToken);
        try
        {
            // The same token is passed on, so cancellation both stops the wait for the permit and
            // reaches the API call.
            await action.Invoke(cancellationToken);
        }
        finally
        {
            _apiSemaphore.Release();
        }
    }

    /// <summary>
    /// Takes the text after the last '/', so "a/b/123" gives 123; a path with no '/' is parsed
    /// whole, because LastIndexOf returns -1.
    /// </summary>
    private static uint GetUploadFileId(string destinationRelativePath)
    {
        // Hack. The destination file paths are the upload file id for Video Express.
        return uint.Parse(destinationRelativePath[(destinationRelativePath.LastIndexOf('/')+1)..]);
    }

    /// <summary>
    /// A readonly struct so that a snapshot read from FileStatus cannot change while it is being
    /// sent or compared.
    /// </summary>
    private readonly struct FileProgress
    {
        public FileProgress(long uploadedBytes, int percent)
        {
            UploadedBytes = uploadedBytes;
            Percent = percent;
        }

        public long UploadedBytes { get; }

        public int Percent { get; }
    }

    private class FileStatus
    {
        public uint UploadFileId { get; set; }
        
        public FileProgress Progress { get; set; }

        public FileProgress LastProgress { get; set; }
        
        /// <summary>
        /// Set once, either with a result by the completion event or cancelled through
        /// CancelFileCompletedTasks; GetFailedFileIDs treats anything but a successful result as
        /// failed.
        /// </summary>
        public TaskCompletionSource<bool> Completed { get; } = new();
    }

    private class JobData
    {
        public int Percent { get; init; }

        public double Bitrate { get; init; }

        public bool Completed { get; init; }
    }
}
