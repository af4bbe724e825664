/*
 * Creates upload jobs, copies ("rips") their source files into a per-job folder under the user's
 * rip directory, and hands finished jobs to an upload process. A one-second timer drives
 * ProcessJobs, which takes at most one job from the rip queue and one from the upload queue per
 * tick. DoRip and DoUpload check the _isRipping and _isUploading flags under _jobLock, so one rip
 * and one upload run at a time. New jobs are registered through either the legacy data service or
 * the API, then queued for ripping or straight for upload. A rip ends by writing a marker file
 * that ContinueUpload later checks before re-queueing stored jobs, and the per-job folders are
 * deleted by cleanup.
 */
using Serilog;
using Serilog.Events;
using Pelberia.VideoExpress.Model;
using Pelberia.VideoExpress.Model.Extensions;
using Pelberia.VideoExpress.Model.Interfaces;
using Pelberia.VideoExpress.Model.Mappings;
using Pelberia.VideoExpress.Model.Models;
using Pelberia.Vid.Vmp4Net.Client;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using Pelberia.Video.Express.Client;
using Pelberia.Video.Express.Models;
using UploadType = Pelberia.VideoExpress.Model.Models.UploadType;


namespace Pelberia.VideoExpress.Services
{
    /// <summary>
    /// Shared state (_allJobs, both queues and both busy flags) is read and written from timer
    /// callbacks and caller threads, so changes to it go through _jobLock.
    /// </summary>
    public class UploadService : IUploadService
    {
        /// <summary>
        /// Raised after a new job's files are registered and again when each upload attempt ends,
        /// whatever its outcome.
        /// </summary>
        public event EventHandler UploadsChanged;
        /// <summary>
        /// Re-raised unchanged from the progress callback that DoUpload passes to the chosen upload
        /// process.
        /// </summary>
        public event EventHandler<UploadProgressArgs> UploadProgressChanged;
        /// <summary>
        /// Raised after every 1 MiB chunk a rip copies and once more when each file finishes.
        /// </summary>
        public event EventHandler<RipProgressArgs> RipProgressChanged;

        /// <summary>
        /// Jobs that CancelUpload can find by ID and that Pause cancels; a new job is added only
        /// after its server ID is known.
        /// </summary>
        private List<UploadJob> _allJobs = new List<UploadJob>();
        /// <summary>
        /// Jobs whose files are ready to send; ProcessJobs dequeues from it and DoUpload puts a job
        /// back when another upload is running.
        /// </summary>
        private Queue<UploadJob> _queuedForUpload = new Queue<UploadJob>();
        private Queue<UploadJob> _queuedForRipping = new Queue<UploadJob>();
        /// <summary>
        /// Guards the job list, both queues and both busy flags, because the timer callback runs on
        /// a thread-pool thread alongside public calls.
        /// </summary>
        private object _jobLock = new object();
        /// <summary>
        /// Only the existence of this file inside a job's folder is checked, as in IsRipComplete;
        /// its contents are not read.
        /// </summary>
        private readonly string RipCompleteMarker = "ve-rip-complete.txt";
        private readonly string DefaultLeagueName = "Team Uploads";
        private readonly string LogTemplate = "{Class}.{Method}[{LineNumber}]@{Time} ({InternalID}, {UploadID}): {Message}";

        public UploadService(IConfigurationService configurationService, IUserService userService, IUserPreferencesService userPrefs, IFileService fileService, IVideoExpressApiService videoExpressApiService, IUploadProcess uploadProcess, ILegacyUploadDataService legacyUploadDataService, ILegacyUploadProcess legacyUploadProcess)
        {
            _configurationService = configurationService;
            _userService = userService;
            _userPrefs = userPrefs;
            _legacyUploadProcess = legacyUploadProcess;
            _fileService = fileService;
            _videoExpressApiService = videoExpressApiService;
            _uploadProcess = uploadProcess;
            _legacyUploadDataService = legacyUploadDataService;
            // First tick after 1000 ms, then every 1000 ms; the timer is kept in a field so it
            // stays referenced for the service's lifetime.
            _processJobsTimer = new System.Threading.Timer(ProcessJobs, null, 1000, 1000);
        }

        /// <summary>
        /// Read from preferences on every access, so a changed rip directory affects the next path
        /// built from it; each job's folder is this root plus the job ID in invariant culture, e.g.
        /// job 42 uses "&lt;root&gt;\42".
        /// </summary>
        private string RootUploadDirectory => _userPrefs.RipDirectory;
        private readonly IConfigurationService _configurationService;
        private readonly IUserService _userService;
        private readonly ILegacyUploadDataService _legacyUploadDataService;
        private readonly IUploadProcess _legacyUploadProcess;
        private readonly IUserPreferencesService _userPrefs;
        private readonly IFileService _fileService;
        private readonly IVideoExpressApiService _videoExpressApiService;
        private readonly IUploadProcess _uploadProcess;
        /// <summary>
        /// Set by DoRip under _jobLock before its first await and cleared in its finally block.
        /// </summary>
        private bool _isRipping;
        /// <summary>
        /// Set only through LockUpload and cleared only through UnlockUpload.
        /// </summary>
        private bool _isUploading;
        private System.Threading.Timer _processJobsTimer;

