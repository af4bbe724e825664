/*
 * Downloads file ranges over HTTP into local files, resuming from what is already on disk, and
 * retries until each range is complete. Download wraps DownloadUntilComplete in a retry. That loop
 * waits out pauses, takes a slot from the download pool and runs DownloadOneStream.
 * DownloadOneStream opens the output, moves to its end and opens a range request, reusing cached
 * redirect targets, before ReadStream copies the bytes. A static TimeoutHelper registry, polled by
 * a background task, disposes input streams that have not been read recently, so stalled reads
 * fail into the retry wrapper. FileComplete is raised once a range finishes.
 */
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
using System.Net.Http;
using System.Threading.Tasks;

namespace Pelberia.VideoExpress.Services
{
    public class DownloadFileService : IDownloadFileService
    {
        private IConfigurationService _configurationService;
        private IWebServiceClient _webClient;
        private IUserService _userService;
        protected IFileService _fileService;
        protected IDownloadLocationService _downloadLocationService;
        protected IDownloadPool _downloadPool;
        /// <summary>
        /// Shared client for all range downloads; its handler caps connections per server at
        /// DownloadMaxThreads, follows redirects and adds the bearer token.
        /// </summary>
        protected HttpClient _streamClient;
        /// <summary>
        /// Maps original URLs to the redirect targets they resolved to, built with
        /// DownloadResolvedUrlMaxAge; only range requests read or fill it.
        /// </summary>
        private ResolvedUrlCache _resolvedUrls;

        /// <summary>
        /// Handlers receive this service as sender and the finished range as the argument.
        /// </summary>
        public event EventHandler<IDownloadRange> FileComplete;

        public async Task Download(IDownloadRange file)
        {
            //This retries individual streams until they are done downloading, this includes opening a stream with just the remainingBytes
            await Pelberia.VideoExpress.Model.Extensions.CollectionExtensions.AwaitAndRetry(async () => {   
                // Exceptions from a pass, such as ReadStream's early-end failures or reads broken
                // by the watchdog, reach this wrapper, which logs them through the handler below.
                await DownloadUntilComplete(file);
            }, file.Job.CancellationToken, x =>  Log.Error(x, x.FullDetails()));
            // A cancelled job makes DownloadUntilComplete return with the range still incomplete,
            // so no event is raised for it.
            if (file.Complete)
            {
                FileComplete?.Invoke(this, file);
            }
        }

        public DownloadFileService(IConfigurationService configurationService, IWebServiceClient webClient, IDownloadLocationService downloadLocationService, IFileService fileService, IUserService userService)
        {
            _configurationService = configurationService;
            _downloadLocationService = downloadLocationService;
            _webClient = webClient;
            _fileService = fileService;
            _userService = userService;

            //Initialize values from the Configuration
            TimeoutHelper.Timeout = _configurationService.DownloadReadTimeout;
            TimeoutHelper.CheckForTimeouts();
            _downloadPool = new DownloadFilePool(configurationService);
            _resolvedUrls = new ResolvedUrlCache(_configurationService.DownloadResolvedUrlMaxAge);
            var handler = new AuthorizationBearerTokenHandler(() => _userService.Token, _configurationService.DownloadMaxThreads, true);
            // The same millisecond value bounds both the HttpClient request timeout and the
            // watchdog's stall limit.
            _streamClient = new HttpClient(handler) { Timeout = TimeSpan.FromMilliseconds(_configurationService.DownloadReadTimeout) };
        }

        /// <summary>
        /// Finds a size in two steps: a GET with auto-redirect off, so the redirect's Location
        /// header stays visible, then a HEAD to that location. It returns the HEAD's
        /// Content-Length, or 0 when that header is absent.
        /// </summary>
        public async Task<long> GetSize(string url, string fileName, int downloadJobID)
        {
            var handler = new AuthorizationBearerTokenHandler(() => _userService.Token, 1, false);
            using (HttpClient client = new HttpClient(handler))
            using (var resp = await client.GetAsync(url))
            {
                var location = resp.Headers.Location;
                using (var hrq = new HttpRequestMessage(HttpMethod.Head, location))
                {
                    using (var hresp = await client.SendAsync(hrq))
                    {
                        return hresp.Content.Headers.ContentLength.GetValueOrDefault();
                    }
                }
            }
        }

