using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;

namespace Pelberia.Asset.DownloadClient.CdnStat
{
    public static class HttpTools
    {
        /// <summary>
        /// Cloudflare cache status values meaning the edge served its own copy; matched as
        /// case-sensitive ordinal prefixes of the header value.
        /// </summary>
        readonly static System.Collections.Generic.List<string> _cloudflareHits = new System.Collections.Generic.List<string>()
        {
            "HIT",
            "UPDATING"
        };

        /// <summary>
        /// Cloudflare statuses meaning the edge went to the origin; consulted only after no hit
        /// prefix matched.
        /// </summary>
        readonly static System.Collections.Generic.List<string> _cloudflareMisses = new System.Collections.Generic.List<string>()
        {
            "MISS",
            "EXPIRED",
            "STALE",
            "IGNORED",
            "REVALIDATED"
        };

        /// <summary>
        /// Akamai hit codes; TCP_MEM_HIT needs its own entry because it does not start with
        /// TCP_HIT.
        /// </summary>
        readonly static System.Collections.Generic.List<string> _akamaiHits = new System.Collections.Generic.List<string>()
        {
            "TCP_HIT",
            "TCP_MEM_HIT"
        };
        /// <summary>
        /// TCP_REFRESH_HIT belongs here and is never taken for a hit, since it does not start with
        /// TCP_HIT.
        /// </summary>
        readonly static System.Collections.Generic.List<string> _akamaiMisses = new System.Collections.Generic.List<string>()
        {
            "TCP_MISS",
            "TCP_REFRESH_HIT",
            "TCP_REFRESH_MISS"
        };

        /// <summary>
        /// Each call builds a new handler that the returned client owns; the caller disposes the
        /// client.
        /// </summary>
        public static HttpClient GetNoRedirectHttpClient()
        {
            var httpClientHandler = new System.Net.Http.HttpClientHandler()
            {
                AllowAutoRedirect = false
            };
            return new System.Net.Http.HttpClient(httpClientHandler);
        }

        public static bool IsRedirect(HttpResponseMessage response)
        {
            // True for 301, 302, 303 and 307; every other status returns false.
            if (response.StatusCode == System.Net.HttpStatusCode.Moved 
                || response.StatusCode == System.Net.HttpStatusCode.Moved
                || response.StatusCode == System.Net.HttpStatusCode.RedirectKeepVerb
                || response.StatusCode == System.Net.HttpStatusCode.RedirectMethod
                || response.StatusCode == System.Net.HttpStatusCode.Found)
            {
                return true;
            }
            return false;
        }

        public static string GetRedirectLocation(HttpResponseMessage response)
        {
            // Returns the first Location value as written, so it may be relative; null when the
            // header is absent.
            if (response.Headers.TryGetValues("Location", out var locations))
            {
                return locations.FirstOrDefault();
            }
            return null;
        }

        public static void SetContentDeliveryHeaders(HttpRequestMessage request)
        {
            // Must run before the request is sent, since it only changes the outgoing headers.
            request.Headers.Pragma.Add(new NameValueHeaderValue("akamai-x-cache-on"));
            request.Headers.Pragma.Add(new NameValueHeaderValue("akamai-x-cache-remote-on"));
        }

