using Serilog;
using Pelberia.VideoExpress.Model;
using Pelberia.VideoExpress.Model.Extensions;
using Pelberia.VideoExpress.Model.Interfaces;
using Pelberia.VideoExpress.Model.Models;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;

namespace Pelberia.VideoExpress.Services
{
  public class DownloadService : IDownloadService
  {
    public event EventHandler DownloadChanged;
    public event EventHandler ProgressChanged;
    public event EventHandler<DownloadError> DownloadError;
    
    private IConfigurationService _configurationService;
    private IUserService _userService;
    private IDownloadDataService _downloadDataService;
    private IDownloadLocationService _downloadLocationService;
    private IDownloadFileServiceRepository _downloadFileServiceRepository;

    private int initialOrderCounter;
    private ConcurrentList<DownloadJob> jobs = new ConcurrentList<DownloadJob>();

    /// <summary>
    /// Constructor
    /// </summary>
    /// <param name="configurationService"></param>
    /// <param name="userService"></param>
    public DownloadService(IConfigurationService configurationService, IUserService userService, IDownloadFileServiceRepository downloadFileServiceFactory, IDownloadLocationService downloadLocationService, IDownloadDataService downloadDataService)
    {
      _configurationService = configurationService;
      _userService = userService;
      _downloadDataService = downloadDataService;
      _downloadLocationService = downloadLocationService;
      _downloadFileServiceRepository = downloadFileServiceFactory;

      // A finished file changes the queue, so pausing is recalculated and the next waiting file
      // can start.
      _downloadFileServiceRepository.FileComplete += (s, e) => DownloadQueueChanged?.Invoke(this, new EventArgs());
      // Every queue change (add, remove, reorder, file complete) recalculates which files are
      // paused.
      DownloadQueueChanged += (s, e) => UpdatePausedFiles();
      DownloadError += (s, e) => LogError(e);

      Func<Task> checkProgress = () => CheckProgress();
      Task.Run(() => checkProgress.AwaitAndRetry());
    }
    
    /// <summary>
    /// Return the current list of downloads (in progress or waiting).
    /// </summary>
    /// <returns></returns>
    public Dictionary<int, DownloadProgress> GetProgress()
    {
      try
      { 
        // Jobs that have no ID yet, or no files yet, are left out.
        return jobs.Unsorted.Where(x => x.Config.DownloadJobID > 0).Where(x => x.FileCount > 0).ToDictionary(x => x.Config.DownloadJobID, x => x.Progress);
      }
      catch (Exception e)
      {
        RaiseError(e, method: nameof(GetProgress));
        return null;
      }
    }

    /// <summary>
    /// Cancel one or more active downloads.
    /// </summary>
    /// <param name="downloadJobIDs"></param>
    /// <returns></returns>
    public void Cancel(IEnumerable<int> downloadJobIDs)
    {
      Task.Run(async () =>
      {
        try
        {
          // A null or empty list cancels every job the data service still knows about, not only
          // the ones in memory.
          if (downloadJobIDs.IsNullOrEmpty())
            downloadJobIDs = (await _downloadDataService.GetConfig()).Select(x => x.DownloadJobID).ToList();

          // Stored records are deleted before the in-memory jobs are cancelled, so a Resume
          // running at the same time will not find them again.
          var deleteTasks =
            from j in downloadJobIDs
            select _downloadDataService.Delete(j);
          await Task.WhenAll(deleteTasks);

          var removed = false;
          foreach (var d in downloadJobIDs)
          {
            if (jobs.TryRemove(d, out DownloadJob j))
            {
              removed = true;
              j.Cancel();
            }
          }

          if (removed)
            DownloadQueueChanged?.Invoke(this, new EventArgs());
          DownloadChanged?.Invoke(this, new EventArgs());
        }
        catch (Exception e)
        {
          RaiseError(e, fatal: true, method: nameof(Cancel));
        }
      });
    }


    /// <summary>
    /// Start downloading the specified configuration.
    /// </summary>
    /// <param name="downloadConfiguration"></param>
    /// <returns></returns>
    public void Download(DownloadConfiguration downloadConfiguration)
    {
      // The order number is taken on the calling thread, before the background task starts, so
      // jobs queued one after another keep the order of the calls even if their tasks run out of
      // order.
      var order = Interlocked.Increment(ref initialOrderCounter);
      Task.Run(async () =>
      {
        try
        {
          await CreateDownload(downloadConfiguration);
          // TryAdd fails when a job with this ID is already queued, so calling Download or Resume
          // twice never starts a second copy of the same job.
          var j = AddJob(downloadConfiguration, order);
          if (j == null)
            return;
          await DownloadWithRetry(j);
        }
        catch (Exception e)
        {
          RaiseError(e, fatal: true);
        }
      });
    }

    