        /// <summary>
        /// A directory is accepted only when it ends up empty; a missing directory is created first
        /// if its parent exists, so a new folder under an existing parent passes.
        /// </summary>
        public bool IsValidRipDirectory(string dir)
        {
            // Null, empty or whitespace-only paths are rejected before touching the file system.
            if (dir.IsNullOrWhiteSpace())
            {
                return false;
            }
            if (!_fileService.DirectoryExists(dir) && _fileService.DirectoryExists(dir, DirectoryLocation.Parent))
            {
                _fileService.CreateDirectory(dir);
            }

            return _fileService.DirectoryEmpty(dir);
        }

        /// <summary>
        /// The rip directory may change only when it is absent or empty, so no job folders are left
        /// behind under the old root.
        /// </summary>
        public bool CanChangeRipDirectory()
        {
            return !_fileService.DirectoryExists(RootUploadDirectory) || _fileService.DirectoryEmpty(RootUploadDirectory);
        }

        /// <summary>
        /// Deletes every job folder under the rip root except those named after the given IDs; e.g.
        /// with exceptIDs {7, 42}, folders "7" and "42" are kept and "13" is removed.
        /// </summary>
        public bool CleanUpUploads(List<int> exceptIDs)
        {
            Log(LogEventLevel.Information, null, $"Starting general cleanup (all except {string.Join(",", exceptIDs)}).");
            try
            {
                // A missing root has nothing to clean, which counts as success.
                if (!_fileService.DirectoryExists(RootUploadDirectory))
                {
                    return true;
                }

                // IDs are turned into invariant-culture strings so they compare as text with
                // folder names.
                var ids = new HashSet<string>(exceptIDs.Select((id) => { return id.ToString(System.Globalization.CultureInfo.InvariantCulture); }));

                var dirs = _fileService.GetDirectories(RootUploadDirectory);
                foreach (var subDir in dirs)
                {
                    if (!ids.Contains(_fileService.GetFileName(subDir, true)))
                    {
                        Log(LogEventLevel.Information, null, $"Cleaning up {subDir}.");

                        // Files are deleted before their folder; a failure on one file is logged
                        // and the loop moves on to the next.
                        foreach (var file in _fileService.GetFiles(subDir))
                        {
                            try
                            {
                                _fileService.Delete(file);
                            }
                            catch (Exception ex)
                            {
                                Log(LogEventLevel.Warning, null, $"Error deleting file {file}.", ex);
                            }
                        }
                        // A failure to delete the folder is logged and the loop continues with the
                        // next folder, so only an error outside these inner handlers makes the
                        // method return false.
                        try
                        {
                            _fileService.Delete(subDir);
                        }
                        catch (Exception ex)
                        {
                            Log(LogEventLevel.Warning, null, $"Error deleting directory {subDir}.", ex);
                        }
                    }
                }
                Log(LogEventLevel.Information, null, $"General cleanup done.");
                return true;

            }
            catch (Exception ex)
            {
                Log(LogEventLevel.Error, null, $"Unexpected error during general cleanup.", ex);
            }
            return false;
        }

        /// <summary>
        /// Marks every tracked job paused, cancels its token and then forgets all of them, so a
        /// later CancelUpload will not find these jobs in _allJobs.
        /// </summary>
        public void Pause()
        {
            lock (_jobLock)
            {
                foreach (var job in _allJobs)
                {
                    job.Paused = true;
                    job.CancellationTokenSource.Cancel();
                }
                _allJobs.Clear();
            }

            // In-progress jobs will continue for a second but will exit their upload loop at the next progress check due to the cancellation request.
        }

