/*
 * Runs one asset upload. It builds a priority-sorted queue of per-file uploads from the
 * definition's files and directories, using polling watchers for live directories, and callers
 * repeatedly call TryAdvance to push the work forward. A status machine guarded by _statusLock
 * moves the upload between Paused, Started, Stopped, Cancelled, Completed, Failed and Disposed,
 * and the Completed task carries the outcome. Start must run before TryAdvance does anything,
 * because it fills the queue. A restored upload first syncs with server state; once a non-live
 * queue drains, the server is told to complete the upload.
 */
using Microsoft.Extensions.Logging;
using Refit;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using Pelberia.Asset.UploadService.Client.Internal.Utils;
using V3Models = Pelberia.Asset.UploadService.Models.V3;

namespace Pelberia.Asset.UploadService.Client.Internal;

/// <summary>
/// Three locks split the state: _statusLock for status transitions, _filesLock for _files,
/// _fileQueue and the watchers, and _countersLock for the byte totals. Dispose, Stop and Fail take
/// _filesLock inside _statusLock through DisposeFiles, so that is the nesting order.
/// </summary>
internal sealed class AssetUpload : IInternalAssetUpload, IDisposable
{
    /// <summary>
    /// Maps a source filename to its newest FileUpload. When a content-locked file is added again,
    /// Add puts a new version here, and the older one stays in the queue.
    /// </summary>
    private readonly Dictionary<string, FileUpload> _files = new Dictionary<string, FileUpload>();
    /// <summary>
    /// Kept sorted by FileUploadPriorityComparer through binary-search insertion. Entries leave
    /// when they complete, when they are removed from disk while still Queued, or when all files
    /// are disposed.
    /// </summary>
    private readonly List<FileUpload> _fileQueue = new List<FileUpload>();

    private readonly List<IFileWatcher> _fileWatchers = new List<IFileWatcher>();
    private readonly IUploadService _uploadService;
    private readonly IAmazonS3Service _s3;
    private readonly ILogger _logger;
    private readonly UploadSpeedTracker _speedTracker;

    private readonly object _statusLock = new object();
    private readonly object _filesLock = new object();
    private readonly object _countersLock = new object();

    /// <summary>
    /// Taken only with TryLock, so restore and completion never overlap. A caller that loses the
    /// race gets false rather than waiting.
    /// </summary>
    private readonly SlimLock _advanceLock = new SlimLock(false);
    /// <summary>
    /// Stop, completion and a cancelled restore use Set* methods, which throw if the task has
    /// already finished. Fail and Dispose use TrySet* methods, so they are harmless after any
    /// outcome.
    /// </summary>
    private readonly TaskCompletionSource<bool> _completed = new TaskCompletionSource<bool>();

    /// <summary>
    /// Replaced by TryRestartCancellation after a cancellation. _cancellationToken caches the
    /// current token that TryAdvance links to.
    /// </summary>
    private CancellationTokenSource _cancellation;
    private CancellationToken _cancellationToken;

    private AssetUploadStatus _status;

    private bool _initialized;
    /// <summary>
    /// Stays true until TryRestore succeeds, so a failed restore is retried on the next advance.
    /// </summary>
    private bool _restore;
    /// <summary>
    /// Set when the server reports the upload as finished. It is then passed to every file's
    /// TryAdvance.
    /// </summary>
    private bool _restoreOnly;
    /// <summary>
    /// Once set, Add ignores new files, and errors thrown in TryAdvance are treated as no progress
    /// instead of being rethrown.
    /// </summary>
    private bool _filesDisposed;
    /// <summary>
    /// Latched once the queue is empty while the upload is not live, so every later advance retries
    /// completion until it succeeds.
    /// </summary>
    private bool _complete;

    public event Action<StatusChangedEventArgs>? StatusChanged;
    public event Action<ProgressChangedEventArgs>? ProgressChanged;
    public event Action<FileAddedEventArgs>? FileAdded;
    public event Action<FileUploadStartedEventArgs>? FileUploadStarted;
    public event Action<FileUploadProgressChangedEventArgs>? FileUploadProgressChanged;
    public event Action<FileUploadedCompletedEventArgs>? FileUploadCompleted;
    public event Action<UploadSpeedChangedEventArgs>? UploadSpeedChanged;
    public event Action<Exception>? Error;

