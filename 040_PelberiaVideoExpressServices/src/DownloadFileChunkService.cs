/*
 * Downloads one file as a sequence of chunks and joins them into its output file. The output is
 * opened and ResumeFromEnd is called; a complete file stops there, and otherwise leftover chunk
 * files are deleted. The rest is split by the configured chunk size and run through
 * SelectWithWindow with a window of 25. The inner download service fetches each chunk into its own
 * file in the download location. The write step reads that file back, can check its SHA-1 hash,
 * appends the bytes to the output and deletes the chunk file. Progress goes through IncrementBytes
 * twice per chunk, once when fetched and once when written.
 */
using Serilog;
using Pelberia.VideoExpress.Model.Extensions;
using Pelberia.VideoExpress.Model.Interfaces;
using Pelberia.VideoExpress.Model.Models;
using System;
using System.Linq;
using System.Security.Cryptography;
using System.Text.RegularExpressions;
using System.Threading.Tasks;

namespace Pelberia.VideoExpress.Services
{
    public class DownloadFileChunkService : DownloadFileService
    {
        private readonly IConfigurationService _config;
        private readonly IDownloadFileService _downloadService;

        public DownloadFileChunkService(
            IConfigurationService configurationService,
            IWebServiceClient webClient, IDownloadLocationService downloadLocationService,
            IFileService fileService,
            IUserService userService, DownloadFileService downloadService) :
            base(configurationService, webClient, downloadLocationService,fileService, userService)
        {
            _config = configurationService;
            _downloadService = downloadService;
            // Sets the inherited _downloadPool to a chunk pool for this service.
            _downloadPool = new DownloadChunkPool();
        }
        
        protected override async Task DownloadOneStream(IDownloadRange file)
        {
            var outputDir = _downloadLocationService.GetLocation(file.Job.Config.DownloadJobID);

            using (var output = OpenOutput(file, false))
            {
                ResumeFromEnd(file, output);

                if (file.Complete) return;

                // Deleting leftovers before any chunk is fetched means each chunk file read back
                // in AppendChunk was written in this run.
                RemoveOldChunks(file, outputDir);

                //The download function downloads the chunk and adds its bytes to the file's progress
                Func<IDownloadRange, Task> download = async x =>
                {
                    await _downloadService.Download(x);
                    // Counts the chunk's bytes as fetched; AppendChunk counts them again, with the
                    // other flag set, once they are written.
                    file.IncrementBytes((int)x.LocalBytes, true, false);
                };

                //The write function writes the resulting chunk to the disk
                Func<IDownloadRange, Task> write = async x =>
                {
                    await AppendChunk(output, outputDir, file, x);
                };

                // The list is built up front so its count can be logged.
                var chunks = file.Chunks(_config.DownloadChunkSize).ToList();
                Log.Verbose($"DownloadFileChunkService: {file.JobID}/{file.LocalName}: Downloading {chunks.Count} chunks");

                // At most 25 chunks are in flight, and the job's cancellation token stops the
                // window.
                await chunks.SelectWithWindow(download, write, 25, file.Job.CancellationToken);
            }
        }

        private string ComputeHash(byte[] buffer)
        {
            try
            {
                // BitConverter.ToString gives uppercase hex pairs joined by hyphens, such as
                // "0A-1B-…", so the remote hash has to match that format exactly.
                using (HashAlgorithm sha1 = new SHA1Managed())
                    using (var ms = new System.IO.MemoryStream(buffer))
                        return BitConverter.ToString(sha1.ComputeHash(ms));
            }
            catch (Exception e)
            {
                Log.Error(e, e.FullDetails());
                // The mismatch check below runs only when this result passes IsValidHash.
                return "ERROR";
            }
        }

        private async Task AppendChunk(System.IO.Stream output, string outputDir, IDownloadRange file, IDownloadRange chunk)
        {
            // An inactive file skips the chunk without error.
            if (file.Inactive()) return;
            // A chunk that reaches the write step unfinished while the file is still active is
            // treated as a failure.
            if (!chunk.Complete) throw new Exception("Chunk was incomplete, but no cancel requested");
            // The chunk file is named by the text after the last "/" in the chunk's LocalName.
            var outputPath = _fileService.Combine(outputDir, chunk.LocalName.AfterLast(@"/"));
            // Item1 holds the bytes read and Item2 their count, which sets how much is written.
            var buffer = await _fileService.ReadChunk(outputPath, 0, chunk.LocalBytes);

            string hash = "none";
            // Hashing runs only when it is enabled in the configuration and the chunk carries a
            // valid remote hash.
            if (_config.DownloadComputeHash && chunk.Hash.IsValidHash())
            {
                hash = ComputeHash(buffer.Item1);
                // The chunk's hash is compared against the chunk's own hash.
                if (hash.IsValidHash() && hash != chunk.Hash)
                {
                    throw new Exception("Hash did not match remote=" + chunk.Hash + " local=" + hash);
                }
            }
            // Checked again after the read and hash, so a file that went inactive in the meantime
            // gets nothing appended.
            if (file.Inactive()) return;

            output.Write(buffer.Item1, 0, (int)buffer.Item2);
            file.IncrementBytes((int)chunk.LocalBytes, false, true);
            // The chunk file is deleted only after its bytes are written, so a failure earlier
            // leaves it for RemoveOldChunks to clear on the next run.
            _fileService.Delete(outputPath);
            Log.Verbose($"DownloadFileChunkService: {file.JobID}/{file.LocalName}: Appended {chunk.LocalName}: {chunk.LocalBytes} / {buffer.Item2}: Hash={hash}");
        }

        private void RemoveOldChunks(IDownloadRange file, string outputDir)
        {
            // Only this file's own chunk names ("a.mp4.00003.tmp") match, so the chunks of another
            // file whose name contains this one ("camera a.mp4") are left alone.
            var existingChunks = _fileService.GetFiles(outputDir).Where(x => Regex.IsMatch(_fileService.GetFileName(x), "^" + Regex.Escape(file.LocalName) + @"\.\d{5,}\.tmp$")).ToList();
            if (existingChunks.Any())
            {
                Log.Information($"DownloadFileChunkService: {file.JobID}/{file.LocalName}: Deleting {existingChunks.Count} existing chunks");
                existingChunks.Foreach(x => _fileService.Delete(x));
            }
        }
    }
}