        /// <summary>
        /// Runs passes until the range is complete. Each pass waits out any pause or cancellation,
        /// stops if cancelled, then holds a pool slot for one stream attempt. A pass may end early
        /// on pause, cancellation or a failed slot, and the loop simply goes round again;
        /// exceptions leave the loop for Download's retry.
        /// </summary>
        protected virtual async Task DownloadUntilComplete(IDownloadRange file)
        {
            while (!file.Complete)
            {
                await ((System.Threading.CancellationToken?)file.Job.CancellationToken).WhenAny(file.Pause());
                if (file.Job.CancellationToken.IsCancellationRequested)
                {
                    return;
                }
                // Disposing the lock at the end of the using block gives the slot back to the
                // pool, even when DownloadOneStream throws.
                using (var downloadLock = await _downloadPool.Wait(file))
                {
                    // A failed slot, or a pause that began while waiting, skips the attempt; the
                    // next pass waits on the pause again.
                    if (downloadLock.Failed || file.Paused)
                    {
                        continue;
                    }
                    await DownloadOneStream(file);
                }
                Log.Verbose("{TypeName}: {DownloadJobID}/{FileName}: DownloadUntilComplete: Loop End: ({LocalBytes} / {FileSize} bytes, Paused={Paused}, Cancelled={Cancelled})", GetType().Name, file?.JobID, file?.LocalName, file?.LocalBytes, file?.RemoteBytes, file?.Paused, file?.Cancelled);
            }
        }