    public string Id => Definition.UploadId;
    public AssetUploadDefinition Definition { get; private set; }
    public IInternalUploadManager UploadManager { get; }
    public UploadManagerOptions Options => UploadManager.Options;
    public IUploadStrategy UploadStrategy { get; }

    public bool IsPaused => Status == AssetUploadStatus.Paused;
    public bool IsStarted => Status == AssetUploadStatus.Started;
    public bool IsStopped => Status == AssetUploadStatus.Stopped;
    public bool IsCompleted => Status == AssetUploadStatus.Completed;
    public bool IsCancelled => Status == AssetUploadStatus.Cancelled;
    public bool IsDisposed => Status == AssetUploadStatus.Disposed;

    public AssetUploadStatus Status
    {
        get => _status;
        private set
        {
            // Assigning the current value raises no event and writes no log.
            if (value == _status)
                return;

            // The args are built before the field changes so they can carry the old status.
            var args = new StatusChangedEventArgs(this, value, _status);
            _status = value;

            _logger.LogInformation(
                "Upload {UploadId}: status changed from {OldStatus} to {NewStatus}",
                Id, args.OldStatus, args.NewStatus);

            // Every assignment to Status in this class happens while _statusLock is held, so
            // StatusChanged handlers run inside that lock.
            SafeInvoke(StatusChanged, args, nameof(StatusChanged));
        }
    }

    public bool IsLive { get; private set; }

    public Task Completed => _completed.Task;

    public long TotalBytes { get; private set; }
    public long UploadedBytes { get; private set; }
    /// <summary>
    /// Gives a fraction from 0 to 1, for example 250 uploaded of 1000 gives 0.25. A zero total
    /// yields 0 instead of dividing by zero.
    /// </summary>
    public double Progress => TotalBytes > 0 ? (double)UploadedBytes / TotalBytes : 0;
    /// <summary>
    /// Flooring keeps 0.999 at 99 rather than rounding up to 100.
    /// </summary>
    public int ProgressPercent => (int)Math.Floor(Progress * 100);
    public double UploadSpeedMbps { get; private set; }
    public double SessionUploadSpeedMbps { get; private set; }

    public int FileQueueCount
    {
        get
        {
            lock (_filesLock)
                return _fileQueue.Count;
        }
    }

    /// <summary>
    /// Used as the object name in ObjectDisposedException messages.
    /// </summary>
    private string ObjectName => GetType().FullName + ":" + Id;

    public AssetUpload(
        AssetUploadDefinition uploadDefinition,
        bool restore,
        IUploadStrategy uploadStrategy,
        IInternalUploadManager uploadManager,
        IUploadService uploadService,
        IAmazonS3Service s3,
        ILogger logger)
    {
        Definition = uploadDefinition;
        _restore = restore;
        UploadManager = uploadManager;
        UploadStrategy = uploadStrategy;
        _uploadService = uploadService;
        _s3 = s3;
        _logger = logger;

        _cancellation = new CancellationTokenSource();
        _cancellationToken = _cancellation.Token;

        _speedTracker = new UploadSpeedTracker(
            uploadManager.Options.UploadSpeedTrackingInterval,
            uploadManager.Options.UploadSpeedUpdateInterval,
            OnUploadSpeedUpdated);

        // An explicit flag wins: the upload is live only if IsLive is true and IsLiveCompleted is
        // not true. For example, IsLive=true with IsLiveCompleted=null gives live, and with
        // IsLiveCompleted=true gives not live. Without the flag, any live directory makes the
        // whole upload live.
        if (uploadDefinition.IsLive.HasValue)
            IsLive = uploadDefinition.IsLive.Value && uploadDefinition.IsLiveCompleted != true;
        else
            IsLive = uploadDefinition.Directories.Any(d => d.IsLive);
    }

