/*
 * Runs and controls one clip download into its target file, keeping a per-frame bit-array status
 * file in its temp directory so that a later run can resume. Start launches Download on the thread
 * pool, which opens the status file and the output stream and hands them to Vmp4FileWriter. Pause
 * and Start toggle a reset event that is shared with the writer, and Cancel and Dispose stop the
 * writer through one CancellationTokenSource. State changes go through _stateLock and file handles
 * through _filesLock, and the Completed task reports success, failure or cancellation. Frame
 * completions update Progress and re-arm a one-shot timer that raises IsStalled.
 */
using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Extensions.Logging;
using Pelberia.Vid.Vmp4Net.Core;
using Pelberia.Vid.Vmp4Net.Core.Abstractions;
using Pelberia.Vid.Vmp4Net.Client.Internal.Utils;

namespace Pelberia.Vid.Vmp4Net.Client.Internal
{
    internal sealed class Mp4Download : IMp4Download
    {
        /// <summary>
        /// Created moves to Started once, and Started and Paused alternate. Completed, Cancelled
        /// and Disposed are final, although Dispose may still follow Completed or Cancelled.
        /// </summary>
        private enum State
        {
            Created,
            Started,
            Paused,
            Completed,
            Cancelled,
            Disposed
        }

        private readonly IHlsContext _hlsContext;
        private readonly Vmp4Context _vmp4Context;
        private readonly Mp4DownloadMetadata _metadata;
        private readonly SegmentDownloadControl _segmentDownloadControl;
        private readonly TimeSpan _flushToDiskInterval;
        private readonly TimeSpan _stalledDownloadTimeout;
        private readonly ILogger _logger;
        private readonly Timer _stalledDownloadTimer;

        private readonly TaskCompletionSource<bool> _completion = new TaskCompletionSource<bool>();
        /// <summary>
        /// Starts signalled and is handed to the writer; Pause resets it and Start sets it again,
        /// so it follows the Started/Paused split.
        /// </summary>
        private readonly AsyncManualResetEvent _pauseControl = new AsyncManualResetEvent(true);
        private readonly CancellationTokenSource _cancellation = new CancellationTokenSource();
        /// <summary>
        /// _stateLock orders state transitions and completion. _filesLock guards _statusFile and
        /// _fileStream, which Download opens while Cancel and Dispose may close them from other
        /// threads.
        /// </summary>
        private readonly object _stateLock = new object();
        private readonly object _filesLock = new object();

        public Mp4Download(IHlsContext hlsContext, Vmp4Context vmp4Context, Mp4DownloadMetadata metadata,
            SegmentDownloadControl segmentDownloadControl, string tempDir, TimeSpan flushToDiskInterval,
            TimeSpan stalledDownloadTimeout, ILogger logger)
        {
            _hlsContext = hlsContext;
            _vmp4Context = vmp4Context;
            _metadata = metadata;
            _segmentDownloadControl = segmentDownloadControl;
            _flushToDiskInterval = flushToDiskInterval;
            _stalledDownloadTimeout = stalledDownloadTimeout;
            _logger = logger;
            TempDir = tempDir;

            // Created disarmed; only RestartStalledTimer arms it, and always as a single shot.
            _stalledDownloadTimer = new Timer(OnStalledDownloadTimer, null, System.Threading.Timeout.Infinite, System.Threading.Timeout.Infinite);

            // A leftover status file means an earlier run used this temp directory, so Progress
            // shows its completed frames before Start. No handler can be attached yet, and
            // SafeInvoke tolerates the null event.
            if (File.Exists(StatusFilename))
            {
                using (var statusFile = new BitArrayFile(StatusFilename, _vmp4Context.FramesCount))
                {
                    UpdateProgress(statusFile.TrueCount);
                }
            }
        }

        public event Action<int> ProgressChanged;
        public event Action<bool> IsStalledChanged;
        public event Action<Exception> OnError;

        public string ClipUrl => _metadata.ClipUrl;
        public string Filename => _metadata.Filename;
        public long Size => _vmp4Context.TotalSize;
        public string TempDir { get; }

        public bool IsStarted => _state == State.Started;
        public bool IsPaused => _state == State.Paused;
        /// <summary>
        /// Success is read from the task, while IsStarted, IsPaused and IsCancelled read _state.
        /// After a failure the state stays Started or Paused and only IsFaulted changes.
        /// </summary>
        public bool IsCompleted => _completion.Task.Status == TaskStatus.RanToCompletion;
        public bool IsFaulted => _completion.Task.IsFaulted;
        public bool IsCancelled => _state == State.Cancelled;
        public Task Completed => _completion.Task;