    /// <summary>
    /// Pause all downloads.
    /// </summary>
    /// <returns></returns>
    public void Pause()
    {
      Task.Run(() =>
      {
        try
        {
          // Pause cancels and removes every job but keeps their stored records, so Resume can
          // rebuild them later from GetConfig.
          jobs.Clear(x => x.Cancel());
        }
        catch (Exception e)
        {
          RaiseError(e, method: nameof(Pause));
        }
      });
    }

    /// <summary>
    /// Resume incomplete downloads.
    /// </summary>
    /// <returns></returns>
    public void Resume()
    {
      Task.Run(async () =>
      {
        try
        {
          (await _downloadDataService.GetConfig())
            .ForEach(x => Download(x));

          DownloadChanged?.Invoke(this, new EventArgs());
        }
        catch (Exception e)
        {
          RaiseError(e, fatal: true, method: nameof(Resume));
        }
      });
    }

    /// <summary>
    /// Reorder the download queue.
    /// </summary>
    /// <param name="downloadJobIds"></param>
    public void Reorder(IEnumerable<int> downloadJobIds)
    {
      Task.Run(() =>
      {
        try
        {
          var jobIds = downloadJobIds.ToList();
          Log.Debug("Reordering jobs: ({JobOrder})", jobIds.JoinWith(","));
          jobs.SetOrder(jobIds);

          DownloadQueueChanged?.Invoke(this, new EventArgs());
        }
        catch (Exception e)
        {
          RaiseError(e, method: nameof(Reorder));
        }
      });
    }

    /// <summary>
    /// Get the incomplete files of all jobs in queue order.
    /// </summary>
    private IEnumerable<DownloadJobFile> downloadQueue =>
      jobs.Sorted
      .SelectMany(x => x.Files.Where(y => !y.Complete));

    /// <summary>
    /// DownloadQueueChanged event: Pause/Unpause downloads in accordance with the DownloadMaxFiles setting.
    /// </summary>
    private event EventHandler DownloadQueueChanged;
    private void UpdatePausedFiles()
    {
      try
      {
        DownloadJob first = null;
        var max = 0;
        downloadQueue.Foreach(x =>
        {
          // The first incomplete file fixes which job is active, so a job whose files are all
          // complete drops out of the queue and the next job takes over.
          first = first ?? x.Job;
          // Only files of the first job in queue order may run, and at most DownloadMaxFiles of
          // them; every later file and every later job stays paused. With DownloadMaxFiles = 3 and
          // job A holding 5 incomplete files, A's first three run and everything after them is
          // paused.
          x.Paused = max++ >= _configurationService.DownloadMaxFiles || x.Job != first;
        });

        // Only the leading run of unpaused files is logged, and it matches the files allowed to
        // run.
        var q = downloadQueue.TakeWhile(x => !x.Paused).Select(x => $"{x.JobID}/{x.LocalName}").ToList();
        Log.Debug("DownloadService: UpdatePausedFiles: ({DownloadQueue})", q.JoinWith(","));
      }
      catch (Exception e)
      {
        Log.Error(e, e.FullDetails());
      }
    }      

    /// <summary>
    /// Gather progress for all running downloads at regular intervals.
    /// </summary>
    /// <returns></returns>
    async Task CheckProgress()
    {
      while (true)
      {
        // Progress is sampled and the event raised once per second, for the life of the service.
        await Task.Delay(1000);
        foreach (var job in jobs.Unsorted)
        {
          job.CheckProgress();
        }
        ProgressChanged?.Invoke(this, new EventArgs());
      }
    }

    /// <summary>
    /// Create the download if it doesn't exist 
    /// </summary>
    /// <param name="downloadConfiguration"></param>
    /// <returns></returns>
    private async Task CreateDownload(DownloadConfiguration downloadConfiguration)
    {
      // ID 0 marks a job with no stored record yet; the new ID has to be set before AddJob,
      // because jobs are keyed by it.
      if (downloadConfiguration.DownloadJobID == 0)
      {
        var id = await _downloadDataService.Create(downloadConfiguration);
        Log.Debug("DownloadService: {DownloadJobID}: CreateDownload: Created new job", id);
        downloadConfiguration.DownloadJobID = id;
        DownloadChanged?.Invoke(this, new EventArgs());
      }

      //Key the locations by download job ID in case the same game is being downloaded more than once.
      if (!_downloadLocationService.HasLocation(downloadConfiguration.DownloadJobID) && !downloadConfiguration.DirectoryName.IsNullOrEmpty())
      {
        _downloadLocationService.SetLocation(downloadConfiguration.DownloadJobID, downloadConfiguration.DirectoryName);
      }

      // An incomplete job is reloaded from its stored config, so any settings that were saved win
      // over the values passed in.
      if (downloadConfiguration.Incomplete)
      {
        var config = (await _downloadDataService.GetConfig(downloadConfiguration.DownloadJobID)).First();
        downloadConfiguration.CopyFrom(config);
      }
    }