    /// <summary>
    /// Can be called more than once. It releases files and watchers, cancels in-flight work, and
    /// faults Completed with ObjectDisposedException unless Completed has already finished.
    /// </summary>
    public void Dispose()
    {
        lock (_statusLock)
        {
            if (Status == AssetUploadStatus.Disposed)
                return;

            DisposeFiles();
            _cancellation.Cancel();
            _cancellation.Dispose();
            _speedTracker.Stop();
            _speedTracker.Dispose();

            Status = AssetUploadStatus.Disposed;

            _completed.TrySetException(new ObjectDisposedException(ObjectName));
            _ = _completed.Task.Exception; // Suppress unobserved task exception
        }
    }

    /// <summary>
    /// Only valid from Paused, and calling it while Started does nothing. The first call builds the
    /// file queue; if that fails, Fail marks the upload Failed and Start returns without throwing.
    /// </summary>
    public void Start()
    {
        lock (_statusLock)
        {
            EnsureNotDisposed();

            if (Status == AssetUploadStatus.Started)
                return;

            if (Status != AssetUploadStatus.Paused)
                throw new InvalidOperationException($"Upload is in state {Status}");

            if (!TryInitialize())
                return;

            // A Pause with cancelInProgressTasks leaves the source cancelled, so a fresh one is
            // needed or new advances would be cancelled at once.
            TryRestartCancellation();
            _speedTracker.Start();
            Status = AssetUploadStatus.Started;
        }
    }

    public void Pause(bool cancelInProgressTasks = false)
    {
        lock (_statusLock)
        {
            EnsureNotDisposed();

            // Cancellation is requested before the status is checked, so in-flight work is
            // cancelled even when the call then returns early or throws.
            if (cancelInProgressTasks && !_cancellation.IsCancellationRequested)
                _cancellation.Cancel();

            switch (Status)
            {
                case AssetUploadStatus.Paused:
                    return;
                case AssetUploadStatus.Started:
                    _speedTracker.Stop();
                    Status = AssetUploadStatus.Paused;
                    break;
                default:
                    throw new InvalidOperationException($"Upload is in state {Status}");
            }
        }
    }

    /// <summary>
    /// Moves the upload to a terminal state: it releases files and watchers and cancels the
    /// Completed task. A second call while Stopped does nothing.
    /// </summary>
    public void Stop()
    {
        lock (_statusLock)
        {
            EnsureNotDisposed();

            if (Status == AssetUploadStatus.Stopped)
                return;

            if (Status != AssetUploadStatus.Paused && Status != AssetUploadStatus.Started)
                throw new InvalidOperationException($"Upload is in state {Status}");

            _cancellation.Cancel();
            _speedTracker.Stop();
            DisposeFiles();

            Status = AssetUploadStatus.Stopped;
            // SetCanceled would throw if the task was already completed. Stop is only reached from
            // Paused (the state before the first start) or Started, where the task is still pending.
            _completed.SetCanceled();
        }
    }

    /// <summary>
    /// Stops locally first, then tells the server. The status becomes Cancelled only after the
    /// server call returns. If that call throws, the upload stays Stopped. If the upload was
    /// already Stopped, the server call is still made.
    /// </summary>
    public async Task Cancel(CancellationToken cancellationToken)
    {
        lock (_statusLock)
        {
            EnsureNotDisposed();

            if (Status == AssetUploadStatus.Cancelled)
                return;

            // Stop takes the same lock again, which C# monitors allow on the same thread. Stop
            // throws unless the status is Paused, Started or Stopped, so a failed or completed upload cannot
            // be cancelled here.
            Stop();
        }

        await _uploadService.CancelUpload(Id, cancellationToken);

        lock (_statusLock)
        {
            // A Dispose that runs while the server call is awaited makes this throw instead of
            // overwriting Disposed.
            EnsureNotDisposed();
            Status = AssetUploadStatus.Cancelled;
        }
    }