        /// <summary>
        /// Cancels the running job's token if the job is tracked, then removes the upload record
        /// whether or not a job was found; the result is true only when that removal succeeds.
        /// </summary>
        public async Task<bool> CancelUpload(int uploadJobID)
        {
            Log(LogEventLevel.Information, null, $"Cancellation requested for {uploadJobID}.");

            UploadJob existingUpload;
            // Only the lookup is done under the lock; the Cancel call happens outside it.
            lock (_jobLock)
            {
                existingUpload = _allJobs.FirstOrDefault((j) => j.UploadJobID == uploadJobID);
            }

            if (existingUpload != null)
            {
                Log(LogEventLevel.Information, existingUpload, $"Cancelling job.");
                existingUpload.CancellationTokenSource.Cancel();
            }

            try
            {
                Log(LogEventLevel.Information, null, $"Removing from db: {uploadJobID}.");

                // An exception from RemoveUpload, such as from the API delete call, is caught
                // below and turns into a false result.
                if (await RemoveUpload(uploadJobID))
                {
                    Log(LogEventLevel.Information, null, $"Removed from db: {uploadJobID}.");
                    return true;
                }
                Log(LogEventLevel.Error, null, $"Failed to remove from db: {uploadJobID}.");
            }
            catch (Exception ex)
            {
                Log(LogEventLevel.Error, null, $"Error cancelling job: {uploadJobID}.", ex);
            }

            return false;
        }

        /// <summary>
        /// Rebuilds a job from a stored upload record and its file records and queues it straight
        /// for upload, skipping the rip step. Returns null for a null item, no files, or a ripping
        /// job whose marker file is missing.
        /// </summary>
        public UploadJob ContinueUpload(UploadItem uploadItem, UploadFileDTO[] files)
        {
            if (uploadItem == null)
            {
                return null;
            }

            // A null or empty file array ends the call before any job is created.
            if (files == null || files.Length == 0)
            {
                Log(LogEventLevel.Information, null, $"Upload No files provided");
                return null;
            }

            // It's common for UploadSystem = Legacy to lack OrginalPath, so we need to force the rip behavior.
            FixLegacyUploadJobRipFiles(uploadItem, files);

            // The job is tracked from here on, even if the rip check below then returns null.
            var job = uploadItem.ToUploadJob();
            lock (_jobLock)
            {
                _allJobs.Add(job);
            }

            Log(LogEventLevel.Information, job, $"Starting continued upload.");

            // This check must come after FixLegacyUploadJobRipFiles, which can switch RipFiles on
            // and so send the job down this path.
            if (uploadItem.RipFiles && !IsRipComplete(uploadItem.UploadJobID))
            {
                Log(LogEventLevel.Warning, job, $"Rip was not completed. Upload cannot be continued.");
                return null;
            }

            // At this point we know whether we are ripping and our root directory.
            SetFiles(job, files);

            // Throw into the correct queue for upload processing.
            lock (_jobLock)
            {
                Log(LogEventLevel.Information, job, $"Queueing for upload.");
                _queuedForUpload.Enqueue(job);
            }
            return job;
        }


        /// <summary>
        /// A multi-angle configuration creates one job per angle and stops at the first failure;
        /// jobs already created for earlier angles stay in place. Its DataFiles configuration, if
        /// present, then goes through this method as a separate upload.
        /// </summary>
        public async Task<bool> CreateUpload(UploadConfigurationBase uploadConfiguration)
        {
            System.CommonContract.RequiresArgumentNotNull(uploadConfiguration != null, nameof(uploadConfiguration));

            if (uploadConfiguration is MultiAngleUploadConfiguration multiAngleConfig)
            {
                foreach (var angleConfig in multiAngleConfig.Angles)
                {
                    if (!await CreateUpload(uploadConfiguration, angleConfig))
                    {
                        return false;
                    }
                }

                if (multiAngleConfig.DataFiles != null)
                {
                    if (!await CreateUpload(multiAngleConfig.DataFiles))
                    {
                        return false;
                    }
                }

                return true;
            }

            // A single configuration is wrapped into an empty angle configuration that carries
            // over its HD flag, TV flag and files, so both shapes share one creation path.
            if (uploadConfiguration is UploadConfiguration config)
            {
                var angleConfig = UploadAngleConfiguration.CreateEmpty();
                angleConfig.IsHD = config.IsHD;
                angleConfig.IsTV = config.IsTV;
                angleConfig.Files = config.Files;
                return await CreateUpload(uploadConfiguration, angleConfig);
            }
            
            // Any other configuration type throws, naming the type.
            throw new Pelberia.NotSupportedException<Type>(uploadConfiguration.GetType());
        }

        /// <summary>
        /// True when "&lt;root&gt;\&lt;id&gt;\ve-rip-complete.txt" exists; e.g. job 42 is complete
        /// once "&lt;root&gt;\42\ve-rip-complete.txt" has been written by MarkRipAsComplete.
        /// </summary>
        public bool IsRipComplete(int uploadJobID)
        {
            var outputFolder = _fileService.Combine(RootUploadDirectory, uploadJobID.ToString(System.Globalization.CultureInfo.InvariantCulture));
            var ripFinishedFlagFile = _fileService.Combine(outputFolder, RipCompleteMarker);
            return _fileService.FileExists(ripFinishedFlagFile);
        }

