/*
 * Downloads a video job's URI over HTTP into a temp file, reporting progress and download
 * statistics, then moves the file to its destination. ProcessInternal follows at most one redirect
 * by hand and times the header responses separately. It streams the body in 4 MB chunks, checks
 * the length against Content-Length, sends the statistic and finally moves the temp file.
 * GetUriForJob and the inherited GetPathForJob let subclasses change source and target.
 */
using System;
using System.IO;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Pelberia.Asset.DownloadClient.CdnStat;
using Pelberia.Client.Media.Core.Utilities;
using Pelberia.Client.Media.Sync.Services;

namespace Pelberia.Client.Media.Services;

public abstract class OnlineVideoSyncProviderBase<TJob> : FileSyncProvider<TJob> where TJob : OnlineMediaSyncJob
{
    private const int oneMb = 1048576;
    
    /// <summary>
    /// The factory creates the client on first use, and every download of this provider then reuses
    /// it.
    /// </summary>
    protected Lazy<HttpClient> Client;

    protected OnlineVideoSyncProviderBase(string rootPath, string tempPath, ILogDownloadStatService logDownloadStatService, Func<HttpClient> httpClientFactory, IMediaFileAnalyzer mediaFileAnalyzer) :
        base(rootPath, tempPath, logDownloadStatService, mediaFileAnalyzer)
    {
        Client = new Lazy<HttpClient>(httpClientFactory);
    }

    protected override bool CanHandleInternal(TJob job)
    {
        // Accepts only video jobs; the fallback subclass puts a null check in front of this.
        return job.Type == MediaSyncJobType.Video;
    }

