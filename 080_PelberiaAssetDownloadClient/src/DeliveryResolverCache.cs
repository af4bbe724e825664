/*
 * Resolves a URL to its redirect target with one GET and caches the answer process-wide for 110
 * minutes, keyed by the URL. A non-redirect response caches the URL itself, so later calls skip
 * the request either way; a failed request throws and caches nothing.
 */
using Pelberia.Asset.DownloadClient.CdnStat;
using System;
using System.Net.Http;
using System.Runtime.Caching;
using System.Threading.Tasks;

namespace Pelberia.Asset.DownloadClient
{
    public static class DeliveryResolverCache
    {
        private static MemoryCache _cache = new MemoryCache("DeliveryResolver");
        private static TimeSpan _expiration = TimeSpan.FromMinutes(110);
        
        public static async Task<string> Resolve(HttpClient client, string url)
        {
            string result = _cache[url] as string;
            if (result != null)
                return result;

            using (var res = await client.GetAsync(url))
            {
                result = url;
                if(HttpTools.IsRedirect(res))
                    result = HttpTools.GetRedirectLocation(res);
            }

            _cache.Set(url, result, DateTimeOffset.Now.Add(_expiration));
            
            return result;
        }
    }
}