    /// <summary>
    /// IsLive is checked again inside the lock so two concurrent calls complete the watchers only
    /// once. The rewritten definition has IsLive and IsLiveCompleted both true, which the
    /// constructor reads as not live when it is restored.
    /// </summary>
    public void CompleteLiveUpload()
    {
        if (!IsLive)
            return;

        lock (_statusLock)
        {
            if (!IsLive)
                return;

            foreach (var fileWatcher in _fileWatchers)
                fileWatcher.Complete();

            IsLive = false;
            Definition = Definition with { IsLive = true, IsLiveCompleted = true };

            if (Options.SaveUploadDefinitions)
                UploadManager.SaveUploadDefinition(Definition);

            _logger.LogInformation("Upload {UploadId}: Live upload completed", Id);
        }
    }

    /// <summary>
    /// Performs at most one step of work: a restore, a completion, or one file advance. It returns
    /// true when a file advanced or completion ran. It returns false when the upload is not
    /// started, another step holds _advanceLock, nothing can advance, or cancellation occurred.
    /// </summary>
    public async Task<bool> TryAdvance(CancellationToken cancellationToken)
    {
        if (!IsStarted)
            return false;

        // The linked source lets either the upload's own cancellation or the caller's token stop
        // this step.
        var cts = CancellationTokenSource.CreateLinkedTokenSource(_cancellationToken, cancellationToken);

        try
        {
            // The parameter is reassigned so that the catch filter below sees the linked token.
            cancellationToken = cts.Token;

            // Nothing else proceeds until the restore has succeeded.
            if (_restore && !await TryRestore(cancellationToken))
                return false;

            if (!IsLive)
            {
                if (!_complete)
                {
                    lock (_filesLock)
                    {
                        // DisposeFiles also empties the queue, so _filesDisposed is checked to
                        // avoid treating a stopped or failed upload as finished.
                        if (_fileQueue.Count == 0 && !_filesDisposed)
                        {
                            _complete = true;
                        }
                    }
                }

                if (_complete)
                    return await TryCompleteUpload(cancellationToken);
            }

            // Walks from the last element of the sorted queue toward the first, and the first file
            // whose TryAdvance returns true ends the call. _filesLock is released during the
            // await, so the bounds are checked again on each pass.
            for (var i = 0; ; i++)
            {
                FileUpload file;

                lock (_filesLock)
                {
                    if (i >= _fileQueue.Count)
                        return false;

                    file = _fileQueue[_fileQueue.Count - 1 - i];
                }

                if (await file.TryAdvance(_restoreOnly, cancellationToken))
                    return true;
            }
        }
        catch (Exception) when (_filesDisposed || cancellationToken.IsCancellationRequested)
        {
            // After files are disposed or cancellation is requested, any error simply means
            // nothing advanced.
            return false;
        }
        catch (Exception error)
        {
            // Only UploadFailedException fails the whole upload. Other errors are reported through
            // Error and rethrown, and the status is left unchanged.
            if (error is UploadFailedException)
                Fail(error);

            SafeInvoke(Error, error, nameof(Error));
            throw;
        }
        finally
        {
            cts.Dispose();
        }
    }

    /// <summary>
    /// Runs its body successfully at most once. An exception from any file or directory fails the
    /// upload, and Fail disposes whatever had been added so far.
    /// </summary>
    private bool TryInitialize()
    {
        if (_initialized)
            return true;

        try
        {
            foreach (var file in Definition.Files)
                AddFile(file);

            foreach (var directory in Definition.Directories)
                AddDirectory(directory);

            _initialized = true;
            return true;
        }
        catch (Exception error)
        {
            Fail(error);
            return false;
        }
    }

    /// <summary>
    /// Does nothing after Dispose. TrySetException tolerates a Completed task that has already
    /// finished.
    /// </summary>
    private void Fail(Exception error)
    {
        lock (_statusLock)
        {
            if (_status == AssetUploadStatus.Disposed)
                return;

            DisposeFiles();
            Status = AssetUploadStatus.Failed;
            _speedTracker.Stop();
            _completed.TrySetException(error);
        }
    }

    private void AddFile(FileUploadDefinition file)
    {
        Add(file.SourceFilename, file.DestinationRelativePath, directory: null);
    }

