/*
 * Downloads one URL into a local folder, naming the file after the last segment of the URL path,
 * and fills a DownloadStat with timing, host, cache and bandwidth figures. DownloadAsync skips the
 * network when the file already exists, takes a slot from the shared semaphore, and sends the
 * first request. DownloadFile then follows one redirect if needed and streams the body into a
 * ".tmp" file. It holds an exclusive ".lock" file for the whole time, so other downloaders
 * targeting the same path wait in OpenOrCreate until it is released. Only a complete body is moved
 * or copied to the final name; the temporary and lock files are removed afterwards.
 */
using System;
using System.IO;
using Pelberia.Asset.DownloadClient.CdnStat;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Runtime.Caching;
using System.Threading;
using System.Threading.Tasks;
using Pelberia;
using Serilog;
namespace Pelberia.Asset.DownloadClient
{
    public class FileDownloader : IDownloader
    {

        private const int MinChunkSizeInBytes = 65536; // 64 kilobytes

        private readonly HttpClient _client;

        private readonly SemaphoreSlim _rateLimitter;
        private readonly Uri _downloadUri;

        private readonly string _outputFolder;

        /// <summary>
        /// When true, a file already at the target path is downloaded again and overwritten instead
        /// of being reported as local.
        /// </summary>
        private bool _forceRedownload;


        /// <summary>
        /// The string overloads build the Uri through UriBuilder, so a string without a scheme is
        /// still accepted.
        /// </summary>
        public FileDownloader(
            HttpClient client,
            SemaphoreSlim rateLimitter,
            string downloadUri,
            string outputFolder) : this(client, rateLimitter, new UriBuilder(downloadUri).Uri, outputFolder, false)
        {
        }

        public FileDownloader(
            HttpClient client,
            SemaphoreSlim rateLimitter,
            Uri downloadUri,
            string outputFolder) : this(client, rateLimitter, downloadUri, outputFolder, false)
        {
        }

        public FileDownloader(
            HttpClient client,
            SemaphoreSlim rateLimitter,
            string downloadUri,
            string outputFolder,
            bool forceRedownload) : this(client, rateLimitter, new UriBuilder(downloadUri).Uri, outputFolder, forceRedownload)
        {
        }

        public FileDownloader(
            HttpClient client,
            SemaphoreSlim rateLimitter,
            Uri downloadUri,
            string outputFolder,
            bool forceRedownload)
        {
            _client = client;
            _rateLimitter = rateLimitter;
            _downloadUri = downloadUri;
            _outputFolder = outputFolder;
            _forceRedownload = forceRedownload;
        }

