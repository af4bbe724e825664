/*
 * Downloads one file of a download job through an MP4 transmuxing download manager, resuming
 * partial work left in a temp file and adding progress to the file's byte counters. Each job ID
 * gets one manager, created on first use and kept in _jobs with the downloads it restores;
 * InitializeFile claims the one whose temp path matches the file or asks the manager for a new
 * one. GetSize and Download both go through InitializeFile, and GetSize hands its download back so
 * Download reuses it. Download retries initialization and failed transfers every 60 seconds,
 * follows pause and cancellation, and on success moves the temp file to the final name and raises
 * FileComplete. One semaphore serializes every read or change of _jobs and of each job's download
 * list.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Extensions.Logging;
using Serilog;
using Serilog.Events;
using Pelberia.VideoExpress.Model.Interfaces;
using Pelberia.Vid.Vmp4Net.Client;
using Pelberia.Asset.UploadService.Client;

namespace Pelberia.VideoExpress.Services
{
    public class DownloadHLSTransmuxService : IDownloadFileService
    {
        /// <summary>
        /// The placeholders name the context properties that Log attaches to every event: class,
        /// method, line number, time, job ID and file name.
        /// </summary>
        private const string LogTemplate =
            "{Class}.{Method}[{LineNumber}]@{Time} ({DownloadJobID}, {DownloadFileName}): {Message}";

        private IDownloadLocationService _downloadLocationService;
        private IFileService _fileService;
        private IConfigurationService _configService;
        private IUserService _userService;


        public DownloadHLSTransmuxService(
            IDownloadLocationService downloadLocationService,
            IUserService userService,
            IFileService fileService,
            IConfigurationService configService)
        {
            // This is a process-wide ServicePointManager setting, not one owned by this service,
            // and every construction sets it to 16 again.
            ServicePointManager.DefaultConnectionLimit = 16;
            this._downloadLocationService = downloadLocationService;
            this._fileService = fileService;
            this._configService = configService;
            this._userService = userService;

            
        }

        /// <summary>
        /// Returns the size the manager reports for the file, the length of the finished file if it
        /// already exists, or 0 when initialization fails; a finished file yields no download, so
        /// nothing is handed back then.
        /// </summary>
        public async Task<long> GetSize(string url, string fileName, int downloadJobID)
        {

            this.Log(downloadJobID, fileName, LogEventLevel.Information, "Initializing MP4 transmux download to obtain file size.");
            var fileState = await this.InitializeFile(url, fileName, downloadJobID);

            // The download made to measure the file goes back to its job's list, where the file's
            // download takes it up instead of making another one.
            if (fileState?.Mp4Download != null)
            {
                // The job's download list is shared with InitializeFile, so it is changed only
                // while holding the same semaphore.
                await this._initializeSemaphore.WaitAsync();
                try
                {
                    fileState.JobState.Jobs.Add(fileState.Mp4Download);
                }
                finally
                {
                    this._initializeSemaphore.Release();
                }
            }

            return fileState?.TotalSize ?? 0;
        }

        /// <summary>
        /// A count of one makes this a mutual-exclusion lock over _jobs and each job's list,
        /// awaited so waiting callers don't block threads.
        /// </summary>
        private readonly SemaphoreSlim _initializeSemaphore = new(1);
        /// <summary>
        /// One entry per download job ID, added on the first InitializeFile for that job; nothing
        /// here removes entries, so each job's manager lives as long as this service.
        /// </summary>
        private Dictionary<int, DownloadHLSTransmuxJobState> _jobs = new();
        /// <summary>
        /// Raised with the file once it is in place, either already present or just moved from its
        /// temp path.
        /// </summary>
        public event EventHandler<IDownloadRange> FileComplete;

        /// <summary>
        /// Returns null on every failure so Download can retry; otherwise a state that is Complete
        /// for an existing final file, or that holds a download ready to start.
        /// </summary>
        private async Task<DownloadHLSTransmuxFileState> InitializeFile(string url, string fileName, int downloadJobID)
        {
            try
            {
                var outputDir = this._downloadLocationService.GetLocation(downloadJobID);
                // For an output directory ending in 12 and a file name a.mp4, data goes to
                // 12/a.mp4.vmp4tmp beside the final 12/a.mp4, and 12/temp is given to the manager
                // as its TempDir.
                var tempDir = Path.Combine(outputDir, "temp");
                var outputFilePath = Path.Combine(outputDir, fileName);
                var outputFileTempPath = outputFilePath + ".vmp4tmp";
                var outputFileInfo = this._fileService.GetFile(outputFilePath);
                var outputFileTempFileInfo = this._fileService.GetFile(outputFileTempPath);

                IMp4Download download = null;
                IMp4DownloadManager manager = null;

                DownloadHLSTransmuxJobState jobState;

                // The finally below releases the semaphore on every exit from this block,
                // including the early returns inside it.
                try
                {
                    // Make sure only one file at a time is initialized to avoid locking issues.
                    await this._initializeSemaphore.WaitAsync();

                    // An existing final file counts as finished: its length is both total and
                    // downloaded size, and no manager is created or consulted.
                    if (outputFileInfo.Exists)
                    {
                        return new DownloadHLSTransmuxFileState
                        {
                            JobState = null,
                            Mp4Download = null,
                            TotalSize = outputFileInfo.Length,
                            OutputFilePath = outputFilePath,
                            OutputFileTempPath = outputFileTempPath,
                            DownloadedSize = outputFileInfo.Length,
                            Complete = true,
                        };
                    }

                    // Make sure output directory exists.
                    try
                    {
                        if (!this._fileService.DirectoryExists(outputDir))
                        {
                            this.Log(downloadJobID, fileName, LogEventLevel.Information,
                                "Creating output directory {OutputDirectory}.", outputDir);
                            this._fileService.CreateDirectory(outputDir);
                        }
                    }
                    catch (Exception e)
                    {
                        this.Log(downloadJobID, fileName, LogEventLevel.Error,
                            "Failed to create output directory {OutputDirectory}.", outputDir, e);
                        // A directory failure ends initialization with null, which Download
                        // answers with a retry after 60 seconds.
                        return null;
                    }

                    // Make sure temp directory exists.
                    try
                    {
                        if (!this._fileService.DirectoryExists(tempDir))
                        {
                            this.Log(downloadJobID, fileName, LogEventLevel.Information,
                                "Creating temp directory {TempDirectory}.", tempDir);
                            this._fileService.CreateDirectory(tempDir);
                        }
                    }
                    catch (Exception e)
                    {
                        this.Log(downloadJobID, fileName, LogEventLevel.Error,
                            "Failed to create temp directory {TempDirectory}.", tempDir, e);
                        return null;
                    }

                    // Check for any incomplete downloads
                    if (!this._jobs.ContainsKey(downloadJobID))
                    {
                        // Settings for the job's single manager: up to 8 segments at once, and the
                        // delivery token is read from the user service each time the manager asks,
                        // so a refreshed token is picked up.
                        var options = new Mp4DownloadManagerOptions
                        {
                            TempDir = tempDir,
                            MaxParallelSegmentDownloads = 8,
                            GetDeliveryToken = () => Task.FromResult(this._userService.Token)
                        };
                        // Removes the handler's per-server connection cap for this client, which
                        // the job's manager keeps for its lifetime.
                        var client = new HttpClient(new HttpClientHandler
                        {
                            MaxConnectionsPerServer = int.MaxValue
                        });

                        // Transmuxer messages are logged under the job ID with an empty file name,
                        // since one manager serves every file of the job.
                        ILogger<Mp4DownloadManager> logger = new LoggerWrapper();
                        ((LoggerWrapper)logger).MessageLogged += (s) => this.Log(downloadJobID, "", LogEventLevel.Information, "MP4 Transmuxer message: {TransmuxerMessage}.", s);

                        var manager2 = new Mp4DownloadManager(client, options, logger);
                        // Whatever the manager restores becomes the job's pool of unclaimed
                        // downloads; each file later takes out the one matching its temp path.
                        var segmentDownloads = manager2.RestoreDownloads();
                        this._jobs[downloadJobID] = new DownloadHLSTransmuxJobState
                        {
                            Manager = manager2,
                            Jobs = segmentDownloads
                        };
                    }

                    jobState = this._jobs[downloadJobID];
                    manager = jobState.Manager;
                    // Matching is by the temp file's full path (the manager keeps it so), so a renamed or
                    // moved output directory starts a fresh download.
                    download = jobState.Jobs.FirstOrDefault(d => d.Filename == Path.GetFullPath(outputFileTempPath));
                    if (download != null)
                    {
                        // Removing it claims it, so a second initialization of the same file won't
                        // get the same download object until GetSize puts it back.
                        jobState.Jobs.Remove(download);
                    }

                }
                finally
                {
                    this._initializeSemaphore.Release();
                }

                // Create a new download, if none exist.
                if (download == null)
                {
                    try
                    {
                        // Called outside the semaphore, so other files can initialize while this
                        // call waits on the manager.
                        download = await manager.TryCreateDownload(url, outputFileTempPath);
                    }
                    catch (Exception e)
                    {
                        this.Log(downloadJobID, fileName, LogEventLevel.Error,
                            "Failed to create new MP4 transmux download: {ExceptionMessage}.",
                            e.Message, e);
                        return null;
                    }
                }

                // TryCreateDownload may yield null; that too ends in a null state and a retry.
                if (download == null)
                {
                    return null;
                }

                // Progress is a percentage, so a download at 25 of 4,000,000 bytes reports
                // 1,000,000 bytes downloaded.
                return new DownloadHLSTransmuxFileState
                {
                    JobState = jobState,
                    Mp4Download = download,
                    TotalSize = download.Size,
                    OutputFilePath = outputFilePath,
                    OutputFileTempPath = outputFileTempPath,
                    DownloadedSize = (long)(download.Progress / 100d * download.Size),
                    Complete = false
                };
            }
            catch (Exception e)
            {
                // Anything goes wrong, we just return null
                this.Log(downloadJobID, fileName, LogEventLevel.Error,
                    "Error initializing MP4 transmux download: {ExceptionMessage}.", e.Message, e);
            }

            return null;
        }

        /// <summary>
        /// Cancellation ends this with a plain return, while a failed rename or a finished download
        /// short of 100% is thrown to the caller.
        /// </summary>
        public async Task Download(IDownloadRange file)
        {
            // Without the job's config there is no job ID, so the error is logged under ID 0.
            if (file?.Job?.Config == null)
            {
                this.Log(0, file.LocalName, LogEventLevel.Error,
                    "Can't get job ID, aborting.");
                return;
            }

            var fileName = file.LocalName;
            var downloadJobID = file.Job.Config.DownloadJobID;

            this.Log(downloadJobID, fileName, LogEventLevel.Information,
                "Initializing MP4 transmux download.");

            // Loop
            var isInitialized = false;
            DownloadHLSTransmuxFileState state = null;

            // Initialization is retried every 60 seconds until it gives a state; the delay uses
            // the job's token, so cancelling the job interrupts the wait and returns.
            while (!isInitialized)
            {
                // Check cancellation
                if (file.Cancelled)
                {
                    this.Log(downloadJobID, fileName, LogEventLevel.Information,
                        "Download cancelled, aborting.");
                    return;
                }

                // Initialize           
                state = await this.InitializeFile(file.Url, fileName, downloadJobID);
                if (state != null)
                {
                    isInitialized = true;
                    // Seeding LocalBytes with what is already on disk makes later progress events
                    // add only the new bytes.
                    file.LocalBytes = state.DownloadedSize;
                    break;
                }

                this.Log(downloadJobID, fileName, LogEventLevel.Error,
                    "Failed to initialize MP4 transmux download, retrying in 60 seconds.");

                try
                {
                    await Task.Delay(60000, file.Job.CancellationToken);
                }
                catch
                {
                    this.Log(downloadJobID, fileName, LogEventLevel.Information,
                        "Download cancelled, aborting.");
                    return;
                }
            }

            // Cancelled
            if (file.Cancelled)
            {
                this.Log(downloadJobID, fileName, LogEventLevel.Information, "Download cancelled, aborting.");
                return;
            }

            // Make sure file doesn't already exist
            if (state.Complete)
            {
                this.Log(downloadJobID, fileName, LogEventLevel.Information, "File already downloaded, skipping.");
                // An existing final file is reported complete without starting any download.
                this.FileComplete?.Invoke(this, file);
                return;
            }

            // download is a captured variable, so the cancellation and pause handlers below act on
            // whichever download it holds, including one swapped in after an error.
            var download = state.Mp4Download;
            // True only from Start until Completed settles; pause changes outside that window are
            // handled by the wait at the top of the loop.
            var downloadStarted = false;

            // Register events
            download.OnError += (e) =>
            {
                this.Log(downloadJobID, fileName, LogEventLevel.Warning,
                    "MP4 Transmuxer error: {ExceptionMessage}.", e.Message, e);
            };

            download.ProgressChanged += (p) =>
            {
                // Errors are caught and logged here because this runs inside the download's own
                // event.
                try
                {
                    this.Log(downloadJobID, fileName, LogEventLevel.Information,
                        "Progress: {ProgressPercent:l}%.", p.ToString());
                    // Turns the percentage into bytes of RemoteBytes and adds only the gap above
                    // LocalBytes; at 100 it adds the exact remainder so rounding can't leave the
                    // total short. With RemoteBytes 1000 and LocalBytes 300, p = 50 adds 500 - 300
                    // = 200.
                    var p2 = p == 100 ? file.RemoteBytes - file.LocalBytes : (long)(p / 100d * file.RemoteBytes) - file.LocalBytes;
                    file.IncrementBytes((int)p2);
                }
                catch (Exception e)
                {
                    this.Log(downloadJobID, fileName, LogEventLevel.Error,
                        "Error updating progress: {ExceptionMessage}", e.Message, e);
                }
            };

            // Cancelling the job's token cancels whichever download the variable holds at that
            // moment.
            file.Job.CancellationToken.Register(() =>
            {
                download.Cancel();
            });

            // Pause and resume reach the download only while it is running, and the IsPaused
            // checks keep it from being paused or started twice.
            file.PausedChanged += (obj, args) =>
            {
                if (downloadStarted)
                {
                    if (file.Paused && !download.IsPaused) {
                        this.Log(downloadJobID, fileName, LogEventLevel.Information, "Download paused.");
                        download.Pause();
                    }
                    else if (!file.Paused && download.IsPaused)
                    {
                        this.Log(downloadJobID, fileName, LogEventLevel.Information, "Download unpaused.");
                        download.Start();
                    }

                }
            };
                



            bool downloadComplete = false;

   

            // Each pass waits out a pause, starts the download and awaits it; after a failure it
            // reloads the download and waits 60 seconds before the next pass.
            while (!downloadComplete)
            {
                // Wait for download to become unpaused if necessary.
                while (file.Paused)
                {
                    // Polls once a second; this delay has no token, so cancellation is noticed at
                    // the next poll.
                    await Task.Delay(1000);

                    if (file.Cancelled)
                    {
                        this.Log(downloadJobID, fileName, LogEventLevel.Information,
                        "Download cancelled, aborting.");
                        return;
                    }
                }

                this.Log(downloadJobID, fileName, LogEventLevel.Information, "Starting download.");

                downloadStarted = true;

                // Start download
                download.Start();

                try
                {
                    // An exception here covers both cancellation and transfer failure, which
                    // file.Cancelled tells apart.
                    await download.Completed;
                }
                catch (Exception e)
                {
                    if (file.Cancelled)
                    {
                        this.Log(downloadJobID, fileName, LogEventLevel.Information,
                            "Download cancelled, aborting.");
                        return;
                    }

                    this.Log(downloadJobID, fileName, LogEventLevel.Error,
                        "Download error, retrying in 60 seconds: {ExceptionMessage}.", e.Message, e);

                    // Reload the download state before retrying.
                    try
                    {
                        await this._initializeSemaphore.WaitAsync();
                        // A fresh RestoreDownloads list is searched by full temp path, under the
                        // semaphore like every restore; if nothing matches, the old download
                        // object is started again.
                        var restoredDownloads = state.JobState.Manager.RestoreDownloads();
                        var restoredDownload = restoredDownloads.FirstOrDefault(d => d.Filename == Path.GetFullPath(state.OutputFileTempPath));
                        if (restoredDownload != null)
                        {
                            download = restoredDownload;
                        }
                    }
                    finally
                    {
                        this._initializeSemaphore.Release();
                    }
                }
                finally
                {
                    // Cleared after every attempt so pause changes during the retry delay aren't
                    // sent to the download.
                    downloadStarted = false;
                }

                // Cancelled
                if (file.Cancelled || (download.IsCompleted && download.Progress == 100))
                {
                    downloadComplete = true;
                    break;
                }

                // Retry download in 60 seconds
                try
                {
                    // If the job token fires while file.Cancelled is still false, the catch falls
                    // through and the next pass starts at once.
                    await Task.Delay(60000, file.Job.CancellationToken);
                }
                catch
                {
                    if (file.Cancelled)
                    {
                        this.Log(downloadJobID, fileName, LogEventLevel.Information,
                            "Download cancelled, aborting.");
                        return;
                    }
                }
            }

            // Cancelled
            if (file.Cancelled)
            {
                this.Log(downloadJobID, fileName, LogEventLevel.Information, "Download cancelled, aborting.");
                return;
            }

            // Successful
            if (download.Progress == 100)
            {
                this.Log(downloadJobID, fileName, LogEventLevel.Information, "Download complete.");

                try
                {
                    // The temp file takes the final name only after a full download, and
                    // InitializeFile later treats that final file as finished.
                    File.Move(state.OutputFileTempPath, state.OutputFilePath);
                } catch (Exception)
                {
                    this.Log(downloadJobID, fileName, LogEventLevel.Error,
                                "Error renaming temp file {TempFileName}.", state.OutputFileTempPath);
                    // Rethrown so the caller sees the failure and FileComplete is not raised.
                    throw;
                }

                this.FileComplete?.Invoke(this, file);
            }
            // Errored
            else
            {
                this.Log(downloadJobID, fileName, LogEventLevel.Error,
                    "Download error, complete but progress not 100%.");
                throw new DownloadHLSTransmuxException();
            }
        }

        /// <summary>
        /// Attaches job ID, file name, class, calling method and line (filled in at each call site
        /// by the Caller attributes) and local time as Serilog properties, then writes one event; a
        /// template takes at most one argument, arg.
        /// </summary>
        private void Log(int jobId, string fileName, LogEventLevel level, string messageTemplate, string arg = "",
            Exception exception = null, [CallerMemberName] string method = "",
            [CallerLineNumber] int lineNumber = 0)
        {
            Serilog.Log.ForContext("DownloadJobID", jobId)
                .ForContext("DownloadFileName", fileName)
                .ForContext("Class", nameof(DownloadHLSTransmuxService))
                .ForContext("Method", method)
                .ForContext("LineNumber", lineNumber)
                .ForContext("Time", DateTime.Now)
                .Write(level, exception, messageTemplate, arg);
        }
    }
}