        public static ResponseContentDeliveryInformation GetContentDeliveryInformation(HttpResponseMessage response)
        {
            var info = new ResponseContentDeliveryInformation();
            info.Network = ContentDeliveryNetworks.Unknown;
            info.FileSource = ContentDeliveryFileSources.Unknown;

            // CF-RAY is checked first, so a response carrying both Cloudflare and Akamai headers
            // is reported as Cloudflare.
            if (response.Headers.TryGetValues("CF-RAY", out var cfRay))
            {
                info.Network = ContentDeliveryNetworks.Cloudflare;

                //cloudfare http://support.cloudflare.com/entries/44340441#how_can_i_tell_if_caching_is_enabled

                if (response.Headers.TryGetValues("CF-Cache-Status", out var cfCacheStat))
                {
                    // A hit prefix wins over a miss prefix: "HIT" gives CDNNode, "MISS" gives
                    // Origin, and "DYNAMIC" matches neither and stays Unknown.
                    if (cfCacheStat.Any(h => _cloudflareHits.Any(hit => h.StartsWith(hit, System.StringComparison.Ordinal))))
                    {
                        info.FileSource = ContentDeliveryFileSources.CDNNode;
                    }
                    else if (cfCacheStat.Any(h => _cloudflareMisses.Any(miss => h.StartsWith(miss, System.StringComparison.Ordinal))))
                    {
                        info.FileSource = ContentDeliveryFileSources.Origin;
                    }
                    else
                    {
                        info.FileSource = ContentDeliveryFileSources.Unknown;
                    }
                }
                else
                {
                    // Cloudflare without a cache status header is taken as fetched from origin.
                    info.FileSource = ContentDeliveryFileSources.Origin;
                }
            }
            else if (response.Headers.TryGetValues("X-Cache", out var akCache))
            {
                info.Network = ContentDeliveryNetworks.Akamai;

                //download.mozilla.org*/TCP_HIT
                //x-cache: TCP_HIT from a96-16-54-121.deploy.akamaitechnologies.com (AkamaiGHost/9.6.1.4-22211773) (-)
                //x-cache-remote: TCP_HIT from a184-30-202-160.deploy.akamaitechnologies.com (AkamaiGHost/10.2.0-43111289) (-)

                //download.mozilla.org*/TCP_MISS
                //x-cache: TCP_MISS from a96-16-54-121.deploy.akamaitechnologies.com (AkamaiGHost/9.6.1.4-22211773) (-)
                //x-cache-remote: TCP_MISS from a184-30-202-200.deploy.akamaitechnologies.com (AkamaiGHost/10.2.0-43111289) (-)

                if (akCache.Any(h => _akamaiHits.Any(hit => h.StartsWith(hit, System.StringComparison.Ordinal))))
                {
                    info.FileSource = ContentDeliveryFileSources.CDNNode;
                }
                else
                {
                    // On a local miss, X-Cache-Remote reports the parent tier: X-Cache TCP_MISS
                    // with X-Cache-Remote TCP_HIT yields CDNNetwork.
                    if (response.Headers.TryGetValues("X-Cache-Remote", out var akCacheRemote))
                    {
                        // When the remote value matches neither list, FileSource keeps the Unknown
                        // set earlier, even if X-Cache showed TCP_MISS.
                        if (akCacheRemote.Any(h => _akamaiHits.Any(hit => h.StartsWith(hit, System.StringComparison.Ordinal))))
                        {
                            info.FileSource = ContentDeliveryFileSources.CDNNetwork;
                        }
                        else if (akCacheRemote.Any(h => _akamaiMisses.Any(miss => h.StartsWith(miss, System.StringComparison.Ordinal))))
                        {
                            info.FileSource = ContentDeliveryFileSources.Origin;
                        }
                    }
                    else if (akCache.Any(h => _akamaiMisses.Any(miss => h.StartsWith(miss, System.StringComparison.Ordinal))))
                    {
                        // Without a remote header, a local miss code means origin.
                        info.FileSource = ContentDeliveryFileSources.Origin;
                    }
                    else
                    {
                        info.FileSource = ContentDeliveryFileSources.Unknown;
                    }
                }
            }
            else
            {
                // No recognised CDN header: Network stays Unknown and the file is assumed to come
                // from origin.
                info.FileSource = ContentDeliveryFileSources.Origin;
            }

            // Serving from either CDN tier counts as cached; Origin and Unknown do not.
            info.IsCachedResponse = info.FileSource == ContentDeliveryFileSources.CDNNode || info.FileSource == ContentDeliveryFileSources.CDNNetwork;
            return info;
        }
    }
}
