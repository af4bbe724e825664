/*
 * Sends each request through the standard handler and then replaces the body with a decompressed
 * copy when the response declares a content encoding. The encoding is matched against the
 * registered compressors without regard to case; gzip and deflate are registered by default. An
 * encoding with no matching compressor leaves the response as it came.
 */
using System.Collections.ObjectModel;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading;
using System.Threading.Tasks;
using System;
using System.IO;

namespace Pelberia.Client.Web.Compression
{
    public class DecompressionHandler : HttpClientHandler
    {
        /// <summary>
        /// This collection is public and mutable, so callers can add or remove compressors after
        /// construction. The lookup takes the first entry whose encoding name matches.
        /// </summary>
        public Collection<ICompressor> Compressors;

        public DecompressionHandler()
        {
            this.Compressors = new Collection<ICompressor>();
            this.Compressors.Add(new GZipCompressor());
            this.Compressors.Add(new DeflateCompressor());
        }

        protected override async Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
        {
            var response = await base.SendAsync(request, cancellationToken);
            if (response.Content.Headers.ContentEncoding != null && response.Content.Headers.ContentEncoding.Any())
            {
                // Only the first listed encoding is tried; for a header of "gzip, br", only gzip
                // is looked up.
                string encoding = response.Content.Headers.ContentEncoding.First();
                var compressor = this.Compressors.FirstOrDefault(c => c.EncodingType.Equals(encoding, StringComparison.OrdinalIgnoreCase));
                if (compressor != null)
                {
                    response.Content = await DecompressContent(response.Content, compressor);
                }
            }
            return response;
        }

        private static async Task<HttpContent> DecompressContent(HttpContent compressedContent, ICompressor compressor)
        {
            using (compressedContent)
            {
                // The decompressed bytes go into a memory stream that the new StreamContent takes
                // over, so the whole body is held in memory.
                var decompressed = new MemoryStream();
                await compressor.Decompress(await compressedContent.ReadAsStreamAsync(), decompressed);
                return new StreamContent(decompressed)
                {
                    Headers = { ContentType = compressedContent.Headers.ContentType }
                };
            }
        }
    }
}