        /// <summary>
        /// Checks every 5 seconds until each file path in the map exists. When a file appears, its
        /// file job points both RippedFile and OriginalFile at it, the callback receives the path,
        /// and the file is dropped from the watch list.
        /// </summary>
        public async Task ListenForOriginalFiles(IReadOnlyDictionary<UploadFileJob, string> originalFilePathByFileJob, Action<string> fileBecameAvailableCallback)
        {
            if (originalFilePathByFileJob.Count == 0)
            {
                return;
            }

            // A private copy is made so that removing found files does not change the caller's
            // dictionary.
            var missingOriginalFilePathByFileJob = originalFilePathByFileJob.ToDictionary(p => p.Key, p => p.Value);
            while (missingOriginalFilePathByFileJob.Any())
            {
                await Task.Delay(TimeSpan.FromSeconds(5));

                // Keys are copied to an array because entries are removed from the dictionary
                // inside this loop.
                foreach (var fileJob in missingOriginalFilePathByFileJob.Keys.ToArray())
                {
                    var originalFilePath = missingOriginalFilePathByFileJob[fileJob];
                    // RippedFile is replaced on every poll, including polls where the file is
                    // still missing.
                    fileJob.RippedFile = _fileService.GetFile(originalFilePath);
                    if (fileJob.RippedFile.Exists)
                    {
                        fileJob.OriginalFile = fileJob.RippedFile;
                        fileBecameAvailableCallback(originalFilePath);
                        missingOriginalFilePathByFileJob.Remove(fileJob);
                    }
                }
            }
        }

        /// <summary>
        /// Test-and-set under the lock, so of two concurrent callers only one gets true and the
        /// other must re-queue its job.
        /// </summary>
        private bool LockUpload()
        {
            lock (_jobLock)
            {
                if (_isUploading)
                {
                    return false;
                }
                _isUploading = true;
                return true;
            }
        }

        private void UnlockUpload()
        {
            lock (_jobLock)
            {
                _isUploading = false;
            }
        }

        /// <summary>
        /// Builds a job, creates its server record, registers each file, and queues the job. Box
        /// score, play-by-play and roster uploads are ripped even when the user's RipFiles
        /// preference is off. Returns false when setup, record creation or file registration fails,
        /// or when the job is cancelled between the awaited steps.
        /// </summary>
        private async Task<bool> CreateUpload(UploadConfigurationBase uploadConfiguration, UploadAngleConfiguration angleConfig)
        {
            var job = new UploadJob
            {
                LeagueName = uploadConfiguration.LeagueName ?? DefaultLeagueName,
                AngleId = angleConfig.AngleId,
                UploadSystem = _userService.UseLegacyUploads
                    ? Video.Express.Models.UploadSystem.Legacy
                    : Video.Express.Models.UploadSystem.Uploader,
                RipFiles =
                    _userPrefs.RipFiles ||
                    uploadConfiguration.Type == UploadType.BoxScoreOrPlayByPlay ||
                    uploadConfiguration.Type == UploadType.Roster
            };

            Log(LogEventLevel.Information, job, "Starting new upload.");

            // With the legacy API, the game and destination must be resolved before the record is
            // created, because LegacyCreateUploadJob passes the destination server and path.
            if (_userService.UseLegacyAPI)
            {
                if (!await LegacySetupUploadJob(uploadConfiguration, job))
                {
                    return false;
                }
            }

            // Safe names are looked up per source file entry below, so every entry in Files needs
            // a key in this map.
            var safeFileNames = angleConfig.Files.GetSafeFileNames();

            // UploadFileID starts at -1 and receives its real value in AddUploadFiles; every file
            // job shares the parent's cancellation token.
            job.FileJobs = angleConfig.Files.Select(
                file =>
                new UploadFileJob
                {
                    Parent = job,
                    CancellationToken = job.CancellationTokenSource.Token,
                    UploadFileID = -1,
                    OriginalFile = _fileService.GetFile(file),
                    SafeFileName = safeFileNames[file],
                    AngleId = job.AngleId
                }
            ).ToList();

            Log(LogEventLevel.Information, job, "Creating the upload entry.");

            var jobId =
                _userService.UseLegacyAPI ?
                await LegacyCreateUploadJob(uploadConfiguration, angleConfig, job) :
                await CreateUploadJob(uploadConfiguration, angleConfig, job);

            // Cancellation is checked after the awaited call so that no further server records are
            // made for a job cancelled in the meantime.
            if (job.CancellationTokenSource.IsCancellationRequested)
            {
                return false;
            }
            if (!jobId.HasValue)
            {
                Log(LogEventLevel.Error, job, "Failed to create upload entry.");
                return false;
            }

            // The ID must be set before AddUploadFiles, which sends it with each file record, and
            // before the job is added to _allJobs, where CancelUpload matches it.
            job.UploadJobID = jobId.Value;

            Log(LogEventLevel.Information, job, "Created upload entry.");

            lock (_jobLock)
            {
                _allJobs.Add(job);
            }
            if (job.CancellationTokenSource.IsCancellationRequested)
            {
                return false;
            }

            if (!await AddUploadFiles(job, angleConfig))
            {
                return false;
            }

            UploadsChanged?.Invoke(this, new EventArgs());

            // The choice of queue is made under the lock so ProcessJobs cannot dequeue a job
            // before its file jobs are adjusted.
            lock (_jobLock)
            {
                if (job.RipFiles)
                {
                    Log(LogEventLevel.Information, job, "Enqueueing for ripping.");
                    _queuedForRipping.Enqueue(job);
                }
                else
                {
                    Log(LogEventLevel.Information, job, "Skip ripping.");

                    // Without ripping, each file counts as already ripped and RippedFile points at
                    // the source file, so the upload reads the original directly.
                    foreach (var fileJob in job.FileJobs)
                    {
                        fileJob.RipComplete = true;
                        fileJob.RippedFile = fileJob.OriginalFile;
                    }

                    _queuedForUpload.Enqueue(job);
                }
            }

            return true;
        }