      protected virtual async Task DownloadOneStream(IDownloadRange file)
        {
            // With DownloadResumeChunks off, create is true and any earlier partial file is
            // deleted, so each attempt starts from zero bytes.
            using (var output = OpenOutput(file, !_configurationService.DownloadResumeChunks))
            {
                // Runs before OpenInput, so LocalBytes already matches the file length when
                // ToRange is read there.
                ResumeFromEnd(file, output);
                // A file that is already complete needs no request, and the output is just closed.
                if (file.Complete)
                {
                    return;
                }

                using (var response = await OpenInput(file).ConfigureAwait(false))
                {
                    // A null response ends this attempt without error; the outer loop tries again
                    // while the range is incomplete.
                    if (response == null)
                    {
                            return;
                    }

                    using (var input = await OpenInputStream(response).ConfigureAwait(false))
                    {
                        // Registers the input with the watchdog for the copy. The usings unwind
                        // inner first, so the entry is removed before the input is closed.
                        using (new TimeoutHelper(file, input))
                        {
                            // DownloadWriteSize sets the buffer length, which also caps each read.
                            byte[] buffer = new byte[_configurationService.DownloadWriteSize];
                            ReadStream(file, input, buffer, output);
                            return;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Returns the job's download location, creating the directory first if it does not exist.
        /// </summary>
        protected string CreateOutputDir(DownloadJob job)
        {
            var location = _downloadLocationService.GetLocation(job.Config.DownloadJobID);
            if (!_fileService.DirectoryExists(location))
            {
                Log.Debug("DownloadFileService: {DownloadJobID}: CreateOutputDir", job?.Config?.DownloadJobID);
                _fileService.CreateDirectory(location);
            }
            return location;
        }

        protected Stream OpenOutput(IDownloadRange file, bool create = false)
        {        
            string localFilePath = file.LocalName;
            var outputDirectory = CreateOutputDir(file.Job);
            string outputFile = _fileService.Combine(outputDirectory,localFilePath);

            Log.Debug("DownloadFileService: {DownloadJobID}/{FileName}: OpenOutput: {OutputPath}", file?.JobID, file?.LocalName, outputFile);
            if (create && _fileService.FileExists(outputFile))
            {
                _fileService.Delete(outputFile);
            }
            return _fileService.Write(outputFile, create);
        }

        protected void ResumeFromEnd(IDownloadRange file, Stream output)
        {
            // Example: a 4,000,000-byte partial file sets LocalBytes to 4,000,000, and the next
            // write lands at byte 4,000,000.
            file.LocalBytes = output.Length;
            Log.Debug("DownloadFileService: {DownloadJobID}/{FileName}: ResumeFromEnd: {LocalBytes} local bytes / {FileSize} remote bytes", file?.JobID, file?.LocalName, file?.LocalBytes, file?.RemoteBytes);
            output.Seek(0, SeekOrigin.End);
        }

        /// <summary>
        /// Issues the GET for a range. Only requests with both a start and an end use the
        /// resolved-URL cache. A cached target is tried first; if that request throws, the entry is
        /// invalidated and the exception rethrown, so the next attempt goes back to the original
        /// URL. A successful uncached range request stores the response's final URI.
        /// </summary>
        protected async Task<IWebStream> OpenInput(IDownloadRange file)
        {
            var (url, start, end) = file.ToRange();
            var isRangeRequest = start.HasValue && end.HasValue;
            string resolvedUrl = null;
            var useResolvedUrl = isRangeRequest && _resolvedUrls.TryGet(url, out resolvedUrl);
            var requestedUrl = useResolvedUrl ? resolvedUrl : url;
            IWebStream response;
            try
            {
                response = await _webClient.DoGetStream(requestedUrl, start, end, null, _streamClient, file.Job.CancellationToken).ConfigureAwait(false);
            }
            catch
            {
                if (useResolvedUrl)
                {
                    _resolvedUrls.Invalidate(url, resolvedUrl);
                }
                throw;
            }
            if (response != null)
            {
                if (isRangeRequest && !useResolvedUrl)
                {
                    CacheResolvedUrl(file, url, response.ResponseUri);
                }
                Log.Verbose($"Chunk({(file.RangeStart / file.RemoteBytes)}): {(file.RangeStart)}/{(file.RangeEnd)}/{(file.RemoteBytes)}:" + $" Hash={response.Hash}");
                // Only update the hash if we are computing for all...
                if (_configurationService.DownloadComputeHash)
                {
                    file.Hash = response.Hash;
                }

            }
            return response;
        }

        /// <summary>
        /// Stores a mapping only when a response URI exists, the original parses as absolute and
        /// the two differ, meaning a redirect happened. The log keeps only the target's path part
        /// and drops its query.
        /// </summary>
        private void CacheResolvedUrl(IDownloadRange file, string originalUrl, Uri responseUri)
        {
            if (responseUri == null)
            {
                return;
            }
            if (!Uri.TryCreate(originalUrl, UriKind.Absolute, out var original) || original.AbsoluteUri == responseUri.AbsoluteUri)
            {
                return;
            }
            _resolvedUrls.Set(originalUrl, responseUri.AbsoluteUri);
            Log.Debug("DownloadFileService: {DownloadJobID}/{FileName}: Resolved {OriginalUrl} to {ResolvedUrl}", file?.JobID, file?.LocalName, originalUrl, responseUri.GetLeftPart(UriPartial.Path));
        }

        protected async Task<Stream> OpenInputStream(IWebStream response)
        {
            var input = await response.Open().ConfigureAwait(false);
            return input;
        }

        /// <summary>
        /// Copies input to output until ReadBytes returns 0, which happens when the stream ends or
        /// nothing is left to read. Each chunk updates the range's byte count. A pause or
        /// cancellation returns at once and keeps the data written so far. After a normal end it
        /// throws if nothing was read at all or if bytes are still owed, so the retry opens a new
        /// stream for the rest.
        /// </summary>
        protected void ReadStream(IDownloadRange file, Stream input, byte[] buffer, Stream output)
        {
            // Starts the watchdog's clock for this stream, since the timeout check compares
            // against LastRead.
            file.LastRead = DateTime.UtcNow;
            var stats = new DownloadStats();
            // Local countdown copied from BytesLeft; the range's own count moves only through
            // IncrementBytes.
            var bytesLeft = file.BytesLeft;
            Log.Debug("DownloadFileService: {DownloadJobID}/{FileName}: ReadStream: Starting (stream at {OutputPosition}, reading {BytesLeft} bytes)", file?.JobID, file?.LocalName, output.Position, bytesLeft);
            int read;
            do
            {
                read = ReadBytes(input, buffer, bytesLeft);
                if (read == 0)
                {
                    break;
                }

                bytesLeft -= read;
                stats.Record(read);
                output.Write(buffer, 0, read);
                file.IncrementBytes(read, true, true);
                if (file.Paused)
                {
                    Log.Debug("DownloadFileService: {DownloadJobID}/{FileName}: ReadStream: Paused", file?.JobID, file?.LocalName);
                    return;
                }
                if (file.Job.CancellationToken.IsCancellationRequested)
                {
                    Log.Debug("DownloadFileService: {DownloadJobID}/{FileName}: ReadStream: Cancelled", file?.JobID, file?.LocalName);
                    return;
                }
            } while (true);
            if (stats.TotalBytesRead <= 0)
            {
                throw new Exception("ReadStream got 0 bytes on first read");
            }
            if (bytesLeft > 0)
            {
                throw new Exception("Stream ended early, but not all bytes downloaded");
            }
            stats.Log(file, output, bytesLeft);
        }

        /// <summary>
        /// Never asks for more than the bytes still owed. Example: with a 65,536-byte buffer and
        /// 1,000 left, it reads at most 1,000. With 0 left it returns 0 without touching the
        /// stream, which ends ReadStream's loop.
        /// </summary>
        protected int ReadBytes(Stream input, byte[] buffer, long totalLeft)
        {
            var bytesNow = (int)Math.Min(buffer.Length, totalLeft);
            if (bytesNow == 0)
            {
                return 0;
            }
            return (int)Math.Min(input.Read(buffer, 0, bytesNow), totalLeft);
        }

        // This class is for monitoring all connections and downloads
        //  There is one shared registry of open streams across all threads (since it's static)
        //      That way, it can look at all WORK being done and close stalled downloads
        protected class TimeoutHelper : IDisposable
        {
            /// <summary>
            /// Keyed by LocalName. TryAdd leaves an existing entry in place, and Dispose removes
            /// the entry by name.
            /// </summary>
            private static ConcurrentDictionary<string, Tuple<IDownloadRange, List<IDisposable>>> files = new ConcurrentDictionary<string, Tuple<IDownloadRange, List<IDisposable>>>();

            public TimeoutHelper(IDownloadRange file, params IDisposable[] streams)
            {
                _file = file;
                files.TryAdd(file.LocalName, Tuple.Create(file, streams.ToList()));
            }

            private IDownloadRange _file;

            public void Dispose()
            {
                if (_file != null)
                {
                    Tuple<IDownloadRange, List<IDisposable>> i;
                    files.TryRemove(_file.LocalName, out i);
                }
            }
            /// <summary>
            /// Stall limit in milliseconds, shared by all instances.
            /// </summary>
            public static int Timeout { get; set; }

            /// <summary>
            /// Starts a background task that disposes, every 5 seconds, each registered stream
            /// whose range was last read longer ago than Timeout. Example: with Timeout at 30,000,
            /// a stream last read 31 seconds ago is closed at the next poll, so a stall can last
            /// about 35 seconds before it is cut. Disposal errors are ignored, and other errors go
            /// through AwaitAndRetry with no cancellation token.
            /// </summary>
            public static void CheckForTimeouts()
            {
                Task.Run(async () =>
                {
                    await  Pelberia.VideoExpress.Model.Extensions.CollectionExtensions.AwaitAndRetry(async () =>
                    {
                        while (true)
                        {
                            await Task.Delay(5000);
                            // Get expiration time based on the configured timeout in milliseconds
                            var expiredTime = DateTime.UtcNow.AddMilliseconds(-Timeout);
                            foreach ((var file, var streams) in files.Values)
                            {
                                // If not read in X seconds from the config...
                                if (file.LastRead < expiredTime)
                                {
                                    // Close the streams...
                                    foreach (var stream in streams)
                                    {
                                        try
                                        {
                                            stream.Dispose();
                                        }
                                        catch
                                        {
                                            // Just continue...
                                        }
                                    }
                                }
                            }
                        }
                    }, null, x => Log.Error(x, x.FullDetails()));
                });
            }
            
            
        }
    }
}