        /// <summary>
        /// Downloads the file and writes it to the path specified in the constructor.
        /// </summary>
        /// <param name="ct">Cancellation token to cancel the download</param>
        /// <param name="progress">
        /// Optional progress reporter where integer percentage of download progress will
        /// occur
        /// </param>
        /// <exception cref="FileDownloadException">FileDownloadException</exception>
        /// <exception cref="TaskCanceledException">TaskCanceledException</exception>
        public virtual async Task<DownloadStat> DownloadAsync(
            CancellationToken ct = default(CancellationToken),
            IProgress<int> progress = null)
        {
            var stat = new DownloadStat
            {
                Url = _downloadUri.ToString(),
                Host = _downloadUri.Host
            };

            var path = GetLocalPath(_downloadUri);
            DirectorEx.EnsureDirectory(Path.GetDirectoryName(path));

            // An existing file counts as complete because files only reach their final name after
            // a full download, so no request is sent and the semaphore is never touched.
            if (File.Exists(path) && !_forceRedownload)
            {
                progress?.Report(100);
                stat.IsLocal = true;
                return stat;
            }

            HttpResponseMessage response = null;

            // If WaitAsync throws on cancellation no slot was taken, so nothing is released; every
            // path after a successful wait must release exactly once.
            await _rateLimitter.WaitAsync(ct);

            // Cancellation can land just after the wait succeeds; the slot is handed back here
            // because this throw happens before the try whose finally would release it.
            if (ct.IsCancellationRequested)
            {
                _rateLimitter.Release();
                ct.ThrowIfCancellationRequested();
            }

            var tStart = DateTime.UtcNow;
            var tSpent = new TimeSpan();
            try
            {
                var tcs = new TaskCompletionSource<bool>();
                // The registration completes tcs on cancellation, so the WhenAny below stops
                // waiting even if SendAsync is slow to notice the token.
                using (ct.Register(() => {
                    tcs.TrySetResult(true);
                }))
                {
                    var request = new HttpRequestMessage(HttpMethod.Get, _downloadUri.ToString());
                    HttpTools.SetContentDeliveryHeaders(request);
                    // ResponseHeadersRead returns once headers arrive, so the body can be streamed
                    // to disk rather than buffered in memory.
                    var responseTask = _client.SendAsync(request, HttpCompletionOption.ResponseHeadersRead, ct);

                    await Task.WhenAny(responseTask, tcs.Task).ConfigureAwait(false);

                    // This runs before Result is read, so a cancelled wait never blocks on the
                    // still-running send.
                    ct.ThrowIfCancellationRequested();

                    // Result on a faulted task throws an AggregateException; the catch below
                    // unwraps it when the inner cause is a cancellation.
                    using (response = responseTask.Result)
                    {
                        // Redirect statuses are not treated as errors here because DownloadFile
                        // sends the follow-up request itself.
                        if (!HttpTools.IsRedirect(response))
                        {
                            response?.EnsureSuccessStatusCode();
                        }

                        // Time until headers of the first response, passed on so DownloadFile can
                        // backdate its own start time.
                        tSpent = DateTime.UtcNow - tStart;

                        await DownloadFile(response, path, ct, progress, stat, tSpent, _forceRedownload).ConfigureAwait(false);
                        progress?.Report(100);
                    }
                }
            }
            catch (OperationCanceledException)
            {
                throw;
            }
            catch (Exception e)
            {
                // Wrapped cancellations, such as those surfacing through Result or through the
                // FileDownloadException built in DownloadFile, are rethrown as cancellations
                // rather than reported as download failures.
                if (e.InnerException is OperationCanceledException)
                {
                    throw e.InnerException;
                }

                throw new FileDownloadException(
                    "File download failed ",
                    _downloadUri.ToString(),
                    response?.StatusCode,
                    e);
            }
            finally
            {
                _rateLimitter.Release();
            }

            return stat;
        }


        /// <summary>
        /// Only the final file counts; a download still writing its ".tmp" file reports false.
        /// </summary>
        public bool IsDownloaded()
        {
            var downloadUri = _downloadUri;
            var path = GetLocalPath(downloadUri);
            return File.Exists(path);
        }

