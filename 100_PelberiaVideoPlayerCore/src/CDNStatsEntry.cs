/*
 * Declares the vocabulary for per-request delivery statistics: enums naming the network, media
 * type and file source, a callback delegate that carries one request's measurements, and
 * CDNStatsEntry, a settable record with matching fields.
 */
using System;

namespace Pelberia.VideoPlayer.Core
{
    /// <summary>
    /// Unknown is 0, as in ContentDeliveryFileSources, so an unset value reads as Unknown.
    /// </summary>
    public enum ContentDeliveryNetworks
    {
        Unknown = 0,
        Akamai,
        Cloudflare,
        Cloudfront,
    }

    /// <summary>
    /// There are no explicit values here, so HLSPlaylist is 0 and is the default.
    /// </summary>
    public enum ContentDeliveryMediaTypes
    {
        HLSPlaylist,
        HLSSegment,
        Other
    }

    public delegate void CDNStatsAvailableDelegate(String url, String host, ContentDeliveryMediaTypes mediaType,
        ContentDeliveryNetworks network, bool isRedirect, bool isCacheHit, Int64 bytes, double responseRedirectTimeMs,
        double responseHeaderTimeMs, double downloadTime, double parallelDownloads);

    public enum ContentDeliveryFileSources
    {
        Unknown = 0,
        Origin,
        CDNNode,
        CDNNetwork,
    }

    public class CDNStatsEntry
    {
        public ContentDeliveryNetworks CDN { get; set; }
        public ContentDeliveryMediaTypes MediaType { get; set; }
        public bool IsRedirect { get; set; }
        public bool IsCacheHit { get; set; }
        public String Uri { get; set; }
        public Int64 Bytes { get; set; }
        public double ResponseRedirectTime { get; set; }
        public double ResponseHeaderTime { get; set; }

        public double DownloadTime { get; set; }
        public double ParallelDownloads { get; set; }
    }
}