    protected override async Task ProcessInternal(TJob job, CancellationToken token)
    {
        var tempFileLocation = GetTempFileLocation(job);

        Stream webStream = null;
        Stream fileStream = null;
        var jobUri = GetUriForJob(job);
        DownloadStat stat = new DownloadStat() { Url = jobUri.ToString(), MediaType = ContentDeliveryMediaTypes.Other, Host = jobUri.Host };

        try
        {
            // FileMode.Create truncates any temp file left by an earlier attempt; the buffer of 4
            // × 1048576 = 4194304 bytes matches the read buffer below.
            using (var file = fileStream = new FileStream(tempFileLocation, FileMode.Create, FileAccess.Write, FileShare.ReadWrite, oneMb * 4))
            {
                DateTime tFileDownloadStart = DateTime.UtcNow;

                TimeSpan finalRequestHeadersTime = TimeSpan.Zero;
                TimeSpan redirectRequestHeadersTime = TimeSpan.Zero;
                var httpRequest = new HttpRequestMessage(HttpMethod.Get, GetUriForJob(job).ToString());
                HttpTools.SetContentDeliveryHeaders(httpRequest);

                HttpResponseMessage finalResponse = null;
                DateTime tStartInitialRequest = DateTime.UtcNow;
                // ResponseHeadersRead returns once the headers arrive, so the header time measured
                // here leaves out the body, which is then read as a stream.
                using (var response = await Client.Value.SendAsync(httpRequest, HttpCompletionOption.ResponseHeadersRead).ConfigureAwait(false))
                {
                    finalRequestHeadersTime = DateTime.UtcNow - tStartInitialRequest;

                    // A redirect is followed once, by hand. The answer to the redirect request
                    // must be a success code, so a second redirect throws from
                    // EnsureSuccessStatusCode.
                    if (HttpTools.IsRedirect(response))
                    {
                        stat.IsRedirect = true;
                        string location = HttpTools.GetRedirectLocation(response);

                        if (location != null)
                        {
                            var newMessage = new HttpRequestMessage(HttpMethod.Get, location);
                            HttpTools.SetContentDeliveryHeaders(newMessage);

                            stat.Host = new Uri(location).Host;

                            // Restarting the download clock keeps the first request out of the
                            // bandwidth figure; the first request's time moves to
                            // redirectRequestHeadersTime.
                            tFileDownloadStart = DateTime.UtcNow;
                            DateTime tStartRedirectRequest = DateTime.UtcNow;
                            var redirectResponse = await Client.Value.SendAsync(newMessage, HttpCompletionOption.ResponseHeadersRead).ConfigureAwait(false);
                            redirectResponse.EnsureSuccessStatusCode();

                            redirectRequestHeadersTime = finalRequestHeadersTime;
                            finalRequestHeadersTime = DateTime.UtcNow - tStartRedirectRequest;

                            finalResponse = redirectResponse;
                        }
                    }
                    else
                    {
                        response.EnsureSuccessStatusCode();
                        finalResponse = response;
                    }

                    long downloadedBytes = 0;

                    // A redirect without a location leaves finalResponse null and ends in this
                    // exception.
                    if (finalResponse == null)
                        throw new HttpRequestException("Redirect response did not contain a location.");

                    using (finalResponse)
                    {
                        using (var wStream = webStream = await finalResponse.Content.ReadAsStreamAsync().ConfigureAwait(false))
                        {
                            long totalBytesRead = 0;
                            var totalBytes = finalResponse.Content.Headers.ContentLength;

                            // Stream data
                            byte[] buffer = new byte[oneMb * 4];
                            // A read of 0 marks the end of the body and ends the loop.
                            int read = -1;

                            do
                            {
                                token.ThrowIfCancellationRequested();

                                read = await webStream.ReadAsync(buffer, 0, buffer.Length, token).ConfigureAwait(false);
                                // This is a long counter, like totalBytesRead.
                                downloadedBytes += read;

                                if (read > 0)
                                {
                                    await fileStream.WriteAsync(buffer, 0, read, token).ConfigureAwait(false);
                                    totalBytesRead += read;

                                    if (totalBytes > 0)
                                    {
                                        // Example: 3,000,000 of 8,000,000 bytes gives floor(37.5)
                                        // = 37; no progress is reported when Content-Length is
                                        // missing or 0.
                                        var progress = Convert.ToInt32(Math.Floor((((totalBytesRead) / (double)totalBytes) * 100)));
                                        JobProgressUpdate(job, progress);
                                    }
                                }
                            } while (read > 0);

                            // Applies only when the server sent Content-Length; this method does
                            // not delete the temp file when it throws.
                            if (totalBytes.HasValue && totalBytesRead < totalBytes)
                                throw new InvalidDataException("Media sync unsuccessful. Downloaded content less than actual");

                            DateTime tEnd = DateTime.UtcNow;
                            TimeSpan tDownload = (tEnd - tFileDownloadStart);

                            var info = HttpTools.GetContentDeliveryInformation(finalResponse);
                            stat.Network = info.Network;
                            stat.IsCacheHit = info.IsCachedResponse;
                            stat.AverageResponseRedirectTimeMs = redirectRequestHeadersTime.TotalMilliseconds;
                            stat.AverageResponseHeaderTimeMs = finalRequestHeadersTime.TotalMilliseconds;

                            // Example: 10,000,000 bytes in 4 s gives 2,500,000 B/s × 8 =
                            // 20,000,000.
                            stat.AverageDownloadBandwidth = (downloadedBytes / tDownload.TotalSeconds) * 8; // calculate bps in bits so bitrate doesn't think its 1/8 as large as it is
                            stat.Bytes = downloadedBytes;
                        }
                    }
                }
            }
        }
        finally
        {
            webStream?.Dispose();
            fileStream?.Dispose();
        }

        // log download stat
        LogDownloadStatService?.Send(stat);

        // post process file. File must be copied at the end since Revert command might be taking effect (even though current token not cancelled) and will delete temporary file breaking copy job
        await Task.Delay(500).ConfigureAwait(false);

        // Any exception above skips the statistic, so it is sent only on success.
        // GetFileDestination checks the path and creates folders, and File.Move throws if a file
        // already exists at the destination.
        var path = GetFileDestination(job);
        File.Move(tempFileLocation, path);
    }

    /// <summary>
    /// The fallback subclass overrides this to return FallbackUri once the job is registered.
    /// </summary>
    protected virtual Uri GetUriForJob(TJob job)
    {
        return job.Uri;
    }
}
