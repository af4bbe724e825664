/*
 * Contract for a disposable HLS cache created through IHLSCacheFactory. Properties configure
 * prefetch depth and thread limits, cache lifetimes for live, finalized and master playlists, clip
 * limits, redirect TTL and retry timing. Start takes the cache folder, and Get and
 * GetWithoutCaching answer requests that arrive on an HttpListenerContext. Results also come back
 * through events for playlist updates, failed downloads, CDN statistics, download requests and
 * live preview status, and through hit and miss counters.
 */
using System;
using System.Net;
using System.Threading.Tasks;

namespace Pelberia.VideoPlayer.Core
{
    public interface IHLSCache : IDisposable
    {
        event EventHandler PlaylistUpdated;
        event CacheDownloadFailedDelegate CacheDownloadFailed;
        event CDNStatsAvailableDelegate CDNStatsAvailable;
        event EventHandler CacheDownloadRequested;
        event LivePreviewStatusUpdatedDelegate LivePreviewStatusUpdated;

        string DownloadFolder { get; }
        string CacheFolder { get; }
        bool AlwaysPrefetch { get; set; }
        short PrefetchSegmentsAhead { get; set; }
        short PrefetchSegmentsBehind { get; set; }
        double PreferAheadRatio { get; set; }
        int PrefetchMaxThreadsInstance { get; set; }
        int PrefetchMaxThreadsApplication { get; set; }
        TimeSpan LivePlaylistCacheDuration { get; set; }
        TimeSpan FinalizedPlaylistCacheDuration { get; set; }
        TimeSpan MasterPlaylistCacheDuration { get; set; }
        bool ClipMode { get; set; }
        bool SkipInitialOffset { get; set; }
        bool LimitPrefetchingToClipStart { get; set; }
        bool LimitPrefetchingToClipEnd { get; set; }
        int CacheMissCounter { get; }
        int CacheHitCounter { get; }
        bool Reverse { get; set; }
        bool IsLoading { get; set; }
        TimeSpan CachedRedirectTTL { get; set; }
        Func<string> RetrieveAuthenticationToken { get; set; }
        TimeSpan RetryOnLoadingAfter { get; set; }
        TimeSpan RetryOnLoadingFor { get; set; }

        CachedSegmentsStatus GetCachedStatus();
        TimeSpan? GetDuration();
        /// <summary>
        /// Each entry is an unnamed tuple made of an int, a bool and an optional duration.
        /// </summary>
        System.Collections.Generic.List<(int, bool, TimeSpan?)> GetMultiDuration();
        void Clear();
        void Prefetch();
        void ResetCacheCounters();
        /// <summary>
        /// Takes the listener context together with the protocol, server, port and path, plus a
        /// query string that defaults to empty. Its result is a CacheRetrievalStatus.
        /// </summary>
        Task<CacheRetrievalStatus> Get(int videoComponentIndex, string serverPath, string protocol, string server, int port, HttpListenerContext context, string queryParams = "");
        Task<bool> GetWithoutCaching(string serverPath, string protocol, string server, int port, HttpListenerContext context, string queryParams = "");
        /// <summary>
        /// Only the cache path is required; the download path, failure callback and agent string
        /// all default to null.
        /// </summary>
        void Start(string cachePath, string downloadPath = null, Action<bool> setLoadingDataFailed = null, string agent = null);
        void Seek();
        void SetPlaylistItem(PlaylistItem item);
        string ProvideSegmentData(string uri);
        void ReportSegmentRequested(string uri);
    }

    public interface IHLSCacheFactory
    {
        IHLSCache CreateObject();
    }
}