    private void AddDirectory(DirectoryUploadDefinition directory)
    {
        _logger.LogDebug("Upload {UploadId}: Add directory '{SourceFilename}', IsLive={IsLive}",
            Id, directory.SourcePath, directory.IsLive);

        // For a live directory, the watcher's Created and Changed events route to Add, and Deleted
        // routes to OnFileRemoved.
        if (directory.IsLive)
        {
            var fileWatcher = new PollingFileWatcher(
                directory.SourcePath,
                directory.SearchPattern,
                directory.SearchOption,
                Options.PollingFileWatcherPeriod,
                _logger);

            fileWatcher.Created += file => Add(file, GetDestinationRelativePath(file, directory), directory);
            fileWatcher.Changed += file => Add(file, GetDestinationRelativePath(file, directory), directory);
            fileWatcher.Deleted += OnFileRemoved;

            _fileWatchers.Add(fileWatcher);

            fileWatcher.Start();
        }
        else
        {
            // A missing non-live directory adds no files and raises no error.
            if (!Directory.Exists(directory.SourcePath))
                return;

            var files = Directory.EnumerateFiles(
                directory.SourcePath, directory.SearchPattern, directory.SearchOption);

            foreach (var file in files)
            {
                var destinationRelativeFilePath = GetDestinationRelativePath(file, directory);
                Add(file, destinationRelativeFilePath, directory);
            }
        }
    }

    /// <summary>
    /// Returns true once the server call succeeds, even if a pause, stop or failure kept the status
    /// from becoming Completed. On error it logs, raises Error and returns false, and because
    /// _complete stays set, the next advance retries.
    /// </summary>
    private async Task<bool> TryCompleteUpload(CancellationToken cancellationToken)
    {
        if (!_advanceLock.TryLock())
            return false;

        try
        {
            _logger.LogInformation("Completing upload {UploadId}", Id);
            await _uploadService.CompleteUpload(Id, cancellationToken);
            _logger.LogInformation("Completed upload {UploadId}", Id);

            lock (_statusLock)
            {
                // Only Paused or Started become Completed; a pause, stop or failure that happened
                // while the server call was in flight keeps its status.
                if (Status is AssetUploadStatus.Paused or AssetUploadStatus.Started)
                {
                    Status = AssetUploadStatus.Completed;

                    _speedTracker.Stop();

                    _completed.SetResult(true);

                    DisposeFiles();
                }
            }

            return true;
        }
        catch (Exception error)
        {
            _logger.LogError("Failed to complete upload {UploadId}", Id);

            SafeInvoke(Error, error, nameof(Error));

            return false;
        }
        finally
        {
            _advanceLock.Unlock();
        }
    }

    /// <summary>
    /// _restore is checked again after taking the lock because another caller may have finished the
    /// restore since TryAdvance checked it. A server 404 fails the upload. An unexpected status
    /// throws a plain Exception, which TryAdvance reports and rethrows without failing the upload.
    /// </summary>
    private async ValueTask<bool> TryRestore(CancellationToken cancellationToken)
    {
        if (!_advanceLock.TryLock())
            return false;

        try
        {
            if (!_restore)
                return true;

            _logger.LogInformation("Restoring upload {UploadId}", Id);
            var upload = await _uploadService.GetUpload(Id, cancellationToken);
            _logger.LogInformation("Restored upload {UploadId} status is {UploadStatus}", Id, upload.Status);

            if (upload.Status == V3Models.UploadStatus.InProgress)
                RestoreInProgressUpload(upload);
            else if (upload.Status == V3Models.UploadStatus.Canceled)
                RestoreCanceledUpload();
            else if (upload.Status == V3Models.UploadStatus.Finished)
                RestoreFinished(upload);
            else
                throw new Exception($"Restored upload {Id} has unexpected status {upload.Status}");

            _restore = false;

            return true;
        }
        catch (ApiException error) when (error.StatusCode == HttpStatusCode.NotFound)
        {
            Fail(new UploadFailedException($"Restored upload {Id} was not found on the server", error));
            return false;
        }
        finally
        {
            _advanceLock.Unlock();
        }
    }