        /// <summary>
        /// Creates the upload through the API and copies the returned game ID, destination server
        /// and path into the job, then returns the new upload ID as an int. Exceptions from the API
        /// call are not caught here.
        /// </summary>
        private async Task<int?> CreateUploadJob(UploadConfigurationBase uploadConfiguration, UploadAngleConfiguration angleConfig, UploadJob job)
        {
            var uploadSystem =
                _userService.UseLegacyUploads ?
                Video.Express.Models.UploadSystem.Legacy :
                Video.Express.Models.UploadSystem.Uploader;

            var createUpload = new Video.Express.Models.CreateUpload()
            {
                UploadSystem = uploadSystem,
                UploadType = uploadConfiguration.Type.ToUploadType(),
                GameId = (uint?)uploadConfiguration.Game?.GameID,
                Name = uploadConfiguration.UploadName,
                Comment = uploadConfiguration.CommentText,
                HighQuality = angleConfig.IsHD,
                Rip = job.RipFiles,
                TvSource = angleConfig.IsTV,
                Version = _configurationService.BuildAppVersion
            };
            var upload = await _videoExpressApiService.CreateUpload(createUpload);
            job.GameID = (int) upload.GameId;
            job.UploadDestination = new UploadDestination()
            {
                Server = upload.Destination,
                Path = upload.Path
            };

            return (int) upload.Id;
        }

        /// <summary>
        /// For non-game uploads a game is created from the upload name first; otherwise the
        /// configured game's ID is used. A destination given in the configuration takes precedence
        /// over one looked up by game ID. Returns false when either step yields nothing.
        /// </summary>
        private async Task<bool> LegacySetupUploadJob(UploadConfigurationBase uploadConfiguration, UploadJob job)
        {
            if (uploadConfiguration.Type == UploadType.NonGame)
            {
                Log(LogEventLevel.Information, job, $"Non-game upload - creating game.");

                var res = await _legacyUploadDataService.CreateNonGameUpload(uploadConfiguration.UploadName);
                if (!res.HasValue)
                {
                    Log(LogEventLevel.Error, job, $"Failed to create game.");

                    return false;
                }
                Log(LogEventLevel.Information, job, $"Created game.");
                job.GameID = res.Value;
            }
            else
            {
                job.GameID = uploadConfiguration.Game.GameID;
            }

            Log(LogEventLevel.Information, job, $"Getting upload destination.");
            job.UploadDestination = uploadConfiguration.Destination
                ?? await _legacyUploadDataService.GetUploadDestination(job.GameID);
            if (job.UploadDestination == null)
            {
                Log(LogEventLevel.Error, job, $"Failed to get upload destination.");

                return false;
            }

            return true;
        }

        /// <summary>
        /// Picks the legacy create call by upload type: data for box score or play-by-play, roster
        /// for rosters, and a video upload for any other type, which also passes the HD, TV,
        /// comment and rip flags.
        /// </summary>
        private async Task<int?> LegacyCreateUploadJob(UploadConfigurationBase uploadConfiguration, UploadAngleConfiguration angleConfig, UploadJob job)
        {
            if (uploadConfiguration.Type == UploadType.BoxScoreOrPlayByPlay)
            {
                return await _legacyUploadDataService.CreateDataUpload(job.GameID, job.UploadDestination.Server, job.UploadDestination.Path);
            }
            else if (uploadConfiguration.Type == UploadType.Roster)
            {
                return await _legacyUploadDataService.CreateRosterUpload(job.GameID, job.UploadDestination.Server, job.UploadDestination.Path);
            }
            
            return await _legacyUploadDataService.CreateVideoUpload(job.GameID, angleConfig.IsHD, angleConfig.IsTV, uploadConfiguration.CommentText, job.UploadDestination.Server, job.UploadDestination.Path, job.RipFiles);
        }

