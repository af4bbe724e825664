/*
 * Holds the data records for the HLS cache and the factory that builds it. HLSCacheCachedRedirect
 * stores a resolved redirect with its prefixes, server parts, time and token.
 * HLSCacheTrackedPlaylist stores one tracked media playlist with its per-segment arrays and server
 * location. HLSCacheFactory satisfies IHLSCacheFactory by building HLSCache instances.
 */
using System;
using System.Net.Http;
using System.Security.Cryptography;
using System.Web;
using Pelberia.Media.Formats.HLS;
using Pelberia.VideoPlayer.Core;

namespace Pelberia.VideoPlayer.Caching
{
    /// <summary>
    /// Property bag with no logic of its own; any rule linking these values, such as when
    /// IsPrefixed or IsRedirected is set, lives in the code that fills it.
    /// </summary>
    class HLSCacheCachedRedirect 
    {
        public bool IsPrefixed { get; set; }
        public bool IsRedirected { get; set; }
        public Uri OriginalUri { get; set; }
        public Uri RedirectUri { get; set; }
        public string OriginalPrefix { get; set; }
        public string RedirectPrefix { get; set; }
        public string RedirectProtocol { get; set; }
        public string RedirectServer { get; set; }
        public int RedirectPort { get; set; }
        public DateTime CachedTime { get; set; }
        public String CDNToken { get; set; }
    }

    /// <summary>
    /// Property bag with no logic; the three arrays below are plain references, so any agreement in
    /// their lengths is up to the code that assigns them.
    /// </summary>
    class HLSCacheTrackedPlaylist 
    {
        public int VideoComponentIndex { get; set; }
        public HLSMediaPlaylist MediaPlaylist { get; set; }
        public int? LastRequestedSegmentIndex { get; set; }
        public DateTime? FirstRequestedSegmentTime { get; set; }
        public bool[] IsSegmentDownloaded { get; set; }
        public bool[] IsSegmentDownloading { get; set; }
        public string[] SegmentUri { get; set; }
        public String ServerPath { get; set; }
        public string Protocol { get; set; }
        public string Server { get; set; }
        public int Port { get; set; }
        public string QueryParameters { get; set; }
        public string BasePlaylistPath { get; set; }
        public bool NoPrefetch { get; set; }
        public bool IsMain { get; set; }
        public bool IsFinal { get; set; }
        public long LastSize { get; set; }

    }
    /// <summary>
    /// Each call returns a new HLSCache, so two callers never share cache state through this
    /// factory.
    /// </summary>
    public class HLSCacheFactory : IHLSCacheFactory
    {
        public IHLSCache CreateObject()
        {
            return new HLSCache();
        }

    }

}