    /// <summary>
    /// The server already has everything, so files are matched as for an in-progress upload, but
    /// _restoreOnly tells each file only to restore.
    /// </summary>
    private void RestoreFinished(V3Models.Upload upload)
    {
        _restoreOnly = true;
        RestoreInProgressUpload(upload);
    }

    /// <summary>
    /// Mirrors a cancellation made elsewhere on the server: the upload becomes Cancelled and
    /// Completed is cancelled, unless it is already Cancelled or Disposed.
    /// </summary>
    private void RestoreCanceledUpload()
    {
        lock (_statusLock)
        {
            if (Status == AssetUploadStatus.Cancelled || Status == AssetUploadStatus.Disposed)
                return;

            Status = AssetUploadStatus.Cancelled;

            _speedTracker.Stop();
            _completed.SetCanceled();
        }
    }

    /// <summary>
    /// Groups server files by path. The newest entry in each group is attached to the queued file
    /// with the same destination path. Every other entry is counted as already-uploaded bytes,
    /// which are added to both the total and the uploaded count. For example, a.txt with ids 7 and
    /// 3 attaches id 7, and a finished id 3 of length 100 adds 100.
    /// </summary>
    private void RestoreInProgressUpload(V3Models.Upload upload)
    {
        if (upload.Files == null)
            return;

        var restoredBytes = 0L;

        foreach (var filesGroup in upload.Files.GroupBy(f => f.RelativeFilePath))
        {
            var lastVersion = true;

            // Sorting by Id descending makes the first entry the latest version. When that entry
            // has no matching queued file, it falls through and is counted too.
            foreach (var uploadFile in filesGroup.OrderByDescending(f => f.Id))
            {
                if (lastVersion)
                {
                    lastVersion = false;

                    FileUpload? file;

                    lock (_filesLock)
                    {
                        file = _fileQueue.FirstOrDefault(f => f.DestinationRelativePath == uploadFile.RelativeFilePath);
                    }

                    if (file != null)
                    {
                        file.RestoredUploadFile = uploadFile;
                        continue;
                    }
                }

                if (uploadFile.Status == V3Models.UploadStatus.Finished)
                {
                    // A finished file counts its whole length. An unfinished one counts only its
                    // finished parts, so parts of 40 and 60 plus one pending part add 100.
                    restoredBytes += uploadFile.Length;
                }
                else if (uploadFile.Parts != null)
                {
                    restoredBytes += uploadFile.Parts
                        .Where(part => part.Status == V3Models.UploadStatus.Finished)
                        .Sum(part => part.Length);
                }
            }
        }

        AddPreviousFileVersionBytes(restoredBytes);
    }

    /// <summary>
    /// Returns false only if some listed file is tracked and not Finished. Names that are not
    /// tracked count as satisfied, so an empty list returns true.
    /// </summary>
    public bool CheckDependencies(IReadOnlyList<string> files)
    {
        lock (_filesLock)
        {
            for (var i = files.Count - 1; i >= 0; i--)
            {
                var filename = files[i];

                if (_files.TryGetValue(filename, out var file) && file.State != UploadState.Finished)
                    return false;
            }
        }

        return true;
    }

