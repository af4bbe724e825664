/*
 * Uploads each file of an upload job in parts. The server is asked for the parts still pending;
 * each part is read from disk, PUT to its URL and marked complete, and then the whole file is
 * completed with an optional CRC-32C. The upload pool paces the work through its task, read and
 * upload waits. The speed tracker receives every chunk's length and error flag and feeds progress
 * back through the caller's callback. Files go strictly in order, and the first file that fails or
 * is cancelled ends the job with false.
 */
using Crc32C;
using Serilog;
using Serilog.Events;
using Pelberia.VideoExpress.Model.Extensions;
using Pelberia.VideoExpress.Model.Interfaces;
using Pelberia.VideoExpress.Model.Mappings;
using Pelberia.VideoExpress.Model.Models;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using System.Web;

namespace Pelberia.VideoExpress.Services
{
    public class LegacyUploadProcess : ILegacyUploadProcess, IUploadProcess
    {
        /// <summary>
        /// Throttles LogStatus to one line per minute; it is shared by all files handled by this
        /// instance.
        /// </summary>
        private DateTime? _lastStatus;
        private readonly ILegacyUploadDataService _legacyUploadDataService;
        private readonly IUploadPool UploadPool;
        private readonly IConfigurationService ConfigurationService;
        private readonly IFileService FileService;

        /// <summary>
        /// The file list and progress are set up before any data moves. Finish runs in finally,
        /// before the tracker is disposed, so a final speed update is always attempted.
        /// </summary>
        public async Task<bool> Upload(UploadJob job, Action<UploadProgressArgs> onUploadProgressUpdated)
        {
            var files = await _legacyUploadDataService.GetFiles(job.UploadJobID);
            job.SetProgress(files);
            job.StartTime = DateTime.Now;
            using var speedTracker = new UploadSpeedTracker(
                trackingInterval: ConfigurationService.UploadSpeedTrackingInterval,
                updateInterval: ConfigurationService.UploadSpeedUpdateInterval,
                updateAction: (speed, isFinal) => { onUploadProgressUpdated?.Invoke(job.GetProgress(speed, isFinal)); });
            try
            {
                return await Upload(job, speedTracker);
            }
            finally
            {
                speedTracker.Finish();
            }
        }

        private async Task<bool> Upload(UploadJob job, UploadSpeedTracker speedTracker)
        {
            foreach (var file in job.FileJobs)
            {
                job.Log(LogEventLevel.Information, "Uploading " + file.SafeFileName + ".");
                try
                {
                    // file.Log in the finally runs for every file attempted, whether it succeeded,
                    // failed or was cancelled.
                    if (!(await Upload(file, speedTracker)))
                    {
                        // Cancellation is logged as information and other failures as errors; both
                        // stop the remaining files.
                        if (job.CancellationTokenSource.IsCancellationRequested)
                            job.Log(LogEventLevel.Information, "Cancelled uploading " + file.SafeFileName + ".");
                        else
                            job.Log(LogEventLevel.Error, "Failed to upload " + file.SafeFileName + ".");
                        return false;
                    }
                }
                catch (TaskCanceledException)
                {
                    job.Log(LogEventLevel.Information, "Cancelled uploading " + file.SafeFileName + ".");
                    return false;
                }
                finally
                {
                    file.Log();
                }
            }
            return true;
        }

        private async Task<bool> Upload(UploadFileJob file, IUploadSpeedTracker tracker)
        {
            // Runs on the thread pool and retries the whole file pass every 10 s until it succeeds
            // or the file is cancelled. Each pass asks the server again for pending parts, so
            // chunks it has already recorded as complete are not listed again.
            return await Task.Run(async () =>
            {
                while (!file.Cancelled())
                {
                    try
                    {
                        await file.DelayForFileExists();

                        // The CRC is computed before any chunk is sent, by reading the whole file.
                        var crc = TryCrc32(file);

                        var tasks = new List<Task<bool>>();
                        // One task is started per part, and the loop awaits the pool after each
                        // start so the pool can hold back further reads.
                        foreach (var f in PartsQueue(file))
                        {
                            tasks.Add(UploadChunk(file, f, tracker));
                            await UploadPool.WaitForTasks(file);
                            LogStatus(file);
                        }
                        await UploadPool.WaitForIdle(file);
                        await Task.WhenAll(tasks);
                        // The file is completed only if every chunk task returned true; otherwise
                        // control falls through to the retry delay.
                        if (!tasks.Any(t => t.Result == false))
                        {
                            var hash = crc.Success ? crc.Hash.ToString(CultureInfo.InvariantCulture) : "";
                            if (await _legacyUploadDataService.Complete(file.UploadFileID, hash))
                            {
                                file.UploadComplete = true;
                                await _legacyUploadDataService.UpdateProgress(file);
                                return true;
                            }
                        }
                    }
                    catch (Exception x)
                    {
                        // Cancellation ends the file without a retry; any other exception is
                        // logged and the pass is retried.
                        if (x is OperationCanceledException)
                            return false;
                        Log.Error(x, "UploadFileServiceAws: Upload Error" + Environment.NewLine + x.FullDetails());
                    }
                    if (file.Cancelled())
                        return false;
                    await Task.Delay(10000);
                }
                return false;
            });
        }

