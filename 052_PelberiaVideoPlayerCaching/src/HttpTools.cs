using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Web;
using Pelberia.VideoPlayer.Core;

namespace Pelberia.VideoPlayer.Caching
{
    public static class HttpTools
    {
        /// <summary>
        /// Builds a new handler and client on every call. With AllowAutoRedirect off, 3xx responses
        /// come back to the caller unchanged.
        /// </summary>
        public static HttpClient GetNoRedirectHttpClient()
        {
            HttpClientHandler httpClientHandler = new HttpClientHandler();
            httpClientHandler.AllowAutoRedirect = false;
            return new HttpClient(httpClientHandler);
        }

        /// <summary>
        /// Returns true for status codes 301, 302, 303 and 307, and false for any other code.
        /// </summary>
        public static bool IsRedirect(HttpResponseMessage response)
        {

            if (response.StatusCode == HttpStatusCode.Moved
                || response.StatusCode == HttpStatusCode.Moved
                || response.StatusCode == HttpStatusCode.RedirectKeepVerb
                || response.StatusCode == HttpStatusCode.RedirectMethod
                || response.StatusCode == HttpStatusCode.Found)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Returns the first Location header value as written, relative or absolute, or null if the
        /// header is absent.
        /// </summary>
        public static string GetRedirectLocation(HttpResponseMessage response)
        {
            if (response.Headers.TryGetValues("Location", out IEnumerable<string> locationValues))
            {
                return locationValues.FirstOrDefault();
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// The url must be absolute or the Uri constructor throws. The result is the decoded value,
        /// or null when the parameter is missing.
        /// </summary>
        public static string GetQueryParam(string url, string paramName)
        {
            Uri uri = new Uri(url);
            var queryParams = HttpUtility.ParseQueryString(uri.Query);
            return queryParams.Get(paramName);
        }

        /// <summary>
        /// Sets or replaces one parameter and keeps the others. The query collection's ToString
        /// re-encodes the whole query string.
        /// </summary>
        public static Uri AddParameter(Uri url, string paramName, string paramValue)
        {
            var uriBuilder = new UriBuilder(url);
            var query = HttpUtility.ParseQueryString(uriBuilder.Query);
            query[paramName] = paramValue;
            uriBuilder.Query = query.ToString();
            return uriBuilder.Uri;
        }

        static readonly string _deliveryTokenQueryParam = "Authorization";

        /// <summary>
        /// An empty or null token returns the URL unchanged. Token "abc" becomes the query
        /// parameter Authorization with the value "Bearer abc", while "Basic abc" is left as it is.
        /// </summary>
        public static Uri AddDeliveryAuthenticationToken(Uri url, string token)
        {
            if (string.IsNullOrEmpty(token))
                return url;

            var uriBuilder = new UriBuilder(url);
            var query = HttpUtility.ParseQueryString(uriBuilder.Query);
            // If the token already carries an auth scheme, do not modify the value
            string prefix = _authSchemes.Any(scheme => token.StartsWith(scheme)) ? "" : "Bearer ";
            query[_deliveryTokenQueryParam] = prefix + token;
            uriBuilder.Query = query.ToString();
            return uriBuilder.Uri;
        }

        static readonly List<string> _authSchemes = new List<string> {
              "Basic ",
              "Bearer ",
              "Digest ",
              "HOBA ",
              "Mutual ",
              "Negotiate ",
              "OAuth ",
              "SCRAM-SHA-1 ",
              "SCRAM-SHA-256 ",
              "vapid ",
        };

        /// <summary>
        /// Applies the same prefix rule as the query version, but writes the request's
        /// Authorization header. It returns false, leaving the request untouched, when there is no
        /// token.
        /// </summary>
        public static bool AddDeliveryAuthenticationTokenToHeader(HttpRequestMessage request, string token)
        {
            if (string.IsNullOrEmpty(token))
                return false;
            // If the token already carries an auth scheme, do not modify the value
            string prefix = _authSchemes.Any(scheme => token.StartsWith(scheme)) ? "" : "Bearer ";
            request.Headers.Add("Authorization", prefix + token);
            return true;
        }

        /// <summary>
        /// Replaces the URL's whole query with the given one and drops any fragment. For example,
        /// .../seg1.ts?a=1 with "t=9" becomes .../seg1.ts?t=9.
        /// </summary>
        public static Uri AddCDNAuthenticationToken(Uri url, string query)
        {
            if (string.IsNullOrEmpty(query))
                return url;
            return new Uri(url.GetLeftPart(UriPartial.Path) + "?" + query);
        }

        static readonly List<string> _pelberiaDeliveryHosts = new List<string> {
            "asset.media-delivery.example",
            "asset-dev.media-delivery.example",
            "asset-stage.media-delivery.example",
            "grid.media-partner.example",
        };

        /// <summary>
        /// The host is lowercased and must equal a list entry exactly, so subdomains of those hosts
        /// do not match.
        /// </summary>
        public static bool IsPelberiaDelivery(Uri url)
        {
            string host = url.Host;
            return _pelberiaDeliveryHosts.Contains(host.ToLower());
        }

        /// <summary>
        /// Returns the whole query without its leading '?', or an empty string when there is none,
        /// in the form AddCDNAuthenticationToken expects.
        /// </summary>
        public static string GetCDNAuthenticationToken(Uri uri)
        {
            // Just get the query
            return uri.Query.TrimStart('?');
        }

        public static void SetContentDeliveryHeaders(HttpRequestMessage request)
        {
            // Add Akamai
            request.Headers.Pragma.Add(new System.Net.Http.Headers.NameValueHeaderValue("akamai-x-cache-on"));
            request.Headers.Pragma.Add(new System.Net.Http.Headers.NameValueHeaderValue("akamai-x-cache-remote-on"));
        }

        /// <summary>
        /// Header values are matched by ordinal prefix against these lists, so "HIT" matches "HIT"
        /// but not "hit".
        /// </summary>
        static readonly List<string> _cloudflareHits = new List<string> { "HIT", "UPDATING" };
        static readonly List<string> _cloudflareMisses = new List<string> { "MISS", "EXPIRED", "STALE", "IGNORED", "REVALIDATED" };
        static readonly List<string> _akamaiHits = new List<string> { "TCP_HIT", "TCP_MEM_HIT" };
        static readonly List<string> _akamaiMisses = new List<string> { "TCP_MISS", "TCP_REFRESH_HIT", "TCP_REFRESH_MISS" };
        static readonly List<string> _cloudFrontHits = new List<string> { "Hit", "RefreshHit" };
        static readonly List<string> _cloudFrontMisses = new List<string> { "Miss" };

        /// <summary>
        /// The checks run in a fixed order. A CF-RAY header wins first; otherwise an X-Cache value
        /// containing "cloudfront" or "akamai", ignoring case, picks the network. For example,
        /// X-Cache "TCP_MISS from node" mentioning akamai plus X-Cache-Remote "TCP_HIT" gives
        /// network Akamai, source CDNNetwork, and a cached response.
        /// </summary>
        public static ResponseContentDeliveryInformation GetContentDeliveryInformation(HttpResponseMessage response)
        {
            var result = new ResponseContentDeliveryInformation();
            result.Network = ContentDeliveryNetworks.Unknown;
            result.FileSource = ContentDeliveryFileSources.Unknown;
            if (response.Headers.TryGetValues("CF-RAY", out var cfray))
            {
                result.Network = ContentDeliveryNetworks.Cloudflare;
                if (response.Headers.TryGetValues("CF-Cache-Status", out var cfCacheStatus))
                {
                    // Hit is checked before miss, and prefix matching is case-sensitive; an
                    // unknown status counts as Unknown.
                    if (cfCacheStatus.Any(h => _cloudflareHits.Any(hit => h.StartsWith(hit, StringComparison.Ordinal))))
                        result.FileSource = ContentDeliveryFileSources.CDNNode;
                    else if (cfCacheStatus.Any(h => _cloudflareMisses.Any(miss => h.StartsWith(miss, StringComparison.Ordinal))))
                        result.FileSource = ContentDeliveryFileSources.Origin;
                    else
                        result.FileSource = ContentDeliveryFileSources.Unknown;
                }
                else
                {
                    // A CF-RAY header without CF-Cache-Status is counted as served from the
                    // origin.
                    result.FileSource = ContentDeliveryFileSources.Origin;
                }
            }
            else if (response.Headers.TryGetValues("X-Cache", out var xCache))
            {
                // X-Cache without a cloudfront or akamai mention leaves the result as Unknown.
                if (xCache.Any(x => x.ToLower().Contains("cloudfront")))
                {
                    result.Network = ContentDeliveryNetworks.Cloudfront;
                    // The hit list is checked before the miss list, so a value such as "RefreshHit
                    // from ..." counts as served from a CDN node.
                    if (xCache.Any(h => _cloudFrontHits.Any(hit => h.StartsWith(hit, StringComparison.Ordinal))))
                        result.FileSource = ContentDeliveryFileSources.CDNNode;
                    else if (xCache.Any(h => _cloudFrontMisses.Any(miss => h.StartsWith(miss, StringComparison.Ordinal))))
                        result.FileSource = ContentDeliveryFileSources.Origin;
                    else
                        result.FileSource = ContentDeliveryFileSources.Unknown;
                }
                else if (xCache.Any(x => x.ToLower().Contains("akamai")))
                {
                    result.Network = ContentDeliveryNetworks.Akamai;
                    if (xCache.Any(h => _akamaiHits.Any(hit => h.StartsWith(hit, StringComparison.Ordinal))))
                    {
                        result.FileSource = ContentDeliveryFileSources.CDNNode;
                    }
                    else
                    {
                        // Maybe it's in the remote cache
                        if (response.Headers.TryGetValues("X-Cache-Remote", out var remoteCache))
                        {
                            // A remote hit means a parent cache in the network served the file. If
                            // the remote value matches neither list, the source stays Unknown.
                            if (remoteCache.Any(h => _akamaiHits.Any(hit => h.StartsWith(hit, StringComparison.Ordinal))))
                            {
                                result.FileSource = ContentDeliveryFileSources.CDNNetwork;
                            }
                            else if (remoteCache.Any(h => _akamaiMisses.Any(miss => h.StartsWith(miss, StringComparison.Ordinal))))
                            {
                                result.FileSource = ContentDeliveryFileSources.Origin;
                            }
                        }
                        else
                        {
                            // Without X-Cache-Remote, only a miss in X-Cache itself marks the
                            // origin; any other value leaves the source Unknown.
                            if (xCache.Any(h => _akamaiMisses.Any(miss => h.StartsWith(miss, StringComparison.Ordinal))))
                            {
                                result.FileSource = ContentDeliveryFileSources.Origin;
                            }
                        }
                    }
                }
            }
            // Only CDNNode and CDNNetwork count as cached; Origin and Unknown do not.
            result.IsCachedResponse = result.FileSource == ContentDeliveryFileSources.CDNNode || result.FileSource == ContentDeliveryFileSources.CDNNetwork;
            return result;
        }
    }

    /// <summary>
    /// Plain result holder. GetContentDeliveryInformation sets both enums to Unknown before reading
    /// the headers.
    /// </summary>
    public class ResponseContentDeliveryInformation
    {
        public ContentDeliveryNetworks Network { get; set; }
        public ContentDeliveryFileSources FileSource { get; set; }
        public bool IsCachedResponse { get; set; }
    }
}