        private async Task DownloadFile(
            HttpResponseMessage response,
            string path,
            CancellationToken ct,
            IProgress<int> progress,
            DownloadStat stat,
            TimeSpan timeSpent,
            bool forceRedownload)
        {
            // The ".tmp" file receives the body and the ".lock" file marks that some downloader
            // owns this path.
            var tmpPath = path + ".tmp";
            var tmpLockPath = path + ".lock";
            // Stays true until the temporary file is moved, telling the finally block whether a
            // leftover ".tmp" must be deleted.
            var isTmpFileIsValid = true;
            Tuple<FileStream, FileStream> fileStreams = null;
            try
            {
                fileStreams = await OpenOrCreate(path, tmpPath, tmpLockPath, ct);
                // Null means the lock file was gone while the final file already existed, so
                // another downloader finished the work.
                if (fileStreams == null)
                {
                    return;
                }

                // Checked again after taking the lock, because a downloader that held the lock
                // before may have produced the file meanwhile.
                if (File.Exists(path) && !forceRedownload)
                {
                    fileStreams.Item1.Dispose();
                    fileStreams.Item2.Dispose();
                    return;
                }

                using (fileStreams.Item2)
                {
                    using (fileStreams.Item1)
                    {
                        var tcs = new TaskCompletionSource<bool>();
                        using (ct.Register(() => {
                            tcs.TrySetResult(true);
                        }))
                        {
                            // Backdated by the time already spent, so measurements run from when
                            // the original request was sent.
                            var tStart = DateTime.UtcNow - timeSpent;
                            HttpResponseMessage finalResponse = null;

                            var redirectionStart = tStart;
                            var redirectionTime = TimeSpan.Zero;

                            var contentStart = DateTime.UtcNow - tStart;
                            HttpResponseMessage contentResponse = null;
                            try
                            {
                                // Only one redirect hop is followed; if the redirect carries no
                                // location, finalResponse stays null and the read below fails,
                                // which ends up as a FileDownloadException.
                                if (HttpTools.IsRedirect(response))
                                {
                                    stat.IsRedirect = true;
                                    var redirectLocation = HttpTools.GetRedirectLocation(response);
                                    if (redirectLocation != null)
                                    {
                                        var request = new HttpRequestMessage(HttpMethod.Get, redirectLocation);
                                        HttpTools.SetContentDeliveryHeaders(request);
                                        stat.Host = new Uri(redirectLocation).Host;
                                        redirectionStart = DateTime.UtcNow;
                                        var requestStart = DateTime.UtcNow;


                                        contentResponse = await _client
                                            .SendAsync(request, HttpCompletionOption.ResponseHeadersRead, ct)
                                            .ConfigureAwait(false);

                                        contentResponse.EnsureSuccessStatusCode();

                                        // On a redirect, the redirect time becomes the span from
                                        // the original request to entering this method, and
                                        // contentStart becomes the header wait of the second
                                        // request alone.
                                        redirectionTime = contentStart;
                                        contentStart = DateTime.UtcNow - requestStart;

                                        finalResponse = contentResponse;
                                    }
                                }
                                else
                                {
                                    response.EnsureSuccessStatusCode();
                                    finalResponse = response;
                                    contentStart = DateTime.UtcNow - tStart;
                                }

                                var sw = fileStreams.Item1;
                                var bytes = 0L;

                                // Disposes the redirected response; the original response is
                                // disposed in the outer finally.
                                using (contentResponse)
                                using (var contentStream = await finalResponse.Content.ReadAsStreamAsync())
                                {
                                    var totalBytesDownloaded = 0L;
                                    var toalFilesize = finalResponse.Content.Headers.ContentLength;
                                    var buf = new byte[40960];
                                    var read = -1;
                                    // Reads 40960-byte blocks until a read returns zero, checking
                                    // the token before each block.
                                    while (true)
                                    {
                                        ct.ThrowIfCancellationRequested();
                                        read = await contentStream.ReadAsync(buf, 0, buf.Length, ct);
                                        bytes += read;
                                        if (read <= 0)
                                        {
                                            break;
                                        }
                                        else
                                        {
                                            await sw.WriteAsync(buf, 0, read, ct);
                                            totalBytesDownloaded = totalBytesDownloaded + read;
                                        }
                                    }

                                    // Only a body shorter than the announced Content-Length fails;
                                    // a longer body or a missing header passes. The length is
                                    // taken from the response whose body was read.
                                    if (toalFilesize != null && totalBytesDownloaded < toalFilesize)
                                    {
                                        throw new InvalidDataException("Media sync unsuccessful. Downloaded content less than actual");
                                    }

                                    var contentEnd = DateTime.UtcNow;
                                    var timeElapsed = contentEnd - redirectionStart;

                                    var deliveryInformation = HttpTools.GetContentDeliveryInformation(finalResponse);
                                    stat.Network = deliveryInformation.Network;
                                    stat.IsCacheHit = deliveryInformation.IsCachedResponse;
                                    stat.AverageResponseRedirectTimeMs = redirectionTime.TotalMilliseconds;
                                    stat.AverageResponseHeaderTimeMs = contentStart.TotalMilliseconds;
                                    // Bits per second, counted from the redirected request's start
                                    // or from the original request's start: 1,000,000 bytes over 2
                                    // seconds gives 4,000,000.
                                    stat.AverageDownloadBandwidth = bytes / timeElapsed.TotalSeconds * 8;
                                    stat.Bytes = bytes;
                                    // The statistics are already filled in before this check, so a
                                    // caller catching the exception still sees them on the stat
                                    // object.
                                    if (totalBytesDownloaded == 0 && path.EndsWith(".m3u8"))
                                    {
                                        // there is some kind of weird bug with Media Sync failing, but downloading
                                        // a 0 byte file. Let's check for that.
                                        throw new InvalidDataException("Received a 0-byte m3u8. Discarding it.");
                                    }
                                }
                            }
                            catch(Exception e)
                            {
                                // Every failure inside, including cancellation, is wrapped here;
                                // the status comes from the first response that exists, preferring
                                // the one whose body was read.
                                throw new FileDownloadException(
                                    "Unable to process the HTTP stream",
                                    _downloadUri.ToString(),
                                    finalResponse?.StatusCode ?? contentResponse?.StatusCode ?? response?.StatusCode,
                                    e);
                            }
                        }
                    }
                    // Cancellation after the body is written still stops the file from being
                    // published; the finally block then removes the temporary file.
                    ct.ThrowIfCancellationRequested();

                    // When forced, the existing file is overwritten by a copy and the temporary
                    // file is deleted afterwards; otherwise the temporary file is renamed. If the
                    // file appeared without force, the download is discarded.
                    if (File.Exists(path) && forceRedownload)
                    {
                        File.Copy(tmpPath, path, true);
                    }
                    else if(!File.Exists(path))
                    {
                        // This happens while the lock stream is still open, so waiting downloaders
                        // find the final file once they acquire the lock.
                        File.Move(tmpPath, path);
                        isTmpFileIsValid = false;
                    }
                }

            }
            finally
            {
                // Runs on every exit path, including the early returns, so the response from
                // DownloadAsync is always released here.
                response?.Dispose();
                if (isTmpFileIsValid)
                {
                    try
                    {
                        File.Delete(tmpPath);
                    }
                    catch { }
                }
                try
                {
                    // Deletion failures are ignored; a lock file that is still held cannot be
                    // removed, and a leftover one is reopened by the next downloader.
                    File.Delete(tmpLockPath);
                }
                catch { }
            }
        }

