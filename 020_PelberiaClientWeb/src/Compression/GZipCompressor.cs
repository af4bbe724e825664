/*
 * GZip compressor: it reports "gzip" as its encoding name and wraps streams in GZipStream. The
 * true leaveOpen argument keeps the caller's stream open after the wrapper is disposed.
 */
using System.IO;
using System.IO.Compression;

namespace Pelberia.Client.Web.Compression
{
    public class GZipCompressor : Compressor
    {
        private const string GZipEncoding = "gzip";
        public override string EncodingType => GZipEncoding;

        public override Stream CreateCompressionStream(Stream output)
        {
            return new GZipStream(output, CompressionMode.Compress, true);
        }

        public override Stream CreateDecompressionStream(Stream input)
        {
            return new GZipStream(input, CompressionMode.Decompress, true);
        }
    }
}
