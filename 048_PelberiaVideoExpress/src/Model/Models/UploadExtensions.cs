/*
 * Extension helpers that run an upload. They build progress reports from an UploadJob's summed
 * counters and merge byte counts the server already holds into local file jobs. They also write
 * Serilog entries, wait for a file ID or a ripped file to appear, and read files in byte ranges or
 * sequential chunks through IFileService. ToUploadJob turns an UploadItem row into an UploadJob,
 * and the chunk readers stop when the file job's cancellation token is set.
 */
using Serilog;
using Serilog.Events;
using Pelberia.Video.Express.Models;
using Pelberia.VideoExpress.Model.Models;
using Pelberia.VideoExpress.Model.Interfaces;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Runtime.CompilerServices;
using System.Globalization;

namespace Pelberia.VideoExpress.Model.Models
{
    public static class UploadExtensions
    {
        /// <summary>
        /// Positional template filled by the job Log overload: class, caller method, caller line,
        /// time, InternalID, UploadJobID, then the message.
        /// </summary>
        const string LogTemplate = "{Class}.{Method}[{LineNumber}]@{Time} ({InternalID}, {UploadID}): {Message}";

        public static UploadProgressArgs GetProgress(this UploadJob job, double speed, bool isFinal = false)
        {
            // Percent is capped at 99 unless isFinal, so PercentUploaded 100 reports 99 until the
            // final call passes isFinal true.
            return new UploadProgressArgs()
            {
                UploadJobID = job.UploadJobID,
                GameID = job.GameID,
                Complete = job.UploadComplete,
                Percent = Math.Min(job.PercentUploaded, isFinal ? 100 : 99),
                Mbps = speed
            };
        }

        /// <summary>
        /// Only file jobs whose UploadFileID matches are touched, and a counter is only raised,
        /// never lowered.
        /// </summary>
        public static void SetProgress(this UploadJob job, IEnumerable<UploadFileItem> files)
        {
            foreach (var updatedFileItem in files)
            {
                var file = job.FileJobs.FirstOrDefault(x => x.UploadFileID == updatedFileItem.UploadFileID);
                if(file != null && file.BytesUploadedTotal < updatedFileItem.Size)
                {
                    // Session bytes stay unchanged, so bytes already on the server do not raise
                    // Mbps.
                    file.BytesUploadedPreviously = file.BytesUploadedTotal = updatedFileItem.Size;
                }
            }
        }

        /// <summary>
        /// Logs the whole file as sent from the parent job's start until now; Parent must be set.
        /// </summary>
        public static void Log(this UploadFileJob file)
        {
            file.Log(file.Parent.StartTime, DateTime.Now, file.BytesFileSize);
        }

        public static void Log(this UploadFileJob file, DateTime start, DateTime stop, long bytes)
        {
            // Any exception while building or writing the entry is swallowed, so logging cannot
            // stop the caller.
            try
            {
                var job = file?.Parent?.UploadJobID;
                var name = file?.SafeFileName;
                var server = file?.Parent?.UploadDestination?.Server;
                var drive = file?.Parent?.UploadDestination?.Path;
                var seconds = Math.Round((stop - start).TotalSeconds, 2, MidpointRounding.AwayFromZero);
                // One megabit counts as 1,000,000 bits, so 25,000,000 bytes over 10 s gives 20
                // Mbps.
                var mbps = Math.Round((((bytes / 1_000_000d) * 8d) / seconds), 2, MidpointRounding.AwayFromZero);
                Serilog.Log
                    .ForContext("Host", server, false)
                    .ForContext("Drive", drive, false)
                    .ForContext("UploadJobID", job, false)
                    .ForContext("FileName", name, false)
                    .ForContext("FileSize", bytes, false)
                    .ForContext("StartTime", start, false)
                    .ForContext("StopTime", stop, false)
                    .ForContext("TotalSeconds", seconds, false)
                    .ForContext("Mbps", mbps, false)
                    .Information($"Uploaded file {job}/{name} to {server}/{drive} ({bytes} bytes in {seconds}s at {mbps} Mbps)");
            }
            catch { }
        }

        /// <summary>
        /// The caller attributes fill method and line from the call site; a null job logs empty ID
        /// strings instead of throwing.
        /// </summary>
        public static void Log(this UploadJob job, LogEventLevel level, string message, Exception exception = null, [CallerMemberName] string method = "", [CallerLineNumber] int lineNumber = 0)
        {
            string id = job != null ? job.InternalID.ToString() : "";
            string uploadJobId = job != null ? job.UploadJobID.ToString(CultureInfo.InvariantCulture) : "";
            Serilog.Log.Write(level, exception, LogTemplate, new object[] { "UploadJob", method, lineNumber, DateTime.Now, id, uploadJobId, message });
        }

        /// <summary>
        /// Marks the file as not uploaded and logs why on its job.
        /// </summary>
        public static void Fail(this UploadFileJob file, string message, FileErrorType errorType)
        {
            // Parent's UploadComplete becomes false too, since it is true only when every file job
            // is complete.
            file.UploadComplete = false;
            file.Parent.Log(LogEventLevel.Error, $"{file.SafeFileName} ({file.UploadFileID}) failed: {message} [{errorType}]");
        }