        public int Progress
        {
            get => _progress;
            private set
            {
                // Events fire only on real changes, so repeated frame completions at the same
                // percentage raise nothing.
                if (_progress == value)
                    return;
                _progress = value;
                SafeInvoke(ProgressChanged, value, nameof(ProgressChanged));
            }
        }

        public bool IsStalled
        {
            get => _stalled;
            private set
            {
                if (_stalled == value)
                    return;
                _stalled = value;
                SafeInvoke(IsStalledChanged, value, nameof(IsStalledChanged));
            }
        }

        /// <summary>
        /// Resolved under TempDir, so deleting the temp directory also drops the resume status.
        /// </summary>
        private string StatusFilename => Path.Combine(TempDir, _metadata.StatusFilename);
        private string ObjectName => $"{nameof(Mp4Download)}: {ClipUrl} -> {Filename}";

        public void Start()
        {
            lock (_stateLock)
            {
                switch (_state)
                {
                    // The stall timer is armed before the writer runs, so a download that never
                    // completes a frame is still flagged.
                    case State.Created:
                        _state = State.Started;
                        RestartStalledTimer();
                        _downloadTask = Task.Run(Download);
                        break;
                    case State.Started:
                        // already started
                        break;
                    // Resuming re-arms the timer because a paused download is never flagged, and
                    // the time spent paused must not count.
                    case State.Paused:
                        _state = State.Started;
                        RestartStalledTimer();
                        _pauseControl.Set();
                        break;
                    // Starting a finished download does nothing; Cancelled falls to the default
                    // branch and throws.
                    case State.Completed:
                        break;
                    case State.Disposed:
                        throw new ObjectDisposedException(ObjectName);
                    default:
                        throw new InvalidOperationException($"{nameof(Mp4Download)} state is {_state}");
                }
            }
        }

        public void Pause()
        {
            lock (_stateLock)
            {
                // Pausing from any state other than Started is ignored, including Created and
                // Paused.
                if (_state == State.Started)
                {
                    _state = State.Paused;
                    _pauseControl.Reset();
                }
                else if (_state == State.Disposed)
                {
                    throw new ObjectDisposedException(ObjectName);
                }
            }
        }

        public async Task Cancel()
        {
            lock (_stateLock)
            {
                if (_state == State.Disposed)
                    throw new ObjectDisposedException(ObjectName);
                // A completed download keeps its file, and a repeated Cancel does nothing.
                if (_state == State.Cancelled || _state == State.Completed)
                    return;
                // The state is switched inside the lock so that Download's final check sees
                // Cancelled and does not mark completion.
                _state = State.Cancelled;
            }

            try
            {
                // Download catches the writer's exceptions, so awaiting it returns once the writer
                // has stopped, and the cleanup below runs after that.
                _cancellation.Cancel();
                if (_downloadTask != null)
                    await _downloadTask;
            }
            finally
            {
                // make sure all files are closed, even if _downloadTask has already
                // cancelled but cancellation was requested by user.
                CloseOpenFiles();
                // Cancellation discards everything: it resets progress, then deletes the temp
                // directory with its status, index and metadata, then deletes the partial output
                // file.
                Progress = 0;
                TryDeleteDownloadTempDir();
                TryDeleteDownloadFile();
                _completion.TrySetCanceled();
            }
        }

        public void Dispose()
        {
            lock (_stateLock)
            {
                if (_state == State.Disposed)
                    return;
                // Unlike Cancel, Dispose neither awaits the download task nor deletes files, so
                // the temp directory stays for the manager's RestoreDownloads.
                _state = State.Disposed;
                _cancellation.Cancel();
                _cancellation.Dispose();
                _stalledDownloadTimer.Dispose();
                CloseOpenFiles();
                // Completed ends as cancelled unless it had already succeeded or failed.
                _completion.TrySetCanceled();
            }
        }

        #region Implementation

        private State _state;
        private int _progress;
        private bool _stalled;
        private Task _downloadTask;
        private FileStream _fileStream;
        private BitArrayFile _statusFile;