    private DownloadJob AddJob(DownloadConfiguration downloadConfiguration, int order)
    {
      var j = new DownloadJob()
      {
        Config = downloadConfiguration
      };
      if (jobs.TryAdd(j.Config.DownloadJobID, j, order))
      {
        Log.Debug("DownloadService: {DownloadJobID}: AddJob: Added new job", downloadConfiguration?.DownloadJobID);
        return j;
      }
      return null;
    }

    private IEnumerable<DownloadJobFile> AddFiles(DownloadJob job, IEnumerable<DownloadFile> files)
    {
      if (files.IsNullOrEmpty())
        return Enumerable.Empty<DownloadJobFile>();

      var newFiles = job.AddFiles(files).ToList();
      // The queue is recalculated only when files were actually added, so a poll that finds
      // nothing new changes no pause state.
      if (!newFiles.IsNullOrEmpty())
      {
        Log.Debug("DownloadService: {DownloadJobID}: AddFiles: {FileCount} new files", job?.Config?.DownloadJobID, newFiles.Count);
        DownloadQueueChanged?.Invoke(this, new EventArgs());
      }
      return newFiles;
    }

    /// <summary>
    /// Start one or more downloads, handling initial errors and retries
    /// </summary>
    /// <param name="j"></param>
    /// <returns></returns>
    public async Task DownloadWithRetry(DownloadJob j)
    {
      Log.Debug("DownloadService: {DownloadJobID}: DownloadWithRetry: {DownloadConfiguration}", j?.Config?.DownloadJobID, j?.Config?.ToString());
      await new Func<Task>(async () =>
        {
          //Capture this variable since we don't know when it might be reused.
          var job = j;
          // With no live downloads this returns null straight away, and WaitForLastFile then asks
          // for the status itself.
          var initialStatus = await (WaitForFirstFile(j));
          await WaitForLastFile(job, initialStatus);
          await WaitForAllDownloads(j);
          // A cancelled job raises no completion change.
          if (!j.CancellationToken.IsCancellationRequested)
            DownloadChanged?.Invoke(this, new EventArgs());
        }).AwaitAndRetry(
          cancel: j.CancellationToken,
          onError: x => RaiseError(x, method: nameof(DownloadWithRetry)));
    }

    /// <summary>
    /// Get a list of all files for the file types the user has selected, and add any missing files to the queue.
    /// </summary>
    /// <returns>boolean: true, if all files have been queued</returns>
    private async Task<bool> DownloadNewFiles(DownloadJob job)
    {
      List<DownloadFile> manifest = await _downloadDataService.GetFiles(job.Config);
      if (manifest.IsNullOrEmpty())
        return false;

      //Filter out 0-length files
      var nonEmptyManifest = manifest.Where(x => x.FileSize > 0).ToList();

      // AddFiles returns only files the job did not already have, so each file gets one download
      // task even though the manifest is polled again and again.
      var newFiles = AddFiles(job, nonEmptyManifest);
      foreach (var f in newFiles)
      {
        var fileService = _downloadFileServiceRepository.Get(job.Config.DownloadJobID, f.Uri);
        f.Task = fileService.Download(f);
      }

      // Returns false while the manifest still lists any 0-length file, so the job keeps polling
      // until every file has a size.
      return nonEmptyManifest.Count == manifest.Count;
    }

    /// <summary>
    /// Wait for the first file to download.
    /// Retry until complete or cancelled.
    /// </summary>
    /// <param name="job"></param>
    /// <returns></returns>
    private async Task<DownloadStatus> WaitForFirstFile(DownloadJob job)
    {
      if (!job.Config.Type.HasLiveDownloads())
        return null;

      Log.Debug("DownloadService: {DownloadJobID}: WaitForFirstFile", job?.Config?.DownloadJobID);
      while (!job.CancellationToken.IsCancellationRequested)
      {
        var status = await _downloadDataService.GetStatus(job.Config.GameID, job.Config.DownloadJobID);
        if (job.Config.Type.IsFirstFileReady(status))
        {
          // The upload ID and server are filled in only when missing, so values loaded from a
          // stored config are kept.
          if (job.Config.Type.HasRawFiles() && (job.Config.UploadJobID == null || job.Config.UploadJobID == 0)) {
            Log.Debug("DownloadService: {DownloadJobID}: WaitForFirstFile: Got UploadJobID = {UploadJobID}", job?.Config?.DownloadJobID, status.UploadJobID);
            job.Config.UploadJobID = status.UploadJobID;
          }

          if (job.Config.Type.HasRawFiles() && string.IsNullOrWhiteSpace(job.Config.Server))
          {
            job.Config.Server = status.Server;
          }
          return status;
        }
        //If the game time is > 2 days ago, use a shorter delay so the job is cleaned up faster.
        var delayMultiplier = job.Config.GameTime?.CompareTo(DateTime.UtcNow.AddDays(-2)).Equals(-1) == true ? 1 : 60;
        await Task.Delay(60000 * delayMultiplier, job.CancellationToken); 
      }
      return null;
    }

