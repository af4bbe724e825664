/*
 * Opens one file of a clip from a byte offset in one of three ways: from a local folder, from a
 * plain HTTP base address, or from a delivery service whose redirect is followed with a second
 * client. Both HTTP ways use HttpRange. It builds a GET with an optional Range header and bearer
 * token, and its ReadAsync checks the status and skips to the offset when the server sent the
 * whole file. The caller owns each returned stream and must dispose it.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading;
using System.Threading.Tasks;
using Pelberia.Vid.Vmp4Net.Core.Abstractions;

namespace Pelberia.Vid.Vmp4Net.Core.Internal
{
    /// <summary>Clip files in a local folder.</summary>
    internal class HlsContextFs : IHlsContext
    {
        private readonly string _directory;

        public HlsContextFs(string directory)
        {
            _directory = directory;
        }

        public Task<Stream> GetFile(string relativePath, long position, long? length, CancellationToken cancellationToken)
        {
            // Opened for asynchronous reads with a 4096-byte buffer and shared read access, so
            // other readers can open the same file at the same time.
            var stream = new FileStream(Path.Combine(_directory, relativePath), FileMode.Open, FileAccess.Read, FileShare.Read, 4096, true);
            stream.Seek(position, SeekOrigin.Begin);
            return Task.FromResult<Stream>(stream);
        }
    }

    /// <summary>Clip files under a base address, read with HTTP range requests.</summary>
    internal class HlsContextHttp : IHlsContext
    {
        private readonly string _baseUrl;
        private readonly HttpClient _httpClient;

        public HlsContextHttp(string baseUrl, HttpClient httpClient)
        {
            _baseUrl = baseUrl;
            _httpClient = httpClient;
        }

        public Task<Stream> GetFile(string relativePath, long position, long? length, CancellationToken cancellationToken)
        {
            return HttpRange.GetAsync(_httpClient, HttpRange.Combine(_baseUrl, relativePath), position, length, null, cancellationToken);
        }
    }

    /// <summary>
    /// Clip files of a delivery-service asset: the asset address is asked with the delivery token,
    /// and a redirect it answers (to the CDN) is followed with the CDN client.
    /// </summary>
    internal class HlsContextDelivery : IHlsContext
    {
        private readonly string _assetUrl;
        private readonly HttpClient _deliveryHttpClient;
        private readonly Func<Task<string>> _getDeliveryToken;
        private readonly HttpClient _akamaiHttpClient;

        public HlsContextDelivery(string assetUrl, HttpClient deliveryHttpClient, Func<Task<string>> getDeliveryToken, HttpClient akamaiHttpClient)
        {
            _assetUrl = assetUrl;
            _deliveryHttpClient = deliveryHttpClient;
            _getDeliveryToken = getDeliveryToken;
            _akamaiHttpClient = akamaiHttpClient;
        }

        public async Task<Stream> GetFile(string relativePath, long position, long? length, CancellationToken cancellationToken)
        {
            // A token is fetched on every call, so the token delegate decides any caching or
            // refresh.
            var token = await _getDeliveryToken();
            var request = HttpRange.Request(HttpRange.Combine(_assetUrl, relativePath), position, length, token);
            var response = await _deliveryHttpClient.SendAsync(request, HttpCompletionOption.ResponseHeadersRead, cancellationToken);
            var status = (int)response.StatusCode;
            // A 3xx reply with a Location is followed by hand. A relative location is resolved
            // against the request address, the first response is released, and the same range is
            // asked of the second client without the bearer token.
            if (status >= 300 && status < 400 && response.Headers.Location != null)
            {
                var location = response.Headers.Location.IsAbsoluteUri
                    ? response.Headers.Location
                    : new Uri(request.RequestUri, response.Headers.Location);
                response.Dispose();
                return await HttpRange.GetAsync(_akamaiHttpClient, location, position, length, null, cancellationToken);
            }

            // Every other status, errors included, goes to ReadAsync, which disposes the response
            // and throws on a non-success code.
            return await HttpRange.ReadAsync(response, position, cancellationToken);
        }
    }

    internal static class HttpRange
    {
        public static Uri Combine(string baseUrl, string relativePath)
        {
            // Slashes at the join are trimmed and one is put back, so a base ending in "clip/" and
            // the path "/seg1.ts" join as "clip/seg1.ts".
            return new Uri(baseUrl.TrimEnd('/') + "/" + relativePath.TrimStart('/'));
        }

        public static HttpRequestMessage Request(Uri uri, long position, long? length, string bearerToken)
        {
            var request = new HttpRequestMessage(HttpMethod.Get, uri);
            // A read from byte 0 with no length needs no Range header. Range ends are inclusive:
            // position 100 and length 50 give bytes=100-149, and a null length leaves the end open
            // (bytes=100-).
            if (position > 0 || length.HasValue)
            {
                request.Headers.Range = new RangeHeaderValue(position, length.HasValue ? position + length.Value - 1 : null);
            }

            if (bearerToken != null)
            {
                request.Headers.Authorization = new AuthenticationHeaderValue("Bearer", bearerToken);
            }

            return request;
        }

        public static async Task<Stream> GetAsync(HttpClient client, Uri uri, long position, long? length, string bearerToken, CancellationToken cancellationToken)
        {
            // ResponseHeadersRead returns once the headers arrive, so the body is streamed rather
            // than buffered in memory.
            var response = await client.SendAsync(Request(uri, position, length, bearerToken), HttpCompletionOption.ResponseHeadersRead, cancellationToken);
            return await ReadAsync(response, position, cancellationToken);
        }

        /// <summary>The body from <paramref name="position"/>: a server that ignores the range sends it all, and the head is skipped.</summary>
        public static async Task<Stream> ReadAsync(HttpResponseMessage response, long position, CancellationToken cancellationToken)
        {
            // On failure the response is disposed before the rethrow, because the caller never
            // receives it to dispose.
            try
            {
                response.EnsureSuccessStatusCode();
            }
            catch
            {
                response.Dispose();
                throw;
            }

            var stream = await response.Content.ReadAsStreamAsync(cancellationToken);
            // A 206 body already starts at position. A 200 body starts at byte 0, so position
            // bytes are read in chunks of up to 8192 and dropped. If the body ends first, the loop
            // stops early and the stream is left at its end.
            if (response.StatusCode != HttpStatusCode.PartialContent && position > 0)
            {
                var skip = new byte[8192];
                var left = position;
                while (left > 0)
                {
                    var read = await stream.ReadAsync(skip, 0, (int)Math.Min(skip.Length, left), cancellationToken);
                    if (read == 0)
                    {
                        break;
                    }

                    left -= read;
                }
            }

            return stream;
        }
    }
}
