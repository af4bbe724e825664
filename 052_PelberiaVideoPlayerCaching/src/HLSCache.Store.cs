/*
 * Serves HLS requests from a local file cache. Start sets the cache folder, and Get maps each
 * remote playlist or segment address to a file named by the SHA-1 of that address, downloading the
 * file on its first request and counting hits and misses. Requests with the "file" protocol skip
 * the cache. GetWithoutCaching streams an upstream response straight into the listener response.
 * Clear empties the folder, ResetCacheCounters zeroes the counters, and Dispose releases the one
 * HttpClient that every download uses.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;
using Pelberia.VideoPlayer.Core;

namespace Pelberia.VideoPlayer.Caching
{
    /// <summary>
    /// The proxy's file cache: each requested playlist or segment is downloaded once into the
    /// cache folder (named by a hash of its address) and served from there; local files are served
    /// as they are. It prefetches nothing ahead of the player.
    /// </summary>
    public class HLSCache : IHLSCache
    {
        /// <summary>
        /// One client is shared by all downloads and pass-through requests, so connections are
        /// reused; it lives until Dispose.
        /// </summary>
        private readonly HttpClient _httpClient = new HttpClient();

        public event EventHandler PlaylistUpdated;
        public event CacheDownloadFailedDelegate CacheDownloadFailed;
        public event CDNStatsAvailableDelegate CDNStatsAvailable;
        public event EventHandler CacheDownloadRequested;
        public event LivePreviewStatusUpdatedDelegate LivePreviewStatusUpdated;

        public string DownloadFolder { get; private set; }
        public string CacheFolder { get; private set; }
        public bool AlwaysPrefetch { get; set; }
        public short PrefetchSegmentsAhead { get; set; }
        public short PrefetchSegmentsBehind { get; set; }
        public double PreferAheadRatio { get; set; }
        public int PrefetchMaxThreadsInstance { get; set; }
        public int PrefetchMaxThreadsApplication { get; set; }
        public TimeSpan LivePlaylistCacheDuration { get; set; }
        public TimeSpan FinalizedPlaylistCacheDuration { get; set; }
        public TimeSpan MasterPlaylistCacheDuration { get; set; }
        public bool ClipMode { get; set; }
        public bool SkipInitialOffset { get; set; }
        public bool LimitPrefetchingToClipStart { get; set; }
        public bool LimitPrefetchingToClipEnd { get; set; }
        /// <summary>
        /// Both counts grow only on Get calls for remote addresses, and go back to zero only
        /// through ResetCacheCounters.
        /// </summary>
        public int CacheMissCounter { get; private set; }
        public int CacheHitCounter { get; private set; }
        public bool Reverse { get; set; }
        public bool IsLoading { get; set; }
        public TimeSpan CachedRedirectTTL { get; set; }
        public Func<string> RetrieveAuthenticationToken { get; set; }
        public TimeSpan RetryOnLoadingAfter { get; set; }
        public TimeSpan RetryOnLoadingFor { get; set; }

        public void Start(string cachePath, string downloadPath = null, Action<bool> setLoadingDataFailed = null, string agent = null)
        {
            // With no path given, the cache goes in a "hlscache" folder under the temp directory;
            // CreateDirectory creates any missing parents and does nothing if the folder already
            // exists.
            CacheFolder = cachePath ?? Path.Combine(Path.GetTempPath(), "hlscache");
            DownloadFolder = downloadPath;
            Directory.CreateDirectory(CacheFolder);
        }

        public async Task<CacheRetrievalStatus> Get(int videoComponentIndex, string serverPath, string protocol, string server, int port, HttpListenerContext context, string queryParams = "")
        {
            // A local file is served from its own path, with no hash and no copy, and neither
            // counter changes.
            if (protocol == "file")
                return new CacheRetrievalStatus { FilePath = serverPath };

            var uri = new UriBuilder(protocol, server, port, serverPath).Uri;
            // The key is the uppercase hex SHA-1 of the absolute address without queryParams,
            // always 40 characters, so requests that differ only in their query string share one
            // file.
            var hash = Convert.ToHexString(SHA1.HashData(Encoding.UTF8.GetBytes(uri.AbsoluteUri)));
            // The extension of serverPath is kept, so /live/seg12.ts is stored as <40 hex
            // characters>.ts; if Start has not run, files go straight into the temp directory.
            var filePath = Path.Combine(CacheFolder ?? Path.GetTempPath(), hash + Path.GetExtension(serverPath));
            // A file that exists counts as a hit whatever its age or content.
            if (File.Exists(filePath))
            {
                CacheHitCounter++;
                return new CacheRetrievalStatus { FilePath = filePath };
            }

            CacheMissCounter++;
            // Listeners are told before the download starts.
            CacheDownloadRequested?.Invoke(this, EventArgs.Empty);
            try
            {
                // queryParams is appended to the address text as it is, so it must carry its own
                // leading question mark; the delivery token, when a provider is set, is added to
                // that full address.
                var bytes = await _httpClient.GetByteArrayAsync(HttpTools.AddDeliveryAuthenticationToken(new Uri(uri + queryParams), RetrieveAuthenticationToken?.Invoke()));
                // The whole body is held in memory and then written in one call.
                await File.WriteAllBytesAsync(filePath, bytes);
            }
            catch (Exception e)
            {
                // A network error, a non-success HTTP status (GetByteArrayAsync throws on these)
                // or a failed write is reported through this event instead of being thrown.
                CacheDownloadFailed?.Invoke(new CacheDownloadFailedEventArgs { Exception = e, FailedUri = uri });
            }
            return new CacheRetrievalStatus { FilePath = filePath };
        }

        public async Task<bool> GetWithoutCaching(string serverPath, string protocol, string server, int port, HttpListenerContext context, string queryParams = "")
        {
            var uri = new UriBuilder(protocol, server, port, serverPath).Uri;
            try
            {
                // ResponseHeadersRead returns as soon as the headers arrive, so the body is copied
                // to the listener as it streams instead of being buffered first.
                using var response = await _httpClient.GetAsync(new Uri(uri + queryParams), HttpCompletionOption.ResponseHeadersRead);
                // The status code is set before any body bytes are written, because the listener
                // sends its headers with the first write.
                context.Response.StatusCode = (int)response.StatusCode;
                await response.Content.CopyToAsync(context.Response.OutputStream);
                context.Response.Close();
                // An upstream error status such as 404 is still copied to the client, but the
                // method returns false, as it does when an exception is thrown.
                return response.IsSuccessStatusCode;
            }
            catch (Exception)
            {
                return false;
            }
        }

        public CachedSegmentsStatus GetCachedStatus() => new CachedSegmentsStatus { IsCached = Array.Empty<bool>(), DurationMs = Array.Empty<double>() };

        public TimeSpan? GetDuration() => null;

        public System.Collections.Generic.List<(int, bool, TimeSpan?)> GetMultiDuration() => new System.Collections.Generic.List<(int, bool, TimeSpan?)>();

        public void Clear()
        {
            // Only files directly inside the cache folder are deleted; subfolders and their
            // contents stay, and a missing folder is not an error.
            if (CacheFolder != null && Directory.Exists(CacheFolder))
                foreach (var file in Directory.GetFiles(CacheFolder))
                    File.Delete(file);
        }

        public void Prefetch()
        {
        }

        public void ResetCacheCounters()
        {
            CacheHitCounter = 0;
            CacheMissCounter = 0;
        }

        public void Seek()
        {
        }

        public void SetPlaylistItem(PlaylistItem item)
        {
        }

        public string ProvideSegmentData(string uri) => null;

        public void ReportSegmentRequested(string uri)
        {
        }

        /// <summary>
        /// Once the shared client is disposed, later downloads fail.
        /// </summary>
        public void Dispose() => _httpClient.Dispose();
    }
}