    /// <summary>
    /// Wait for the last file to be created.
    /// Retry every 5 minutes until complete or cancelled.
    /// </summary>
    /// <param name="job"></param>
    /// <returns></returns>
    private async Task<bool> WaitForLastFile(DownloadJob job, DownloadStatus initialStatus = null)
    {
      Log.Debug("DownloadService: {DownloadJobID}: WaitForLastFile", job?.Config?.DownloadJobID);
      while (!job.CancellationToken.IsCancellationRequested)
      {
        // While any of this job's files is paused, the manifest is not polled; the job just checks
        // again each minute.
        if (job.Files.Any(x => x.Paused))
          await Task.Delay(60000, job.CancellationToken);
        else
        {
          // The status from WaitForFirstFile is used for the first pass only, and later passes
          // fetch a fresh one.
          var status = initialStatus ?? await _downloadDataService.GetStatus(job.Config.GameID, job.Config.DownloadJobID);
          initialStatus = null;
          if (await DownloadNewFiles(job))
          {
            // The job counts as finished only after a full manifest was queued and the status says
            // the last file is ready; otherwise it polls again after 5 minutes.
            if (job.Config.Type.IsLastFileReady(status))
              return true;
          }

          await Task.Delay(300000, job.CancellationToken);
        }
      };
      return false;
    }

    /// <summary>
    /// Wait for all files to download.
    /// </summary>
    /// <param name="job"></param>
    /// <returns></returns>
    private async Task<bool> WaitForAllDownloads(DownloadJob job)
    {
      Log.Debug("DownloadService: {DownloadJobID}: WaitForAllDownloads", job?.Config?.DownloadJobID);

      // Only files that were given a download task are awaited.
      var tasks = job.Files.Select(x => x.Task).Where(x => x != null).ToArray();
      Log.Debug("DownloadService: {DownloadJobID}: WaitForAllDownloads: Waiting for {FileCount} tasks", job?.Config?.DownloadJobID, tasks.Length);

      await Task.WhenAll(tasks);
      if (!job.CancellationToken.IsCancellationRequested)
      {
        Log.Debug("DownloadService: {DownloadJobID}: WaitForAllDownloads: Job Complete", job?.Config?.DownloadJobID);
        await _downloadDataService.Update(job.Config.DownloadJobID, 100, true, job.MaxMbps);
        // The job is marked complete and removed from the queue only when it was not cancelled, so
        // a paused or cancelled job stays stored and can be resumed.
        jobs.TryRemove(job.Config.DownloadJobID);

        //Cleanup the temp folder for this job if it exists.
        CleanupTemp(job.Config.DownloadJobID);
      }
      else
      {
        Log.Debug("DownloadService: {DownloadJobID}: WaitForAllDownloads: Job Cancelled", job?.Config?.DownloadJobID);
      }
      return true;
    }

    private void CleanupTemp(int downloadJobID)
    {
      var tmpDir = Path.Combine(_downloadLocationService.GetLocation(downloadJobID), "temp");
      if (Directory.Exists(tmpDir))
      {
        try
        {
          // The non-recursive Delete fails when the folder still holds anything; that failure is
          // logged as a warning and the job still completes.
          Directory.Delete(tmpDir);
        }
        catch (Exception e)
        {
          Log.Warning(e, "DownloadService: {DownloadJobID}: CleanupTemp: Failed to delete {TempDir}", downloadJobID, tmpDir);
        }
      }
    }


    /// <summary>
    /// Handle downloads exceptions
    /// </summary>
    /// <param name="e"></param>
    private void LogError(DownloadError e)
    {
      try
      {
        Log.Error(e.Error, e.Error.FullDetails());
      }
      catch { } // Don't allow the error event to fail.
    }

    /// <summary>
    /// Post a download error
    /// </summary>
    /// <param name="error"></param>
    /// <param name="job"></param>
    /// <param name="file"></param>
    /// <param name="fatal"></param>
    /// <param name="method"></param>
    private void RaiseError(Exception error, DownloadJob job = null, DownloadJobFile file = null, bool fatal = false, [CallerMemberName] string method = null)
    {
      DownloadError?.Invoke(this, new DownloadError() { Error = error, Job = job, File = file, Fatal = fatal, Method = method });
    }
  }
}
