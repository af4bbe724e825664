/*
 * Wraps another HttpContent and compresses its body while it is being sent, using an ICompressor.
 * The constructor copies the inner content's headers and adds the compressor's encoding to
 * Content-Encoding. Serialization reads the inner stream, compresses it into the target stream and
 * then disposes the inner content.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;

namespace Pelberia.Client.Web.Transport
{
    public class CompressedContent : HttpContent
    {
        private readonly ICompressor compressor;
        private readonly HttpContent content;

        public CompressedContent(HttpContent content, ICompressor compressor)
        {
            this.content = content;
            this.compressor = compressor;

            this.AddHeaders();
        }

        protected override bool TryComputeLength(out long length)
        {
            // The compressed size is not known until compression has run, so no length is reported
            // and no precomputed Content-Length can be set.
            length = -1;
            return false;
        }

        protected override async Task SerializeToStreamAsync(Stream stream, TransportContext context)
        {
            // The wrapped content is disposed once its stream has been compressed into the target.
            using (content)
            {
                var input = await content.ReadAsStreamAsync();
                await compressor.Compress(input, stream);
            }
        }

        private void AddHeaders()
        {
            foreach (var header in this.content.Headers)
            {
                Headers.TryAddWithoutValidation(header.Key, header.Value);
            }

            Headers.ContentEncoding.Add(compressor.EncodingType);
        }
    }
}