    /// <summary>
    /// A tracked file whose content is not locked only has its length refreshed, with no event. A
    /// locked one gets a new FileUpload version that links to it as previousUpload. A negative
    /// priority means the file is skipped.
    /// </summary>
    private void Add(string sourceFilename, string destinationRelativePath, DirectoryUploadDefinition? directory)
    {
        var changed = false;

        lock (_filesLock)
        {
            if (_filesDisposed)
                return;

            if (_files.TryGetValue(sourceFilename, out var file) && !file.IsFileContentLocked)
            {
                _logger.LogDebug("Upload {UploadId}: File modified '{SourceFilename}'", Id, sourceFilename);
                file.TryUpdateLength();
                return;
            }

            var priority = UploadStrategy.GetPriority(sourceFilename);
            if (priority < 0)
            {
                _logger.LogDebug("Upload {UploadId}: File skipped '{SourceFilename}'", Id, sourceFilename);
                return;
            }

            file = new FileUpload(
                sourceFilename,
                destinationRelativePath,
                priority,
                directory,
                previousUpload: file,
                upload: this,
                UploadStrategy,
                _uploadService,
                _s3,
                _logger);

            file.TryUpdateLength();

            _files[sourceFilename] = file;

            // BinarySearch returns the complement of the insertion point when no equal element
            // exists. For example, an insertion point of 3 comes back as -4, and ~(-4) gives 3. A
            // match returns a non-negative index, which ~ turns negative, so the comparer must
            // never rank two queued files as equal.
            var index = ~_fileQueue.BinarySearch(file, FileUploadPriorityComparer.Default);
            if (index < 0)
                throw new Exception("Unexpected insert index into file queue");

            _fileQueue.Insert(index, file);

            changed = true;
        }

        // FileAdded is raised after _filesLock is released, so handlers do not run inside that
        // lock.
        if (changed)
        {
            _logger.LogDebug("Upload {UploadId}: File added '{SourceFilename}'", Id, sourceFilename);

            var args = new FileAddedEventArgs(this, sourceFilename, destinationRelativePath);
            SafeInvoke(FileAdded, args, nameof(FileAdded));
        }
    }

    /// <summary>
    /// Only files still Queued are dropped; files that have started keep uploading. RemoveAll
    /// spares content-locked entries, so an older locked version with the same source stays queued.
    /// </summary>
    private void OnFileRemoved(string sourceFilename)
    {
        lock (_filesLock)
        {
            if (_files.TryGetValue(sourceFilename, out var file))
            {
                if (file.State == UploadState.Queued)
                {
                    _files.Remove(sourceFilename);
                    _fileQueue.RemoveAll(f => !f.IsFileContentLocked && f.SourceFilename == sourceFilename);
                    file.Dispose();

                    _logger.LogDebug("Upload {UploadId}: File removed '{SourceFilename}'", Id, sourceFilename);
                }
            }
        }
    }

    public void OnFileUploadStarted(FileUpload file)
    {
        _logger.LogDebug("Upload {UploadId}: '{SourceFilename}' upload started", Id, file.SourceFilename);

        var args = new FileUploadStartedEventArgs(
            this,
            file.UploadFileId,
            file.SourceFilename,
            file.DestinationRelativePath,
            file.Length);

        SafeInvoke(FileUploadStarted, args, nameof(FileUploadStarted));
    }

    public void OnFileUploadProgressChanged(FileUpload file)
    {
        var args = new FileUploadProgressChangedEventArgs(
            this,
            file.UploadFileId,
            file.SourceFilename,
            file.DestinationRelativePath,
            file.Length,
            file.RestoredUploadBytes,
            file.UploadedBytes);

        SafeInvoke(FileUploadProgressChanged, args, nameof(FileUploadProgressChanged));
    }

    public void OnFileUploadCompleted(FileUpload file)
    {
        _logger.LogDebug("Upload {UploadId}/{UploadFileId}: '{SourceFilename}' upload completed",
            Id, file.UploadFileId, file.SourceFilename);

        var args = new FileUploadedCompletedEventArgs(
            this,
            file.UploadFileId,
            file.SourceFilename,
            file.DestinationRelativePath,
            file.Length,
            file.RestoredUploadBytes,
            file.UploadedBytes);

        // The event args are captured before Dispose, and the file leaves the queue before
        // subscribers hear about it.
        lock (_filesLock)
        {
            _fileQueue.Remove(file);
            file.Dispose();
        }

        SafeInvoke(FileUploadCompleted, args, nameof(FileUploadCompleted));
    }