        /// <summary>
        /// The legacy path returns the service's result; the API path returns true once the delete
        /// call completes, and its exceptions reach the caller.
        /// </summary>
        private async Task<bool> RemoveUpload(int uploadJobID)
        {
            if (_userService.UseLegacyAPI)
            {
                return await _legacyUploadDataService.RemoveUpload(uploadJobID);
            }
            
            await _videoExpressApiService.DeleteUpload((uint)uploadJobID);
            return true;
        }

        /// <summary>
        /// Registers every file of the job at the same time and waits for all of them. Fails if any
        /// registration returns no ID or if the job was cancelled meanwhile; IDs of files that did
        /// succeed are still written to their file jobs.
        /// </summary>
        private async Task<bool> AddUploadFiles(UploadJob job, UploadAngleConfiguration angleConfig)
        {
            Log(LogEventLevel.Information, job, "Adding upload files.");

            var results = await Task.WhenAll(job.FileJobs.Select(
                async (fj) =>
                {
                    int? uploadFileID;
                    // The legacy call sends the source path only when the job is not ripped, since
                    // a ripped job uploads the local copy; the API call sends the source path in
                    // both cases.
                    if (_userService.UseLegacyAPI)
                    {
                        uploadFileID = await _legacyUploadDataService.AddUploadFile(
                            fj.Parent.UploadJobID,
                            fj.SafeFileName,
                            fj.OriginalFile.Length,
                            fj.AngleId,
                            angleConfig.AngleIndex,
                            job.RipFiles ? null : fj.OriginalFile.FullName);
                    }
                    else
                    {
                        var uploadFile = await _videoExpressApiService.CreateUploadFile(
                            (uint)fj.Parent.UploadJobID,
                            new Video.Express.Models.CreateUploadFile
                            {
                                AngleId = (uint)fj.AngleId,
                                AngleIndex = (uint)angleConfig.AngleIndex,
                                FileName = fj.SafeFileName,
                                FileSize = (ulong)fj.OriginalFile.Length,
                                OriginalPath = fj.OriginalFile.FullName
                            });
                        uploadFileID = (int) uploadFile.Id;
                    }

                    if (!uploadFileID.HasValue)
                    {
                        return false;
                    }
                    fj.UploadFileID = uploadFileID.Value;
                    return true;
                }
                ));

            // Task.WhenAll waits for every registration, so cancellation is only seen here after
            // all calls have finished.
            if (job.CancellationTokenSource.IsCancellationRequested)
            {
                return false;
            }
            if (results.Any((x)=> { return x == false; }))
            {
                Log(LogEventLevel.Error, job, "Failed to add upload files.");
                return false; ;
            }

            Log(LogEventLevel.Information, job, "Added upload files.");
            return true;
        }

        /// <summary>
        /// Timer callback. DoRip and DoUpload are started without being awaited, so this tick
        /// returns while they run. Each sets its busy flag before its first await, so the next tick
        /// sees the flag and leaves its queue alone.
        /// </summary>
        private void ProcessJobs(object state)
        {
            UploadJob toRip = null;
            lock (_jobLock)
            {
                // A rip is not started while one is running; the job stays queued for a later
                // tick.
                if (!_isRipping && _queuedForRipping.Count > 0)
                {
                    toRip = _queuedForRipping.Dequeue();
                }
            }

            if (toRip != null)
            {
                Log(LogEventLevel.Information, toRip, $"Starting rip.");
                DoRip(toRip);
            }

            UploadJob toUpload = null;
            lock (_jobLock)
            {
                // The same one-at-a-time rule applies to uploads, checked against _isUploading.
                if (!_isUploading && _queuedForUpload.Count > 0)
                {
                    toUpload = _queuedForUpload.Dequeue();
                }
            }

            if (toUpload != null)
            {
                Log(LogEventLevel.Information, toUpload, $"Starting upload.");
                DoUpload(toUpload);
            }
        }

        /// <summary>
        /// Forwards to the job's own logger, adding the calling method name and source line that
        /// the compiler fills in through the caller attributes.
        /// </summary>
        private void Log(LogEventLevel level, UploadJob job, string message, Exception exception = null, [CallerMemberName] string method = "", [CallerLineNumber] int lineNumber = 0)
        {
            job.Log(level, message, exception, method, lineNumber);
        }