        /// <summary>
        /// The whole body is guarded: once cancellation is requested, failures are swallowed
        /// silently, and any other failure is logged, reported and put on Completed.
        /// </summary>
        private async Task Download()
        {
            try
            {
                _logger.LogInformation("Starting clip download - {ClipUrl} -> {Filename}", ClipUrl, Filename);

                if (!Directory.Exists(TempDir))
                    Directory.CreateDirectory(TempDir);

                FileMode fileMode;
                lock (_filesLock)
                {
                    _statusFile = new BitArrayFile(StatusFilename, _vmp4Context.FramesCount);
                }
                // Create truncates any earlier output unless the resume check below switches to
                // Open.
                fileMode = FileMode.Create;

                // Resuming needs completed frames in the status file and an output file of exactly
                // Size bytes. For example, 40 of 200 frames done with a matching file resumes at
                // 20%.
                if (_statusFile.TrueCount > 0)
                {
                    var fileInfo = new FileInfo(Filename);
                    if (fileInfo.Exists && fileInfo.Length == Size)
                    {
                        _logger.LogInformation("Clip '{ClipUrl}' download restored at {Mp4DownloadProgress}%", ClipUrl, Progress);
                        fileMode = FileMode.Open;
                    }
                    else
                    {
                        _logger.LogInformation("Restarting '{ClipUrl}' download - file '{Filename}' does not exists or size doesn't match.", ClipUrl, Filename);
                        // download file is the source of truth - if it's gone status is invalid as well.
                        _statusFile.Clear();
                    }
                }

                // Reports the restored percentage, or 0 after Clear.
                UpdateProgress(_statusFile.TrueCount);

                // The output folder is separate from TempDir and may not exist yet.
                Directory.CreateDirectory(Path.GetDirectoryName(Filename));

                lock (_filesLock)
                {
                    // FileShare.Read lets other readers open the partial file while writing
                    // continues.
                    _fileStream = new FileStream(Filename, fileMode, FileAccess.Write, FileShare.Read);
                }

                var fileWriter = new Vmp4FileWriter(_fileStream, _hlsContext, _vmp4Context, _statusFile, _segmentDownloadControl, _pauseControl, _flushToDiskInterval);
                // Each finished frame proves progress, so it re-arms the stall timer and
                // recomputes the percentage from the status bits.
                fileWriter.OnFrameCompleted += () =>
                {
                    RestartStalledTimer();
                    UpdateProgress(_statusFile.TrueCount);
                };
                fileWriter.OnError += e => SafeInvoke(OnError, e, nameof(OnError));

                await fileWriter.Write(_cancellation.Token);
                // Files are closed before the state check so that the output is released before
                // Completed fires.
                CloseOpenFiles();

                lock (_stateLock)
                {
                    // Cancel or Dispose may have run in the meantime; their own cleanup then owns
                    // completion, so nothing is marked done here.
                    if (_state != State.Started && _state != State.Paused)
                        return;

                    // On success only the temp directory is removed; the finished file stays.
                    TryDeleteDownloadTempDir();
                    Progress = 100;
                    _state = State.Completed;
                    // SetResult cannot meet a source that has already finished, because Cancel and
                    // Dispose change state under this same lock before finishing it.
                    _completion.SetResult(true);
                }
            }
            catch (Exception e)
            {
                // The handles are released first so that a later Cancel can delete the files.
                CloseOpenFiles();
                // skip logging if cancellation token has been requested
                if (!_cancellation.IsCancellationRequested)
                {
                    _logger.LogError(e, "Clip '{ClipUrl}' download failed", ClipUrl);
                    SafeInvoke(OnError, e, nameof(OnError));
                    // downloaded file and temp dir would be deleted when the error has been handled - in Cancel()
                    _completion.TrySetException(e);
                }
            }
        }

        private void UpdateProgress(int completedCount)
        {
            // Whole percent, truncated: 37 of 120 frames gives 3700 / 120 = 30.83, reported as 30.
            Progress = (int)(completedCount * 100d / _vmp4Context.FramesCount);
        }

        private void TryDeleteDownloadTempDir()
        {
            try
            {
                if (Directory.Exists(TempDir))
                    Directory.Delete(TempDir, true);
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "Download directory {DownloadTempDir} cleanup failed", TempDir);
            }
        }

        private void TryDeleteDownloadFile()
        {
            try
            {
                if (File.Exists(Filename))
                    File.Delete(Filename);
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "Failed to delete {Filename}", Filename);
            }
        }

        private void CloseOpenFiles()
        {
            lock (_filesLock)
            {
                _statusFile?.Dispose();
                _statusFile = null;
                _fileStream?.Close();
                _fileStream = null;
            }
        }

        private void RestartStalledTimer()
        {
            IsStalled = false;
            // One-shot: due after the timeout with no period, so each completed frame pushes the
            // deadline out again.
            _stalledDownloadTimer.Change(_stalledDownloadTimeout, System.Threading.Timeout.InfiniteTimeSpan);
        }

        private void OnStalledDownloadTimer(object state)
        {
            // Runs on a timer thread; a download that is not Started is never marked stalled.
            if (IsStarted)
                IsStalled = true;
        }

        /// <summary>
        /// Handler exceptions are logged and swallowed so that a subscriber cannot break the
        /// download loop or Cancel's cleanup.
        /// </summary>
        private void SafeInvoke<T>(Action<T> action, T value, string eventName)
        {
            try
            {
                action?.Invoke(value);
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "Exception has been thrown inside {EventName} event", eventName);
            }
        }

        #endregion
    }
}