    /// <summary>
    /// For example, source directory /data/in, file /data/in/sub/a.jpg and destination "assets"
    /// give "sub/a.jpg" and then "assets/sub/a.jpg". Both paths are made absolute first, a file
    /// outside the directory throws, and backslashes become '/'.
    /// </summary>
    private static string GetDestinationRelativePath(string sourceFilename, DirectoryUploadDefinition directory)
    {
        var sourceFullPath = Path.GetFullPath(sourceFilename);
        var sourceDirectoryPath = Path.GetFullPath(directory.SourcePath);

        if (!sourceFullPath.StartsWith(sourceDirectoryPath))
            throw new Exception("File full path does not start with source full path");

        var relativePath = sourceFullPath
            .Substring(sourceDirectoryPath.Length)
            .TrimStart('/')
            .TrimStart('\\');

        return Path.Combine(directory.DestinationRelativePath, relativePath)
            .Replace('\\', '/');
    }

    private void EnsureNotDisposed()
    {
        if (Status == AssetUploadStatus.Disposed)
            throw new ObjectDisposedException(ObjectName);
    }

    /// <summary>
    /// Runs at most once. Watchers are disposed along with queued files, so a live directory stops
    /// feeding Add.
    /// </summary>
    private void DisposeFiles()
    {
        lock (_filesLock)
        {
            if (_filesDisposed)
                return;

            _filesDisposed = true;

            _fileWatchers.ForEach(watcher => watcher.Dispose());
            _fileQueue.ForEach(f => f.Dispose());
            _fileQueue.Clear();

            _files.Clear();
        }
    }

    /// <summary>
    /// Restored bytes skip the speed tracker so resumed data does not inflate the measured speed.
    /// Only the uploaded count grows here.
    /// </summary>
    public void AddUploadedBytes(long count, bool restored)
    {
        if (!restored)
            _speedTracker.Add(count);

        UpdateSizeAndProgress(0, count);
    }

    /// <summary>
    /// Previous versions raise both the total and the uploaded count, so they appear already done.
    /// </summary>
    public void AddPreviousFileVersionBytes(long count)
    {
        UpdateSizeAndProgress(count, count);
    }

    public void AddTotalBytes(long count)
    {
        UpdateSizeAndProgress(count, 0);
    }

    /// <summary>
    /// The lock makes the total and uploaded values in the args a consistent pair. The event is
    /// raised after the lock is released.
    /// </summary>
    private void UpdateSizeAndProgress(long addBytesToSize, long addBytesToUploaded)
    {
        ProgressChangedEventArgs args;

        lock (_countersLock)
        {
            TotalBytes += addBytesToSize;
            UploadedBytes += addBytesToUploaded;

            args = new ProgressChangedEventArgs(this, TotalBytes, UploadedBytes);
        }

        SafeInvoke(ProgressChanged, args, nameof(ProgressChanged));
    }

    /// <summary>
    /// Called by the speed tracker at its update interval while it runs.
    /// </summary>
    private void OnUploadSpeedUpdated(double uploadSpeedMbps, double sessionUploadSpeedMbps)
    {
        UploadSpeedMbps = uploadSpeedMbps;
        SessionUploadSpeedMbps = sessionUploadSpeedMbps;

        SafeInvoke(
            UploadSpeedChanged,
            new UploadSpeedChangedEventArgs(this, uploadSpeedMbps, sessionUploadSpeedMbps),
            nameof(UploadSpeedChanged));
    }

    /// <summary>
    /// Only a cancelled source is replaced. The token is cached again so TryAdvance links to the
    /// new one.
    /// </summary>
    private void TryRestartCancellation()
    {
        if (!_cancellation.IsCancellationRequested)
            return;

        _cancellation.Dispose();
        _cancellation = new CancellationTokenSource();
        _cancellationToken = _cancellation.Token;
    }

    /// <summary>
    /// An exception from any subscriber is logged and swallowed, so a throwing handler cannot
    /// interrupt a status change, an advance or a counter update.
    /// </summary>
    private void SafeInvoke<T>(Action<T>? action, T arg, string eventName)
    {
        try
        {
            action?.Invoke(arg);
        }
        catch (Exception error)
        {
            _logger.LogError(error, "Unhandled Exception Has Occurred in event {EventName}", eventName);
        }
    }
}