        private void LogStatus(UploadFileJob file)
        {
            try
            {
                if (!_lastStatus.HasValue || DateTime.UtcNow > _lastStatus.Value.AddMinutes(1))
                {
                    Log.Information("LogStatus: " + file.UploadFileID.ToString() + ": " + UploadPool.ToString());
                    _lastStatus = DateTime.UtcNow;
                }
            }
            catch (Exception x)
            {
                Log.Error(x, "LogStatus: Error" + Environment.NewLine + x.FullDetails());
            }
        }

        public LegacyUploadProcess(ILegacyUploadDataService legacyUploadDataService, IUploadPool uploadPool, IConfigurationService configurationService, IFileService fileService)
        {
            _legacyUploadDataService = legacyUploadDataService;
            UploadPool = uploadPool;
            ConfigurationService = configurationService;
            FileService = fileService;
        }

        /// <summary>
        /// Synchronous iterator that blocks on async calls, yielding pages of up to 100 parts. It
        /// ends on cancellation, when the uploaded bytes equal the file size, or when a page comes
        /// back empty. While the pool reports MaxUploads it only waits and checks again without
        /// fetching. Pages advance 0, 100, 200 and so on.
        /// </summary>
        private IEnumerable<UploadFilePart> PartsQueue(UploadFileJob file)
        {
            int skip = 0;
            int take = 100;
            int iteration = 0;
            while (!file.Cancelled())
            {
                if (!file.DelayForFileId())
                {
                    file.DelayForFileExists().Wait();

                    if (file.BytesUploadedTotal == file.BytesFileSize)
                        break;

                    if (UploadPool.MaxUploads)
                    {
                        file.Delay(10);
                    }
                    else
                    {
                        var parts = _legacyUploadDataService.GetParts(file.UploadFileID, skip, take).Result;
                        if (parts.IsNullOrEmpty())
                            break;
                        Log.Information($"Returning {parts.Count} parts (skip={skip}) ({parts.Select(x => x.Index).JoinWith(",")})");
                        foreach (var f in parts)
                            yield return f;
                        iteration++;
                        skip += 100;
                        file.Delay(100); // Give the speed tracker a chance to catch the fact that the last chunk finished
                    }
                }
            }
        }

        /// <summary>
        /// Returns true only when both the PUT and the chunk completion succeed; only then are the
        /// bytes credited and progress posted. The read lock is taken first and the upload lock
        /// inside it, so the chunk is read before an upload slot is claimed.
        /// </summary>
        private async Task<bool> UploadChunk(UploadFileJob file, UploadFilePart part, IUploadSpeedTracker tracker = null)
        {
            var error = true;
            try
            {
                Log.Information("UploadChunk: Start: (" + part.Index.ToString() + ")");
                using (var readLock = await UploadPool.WaitToRead(file, part))
                {
                    if (readLock.Failed)
                        return false;

                    var chunk = await FileService.ReadChunk(file, part);

                    using (var uploadLock = await UploadPool.WaitToUpload(file, part))
                    {
                        if (uploadLock.Failed)
                            return false;

                        Log.Information("UploadChunk: Put: (" + part.Index.ToString() + ")");

                        if (await _legacyUploadDataService.PutChunk(part.Url, chunk.Chunk, chunk.amountRead, file.CancellationToken))
                        {
                            if (await _legacyUploadDataService.Complete(file.UploadFileID, part.Index, ""))
                            {
                                file.AddBytes(chunk.amountRead);
                                Log.Information("UploadChunk: Complete: (" + part.Index.ToString() + ")");

                                await _legacyUploadDataService.UpdateProgress(file);
                                error = false;
                                return true;
                            }
                        }
                    }
                }
            }
            catch (Exception x)
            {
                error = true;
                Log.Error(x, $"UploadChunk: Error: (" + part.Index.ToString() + ")" + Environment.NewLine + x.FullDetails());
                // For this storage error a transfer reset is requested and the exception is
                // rethrown, so the file-level loop logs it and retries after its delay.
                if (x.Message.Contains("The specified upload does not exist. The upload ID may be invalid, or the upload may have been aborted or completed."))
                {
                    string uploadId = "";
                    await _legacyUploadDataService.Reset(file.UploadFileID, uploadId);
                    throw;
                }
            }
            finally
            {
                // Runs on every path, so the tracker sees each part's length together with whether
                // it failed.
                tracker?.Add(part.Length, error);
            }
            return false;
        }

        /// <summary>
        /// Returns (0, false) when hashing is disabled, the file is cancelled or reading throws;
        /// the caller then sends an empty hash.
        /// </summary>
        private (uint Hash, bool Success) TryCrc32(UploadFileJob file)
        {
            try
            {
                if (!ConfigurationService.UploadComputeHash)
                    return (0, false);
                if (file.Cancelled())
                    return (0, false);
                uint hash = 0;
                foreach (var chunk in FileService.ReadChunks(file, ConfigurationService.UploadChunkSize))
                    hash = Crc32CAlgorithm.Append(hash, chunk.Item1, 0, (int)chunk.Item2);
                return (hash, true);
            }
            catch (Exception x)
            {
                Log.Error(x, x.FullDetails());
            }
            return (0, false);
        }
    }
}