        /// <summary>
        /// Copies each source file into "&lt;root&gt;\&lt;id&gt;\&lt;SafeFileName&gt;" and reports
        /// progress. A cancellation or any file error stops the whole rip with no marker written.
        /// When every file is copied, the marker is written and the job moves to the upload queue.
        /// </summary>
        private async Task<bool> DoRip(UploadJob job)
        {
            lock (_jobLock)
            {
                // A job that reaches this point while another rip runs goes back to the end of the
                // rip queue.
                if (_isRipping)
                {
                    _queuedForRipping.Enqueue(job);
                    return false;
                }
                _isRipping = true;
            }
            try
            {

                Log(LogEventLevel.Information, job, $"Ripping.");

                var outputFolder = _fileService.Combine(RootUploadDirectory, job.UploadJobID.ToString(System.Globalization.CultureInfo.InvariantCulture));
                if (!_fileService.DirectoryExists(outputFolder))
                {
                    _fileService.CreateDirectory(outputFolder);
                }

                foreach (var fileJob in job.FileJobs)
                {
                    Log(LogEventLevel.Information, job, $"Ripping file {fileJob.OriginalFile.Name}.");

                    var inputPath = fileJob.OriginalFile.FullName;
                    var outputPath = _fileService.Combine(outputFolder, fileJob.SafeFileName);

                    try
                    {
                        // Copies in 1 MiB (1,048,576-byte) chunks; e.g. a 2.5 MiB file takes reads
                        // of 1 MiB, 1 MiB and 0.5 MiB plus a final read of 0, which ends the loop
                        // after four passes and four progress events.
                        var buffer = new byte[1024 * 1024];
                        fileJob.BytesRipped = 0;

                        using (var inputStream = _fileService.Read(inputPath, blocking: false))
                        using (var outputStream = _fileService.Write(outputPath, create: true))
                        {
                            int bytesRead;
                            do
                            {
                                // The zero-byte read that ends the file still goes through the
                                // write and progress steps once before the loop condition stops
                                // it.
                                bytesRead = await inputStream.ReadAsync(buffer, 0, buffer.Length);
                                await outputStream.WriteAsync(buffer, 0, bytesRead);
                                fileJob.BytesRipped += bytesRead;

                                // Cancellation is checked after each chunk, so a cancelled job
                                // leaves a partial copy and no marker file.
                                if (job.CancellationTokenSource.IsCancellationRequested)
                                {
                                    return false;
                                }

                                // Exceptions from progress subscribers are swallowed here so that
                                // they cannot stop the copy loop.
                                try
                                {
                                    RipProgressChanged?.Invoke(this, new RipProgressArgs
                                    {
                                        UploadJobID = job.UploadJobID,
                                        Complete = job.RipComplete,
                                        Percent = job.PercentRipped
                                    });
                                }
                                catch
                                {
                                }
                            }
                            while (bytesRead > 0);
                        }

                        // From here the upload reads the local copy rather than the source file.
                        fileJob.RipComplete = true;
                        fileJob.RippedFile = _fileService.GetFile(outputPath);
                        RipProgressChanged?.Invoke(this, new RipProgressArgs
                        {
                            UploadJobID = job.UploadJobID,
                            Complete = job.RipComplete,
                            Percent = job.PercentRipped
                        });
                    }
                    catch (Exception ex)
                    {
                        Log(LogEventLevel.Error, job, $"Failed ripping file {fileJob.OriginalFile.Name} ({ex.ToString()}).", ex);

                        return false;
                    }

                    Log(LogEventLevel.Information, job, $"Done ripping file {fileJob.OriginalFile.Name} to {outputPath}.");
                }

                // The marker is written only after every file is copied; ContinueUpload and
                // IsRipComplete depend on it to tell a finished rip from a partial one.
                MarkRipAsComplete(job.UploadJobID);

                Log(LogEventLevel.Information, job, $"Done ripping.");

                lock (_jobLock)
                {
                    _queuedForUpload.Enqueue(job);
                }
            }
            catch (Exception ex)
            {
                Log(LogEventLevel.Error, job, $"Error ripping.", ex);
                return false;
            }
            finally
            {
                // Runs on every exit path, including the early returns for cancellation and
                // per-file errors, so the next queued rip can start.
                _isRipping = false;
            }
            return true;
        }