        /// <summary>
        /// Blocks the thread unless the file is fully uploaded; a cancelled token ends the wait and
        /// Wait then throws an AggregateException.
        /// </summary>
        public static void Delay(this UploadFileJob file, int millis = 5000)
        {
            if(file.BytesUploadedTotal != file.BytesFileSize)
            {
                Task.Delay(millis, file.CancellationToken).Wait();
            }
        }

        /// <summary>
        /// Returns false at once when the ID is positive; otherwise it waits as Delay does and
        /// returns true, meaning the ID is still zero or negative.
        /// </summary>
        public static bool DelayForFileId(this UploadFileJob file, int millis = 5000)
        {
            if(file.UploadFileID > 0)
            {
                return false;
            }
            else
            {
                file.Delay(millis);
                return true;
            }
        }

        /// <summary>
        /// A missing ripped file gets one uncancellable wait, then this throws if the file still
        /// does not exist.
        /// </summary>
        public static async Task DelayForFileExists(this UploadFileJob file, int millis = 5000)
        {
            if (!file.RippedFile.Exists)
            {
                await Task.Delay(millis);
                if (!file.RippedFile.Exists)
                {
                    throw new Exception("UploadFile does not exist " + file.RippedFile.FullName);
                }
            }
        }

        public static bool Cancelled(this UploadFileJob file)
        {
            return file.CancellationToken.IsCancellationRequested;
        }

        /// <summary>
        /// True when the job is cancelled or complete and not paused; a job with no file jobs
        /// counts as complete.
        /// </summary>
        public static bool NeedsCleanup(this UploadJob job)
        {
            if (!job.CancellationTokenSource.IsCancellationRequested && !job.UploadComplete)
            {
                return false;
            }

            if (job.Paused)
            {
                return false;
            }

            return true;
        }

        public static UploadJob ToUploadJob(this UploadItem uploadItem)
        {
            // FileJobs starts empty and StartTime keeps its default; Location becomes the
            // destination server.
            return new UploadJob()
            {
                UploadSystem = uploadItem.UploadSystem,
                RipFiles = uploadItem.RipFiles,
                UploadDestination = new UploadDestination()
                {
                    Server = uploadItem.Location,
                    Path = uploadItem.Path
                },
                UploadJobID = uploadItem.UploadJobID,
                UploadId = uploadItem.UploadId,
                GameID = uploadItem.GameID,
                LeagueName = uploadItem.LeagueName
            };
        }

        /// <summary>
        /// Opens a new stream per call; the buffer is always length long, so only the first
        /// amountRead bytes are data. Reading 4 bytes from offset 6 of a 10-byte file gives isEnd
        /// true.
        /// </summary>
        public static async Task<(byte[] Chunk, long amountRead, bool isEnd)> ReadChunk(this IFileService fileService, string path, long start, long length)
        {
            byte[] buffer = new byte[length];
            long amountRead;
            bool isEnd;

            using (Stream fileStream = fileService.Read(path: path, seekable: true))
            {
                fileStream.Seek(start, SeekOrigin.Begin);

                amountRead = await fileStream.ReadAsync(buffer, 0, (int)length);
                isEnd = fileStream.Position == fileStream.Length;
            }

            return (buffer, amountRead, isEnd);
        }

        public static async Task<(byte[] Chunk, long amountRead, bool isEnd)> ReadChunk(this IFileService fileService, UploadFileJob file, UploadFilePart part)
        {
            // A cancelled file yields a null chunk, so callers must check for null before use.
            if (file.Cancelled())
            {
                return (null, 0, false);
            }

            return await fileService.ReadChunk(file.RippedFile.FullName, part.Start, part.Length);
        }

        /// <summary>
        /// The file opens on the first MoveNext, and the same buffer array is yielded every time,
        /// so each chunk must be used before advancing. An empty file yields one 0-byte chunk with
        /// isEnd true.
        /// </summary>
        public static IEnumerable<(byte[], long, bool)> ReadChunks(this IFileService fileService, string path, long chunkSize, System.Threading.CancellationToken token)
        {
            if (token.IsCancellationRequested)
            {
                yield break;
            }

            bool isEnd = false;
            byte[] buffer = new byte[chunkSize];
            using (Stream fileStream = fileService.Read(path: path, seekable: true))
            {
                while (!token.IsCancellationRequested && !isEnd)
                {
                    long amountRead = fileStream.Read(buffer, 0, (int)chunkSize);
                    isEnd = fileStream.Position == fileStream.Length;

                    yield return (buffer, amountRead, isEnd);
                }
            }
        }

        public static IEnumerable<(byte[], long, bool)> ReadChunks(this IFileService fileService, UploadFileJob file, long chunkSize)
        {
            // Reads the ripped file, not SourceFile, under the file job's token.
            return fileService.ReadChunks(file.RippedFile.FullName, chunkSize, file.CancellationToken);
        }
    }
}
