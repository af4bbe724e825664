/*
 * Sets up stream compression as a template: a subclass supplies the encoding name and a
 * compressing wrapper stream, and Compress copies the source through that wrapper into the
 * destination.
 */
using System.IO;
using System.IO.Compression;
using System.Threading.Tasks;

namespace Pelberia.Client.Web.Transport
{
    public abstract class Compressor : ICompressor
    {
        public abstract string EncodingType { get; }

        protected abstract Stream CreateCompressionStream(Stream output);

        public async Task Compress(Stream source, Stream destination)
        {
            // Disposing the wrapper flushes the last compressed block into the destination.
            using (var compressed = CreateCompressionStream(destination))
            {
                await source.CopyToAsync(compressed);
            }
        }
    }

    public class GZipCompressor : Compressor
    {
        public override string EncodingType => "gzip";

        protected override Stream CreateCompressionStream(Stream output)
        {
            // leaveOpen is true, so the destination stays open for the caller after the gzip
            // stream is disposed.
            return new GZipStream(output, CompressionMode.Compress, true);
        }
    }
}
