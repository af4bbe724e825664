/*
 * Builds HTTP contexts by formatting host, share and location into a configured URL pattern. A
 * trailing master.m3u8 is trimmed so the context gets the playlist's base URL, and every context
 * shares the injected HttpClient.
 */
using System.Net.Http;
using Pelberia.Vid.Vmp4Net.Core.Abstractions;

namespace Pelberia.Vid.Vmp4Net.Core
{
    public class HlsContextFactoryHttp : IHlsContextFactory
    {
        private readonly HttpClient _httpClient;
        private readonly string _urlPattern;

        public HlsContextFactoryHttp(HttpClient httpClient, HlsContextFactoryHttpOptions options)
        {
            _httpClient = httpClient;
            _urlPattern = options.UrlPattern;
        }

        public IHlsContext CreateContext(string host, string share, string location)
        {
            if (string.IsNullOrEmpty(_urlPattern))
            {
                throw new System.InvalidOperationException("URL pattern is not set");
            }

            // The pattern's {0}, {1} and {2} placeholders take host, share and location in that
            // order.
            return CreateContext(string.Format(_urlPattern, host, share, location));
        }

        public IHlsContext CreateContext(string m3U8Path)
        {
            var uriBuilder = new System.UriBuilder(m3U8Path);
            if (uriBuilder.Path.EndsWith("/master.m3u8"))
            {
                uriBuilder.Path = uriBuilder.Path.Substring(0, uriBuilder.Path.Length - "/master.m3u8".Length);
            }

            return new Internal.HlsContextHttp(uriBuilder.ToString(), _httpClient);
        }
    }

    public class HlsContextFactoryHttpOptions
    {
        public string UrlPattern { get; set; }
    }
}