        /// <summary>
        /// Sends a job through the legacy or current upload process according to its upload system.
        /// A job that arrives while another upload runs is re-queued. The finally block releases
        /// the upload slot, raises UploadsChanged and deletes the job's local folder when the job
        /// reports it needs cleanup.
        /// </summary>
        private async Task<bool> DoUpload(UploadJob job)
        {
            if (!LockUpload())
            {
                lock (_jobLock)
                {
                    _queuedForUpload.Enqueue(job);
                }
                return false;
            }
            try
            {

                var uploadProcess = job.UploadSystem == Video.Express.Models.UploadSystem.Legacy
                    ? _legacyUploadProcess
                    : _uploadProcess;
                // Progress reports from the upload process are re-raised as UploadProgressChanged
                // on the callback's thread.
                await uploadProcess.Upload(job,
                    (UploadProgressArgs progress) =>
                    {
                        UploadProgressChanged?.Invoke(this, progress);
                    });

                Log(LogEventLevel.Information, job, $"Uploaded all files. Files = {job.FileJobs.Count} TotalBytes = {job.BytesUploadedTotal} SessionBytes = {job.BytesUploadedSession}, MbpsSession = {job.Mbps}.");
                return true;
            }
            catch (System.Threading.Tasks.TaskCanceledException)
            {
                Log(LogEventLevel.Error, job, "Upload was cancelled.");
                return false;
            }
            catch (Exception ex)
            {
                Log(LogEventLevel.Error, job, $"Failed to upload.", ex);
                return false;
            }
            finally
            {
                // The slot is released before the event and cleanup, so the next timer tick can
                // start another upload.
                UnlockUpload();

                UploadsChanged?.Invoke(this, new EventArgs());

                if (job.NeedsCleanup())
                {
                    CleanUpJob(job);
                }
            }
        }

        /// <summary>
        /// Deletes the job's folder files and then the folder; the first failure stops the cleanup
        /// and is logged. A missing folder ends the call without the completion log entry.
        /// </summary>
        private void CleanUpJob(UploadJob job)
        {
            Log(LogEventLevel.Information, job, $"Starting cleanup.");

            try
            {
                var dir = _fileService.Combine(RootUploadDirectory, job.UploadJobID.ToString(System.Globalization.CultureInfo.InvariantCulture));
                if (!_fileService.DirectoryExists(dir))
                {
                    return;
                }

                foreach (var file in _fileService.GetFiles(dir))
                {
                    _fileService.Delete(file);
                }
                _fileService.Delete(dir);

                Log(LogEventLevel.Information, job, $"Cleanup done.");
            }
            catch (Exception ex)
            {
                Log(LogEventLevel.Error, job, $"Error during cleanup.", ex);
            }
        }

        /// <summary>
        /// Writes the current local time in invariant format to the marker file; only the file's
        /// existence is checked in this class.
        /// </summary>
        private void MarkRipAsComplete(int uploadJobID)
        {
            var outputFolder = _fileService.Combine(RootUploadDirectory, uploadJobID.ToString(System.Globalization.CultureInfo.InvariantCulture));
            var ripFinishedFlagFile = _fileService.Combine(outputFolder, RipCompleteMarker);
            _fileService.WriteAllText(ripFinishedFlagFile, DateTime.Now.ToString(System.Globalization.CultureInfo.InvariantCulture));
        }

        /// <summary>
        /// Rebuilds file jobs from stored file records. For a ripped job, RippedFile points into
        /// "&lt;root&gt;\&lt;id&gt;\&lt;FileName&gt;" and the file counts as ripped; otherwise
        /// RippedFile is the recorded source path. OriginalFile stays null when no source path is
        /// recorded.
        /// </summary>
        private void SetFiles(UploadJob job, IEnumerable<UploadFileDTO> files)
        {
            var localDir = _fileService.Combine(RootUploadDirectory, job.UploadJobID.ToString(System.Globalization.CultureInfo.InvariantCulture));
            job.FileJobs = files.Select(
                file => new UploadFileJob()
                {
                    Parent = job,
                    CancellationToken = job.CancellationTokenSource.Token,
                    UploadFileID = file.UploadFileID,
                    RippedFile = _fileService.GetFile((job.RipFiles ? _fileService.Combine(localDir, file.FileName) : file.OriginalPath)),
                    RipComplete = job.RipFiles,
                    SafeFileName = file.FileName,
                    OriginalFile = string.IsNullOrEmpty(file.OriginalPath) ? null : _fileService.GetFile(file.OriginalPath),
                    BytesFileSize = Convert.ToInt64(file.FileSize)
                }
                ).ToList();
        }

        /// <summary>
        /// A legacy job that is not ripped, and none of whose files has a recorded source path, is
        /// switched to ripped, so SetFiles looks for its files in the local rip folder. If even one
        /// file has a path, the item is left as it is. The item is changed in place.
        /// </summary>
        private static void FixLegacyUploadJobRipFiles(UploadItem uploadItem, UploadFileDTO[] files)
        {
            if (!uploadItem.RipFiles && uploadItem.UploadSystem == Video.Express.Models.UploadSystem.Legacy)
            {
                if (files.All((x) => { return string.IsNullOrEmpty(x.OriginalPath); }))
                {
                    uploadItem.RipFiles = true;
                }
            }
        }
    }
}