        private string GetLocalPath(Uri uri)
        {
            var itemName = Path.GetFileName(uri.LocalPath);
            return Path.Combine(_outputFolder, itemName);
        }

        /// <summary>
        /// Returns the temporary stream and the lock stream, both opened with FileShare.None, so
        /// the open fails while another process holds either file.
        /// </summary>
        private async Task<Tuple<FileStream, FileStream>> OpenOrCreate(string path, string tmpPath, string lockPath, CancellationToken ct)
        {
            var test = new[] { (byte)1, (byte)1, (byte)1, (byte)1 };
            while (!ct.IsCancellationRequested)
            {
                FileStream fs = null;
                FileStream fsLock = null;

                try
                {
                    fsLock = new FileStream(lockPath, FileMode.OpenOrCreate, FileAccess.ReadWrite, FileShare.None, 4096, true);
                    // One byte is written so that acquiring the lock actually exercises the
                    // handle.
                    await fsLock.WriteAsync(test, 0, 1).ConfigureAwait(false);
                    fs = new FileStream(tmpPath, FileMode.Create, FileAccess.ReadWrite, FileShare.None, 4096, true);
                    return new Tuple<FileStream, FileStream>(fs, fsLock);
                }
                catch (Exception ex)
                {
                    fs?.Dispose();
                    fsLock?.Dispose();
                    // A missing lock file after a failure means the failure was not caused by
                    // contention; an existing final file ends the wait with null, while any other
                    // case throws.
                    if (!File.Exists(lockPath))
                    {
                        //no lock file, but failed to acquire?
                        if (File.Exists(path))
                        {
                            break;
                        }
                        throw new FileDownloadException("Unable to open a tmp file", _downloadUri.ToString(), null, ex);
                    }
                    // The lock is busy, so the method waits one second and retries; a cancelled
                    // delay throws instead of returning.
                    await Task.Delay(TimeSpan.FromSeconds(1), ct);
                }
            }
            ct.ThrowIfCancellationRequested();
            return null;
        }

    }

    /// <summary>
    /// Carries the requested URL and, when a response was received, its status code; the status
    /// stays null for failures before any response, such as a temporary file that cannot be opened.
    /// </summary>
    public class FileDownloadException : Exception
    {
        public string DownloadUri { get; }
        public HttpStatusCode? StatusCode { get; private set; }

        public FileDownloadException(string msg, string downloadUri, HttpStatusCode? statusCode = null, Exception inner = null)
            : base(msg, inner)
        {

            DownloadUri = downloadUri;
            StatusCode = statusCode;
        }
    }
}
