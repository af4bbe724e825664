/*
 * Deflate compressor: it reports "deflate" as its encoding name and wraps streams in
 * DeflateStream. The true leaveOpen argument keeps the underlying stream open when the wrapper is
 * disposed.
 */
using System.IO;
using System.IO.Compression;

namespace Pelberia.Client.Web.Compression
{
    public class DeflateCompressor : Compressor
    {
        private const string DeflateEncoding = "deflate";
        public override string EncodingType => DeflateEncoding;

        public override Stream CreateCompressionStream(Stream output)
        {
            return new DeflateStream(output, CompressionMode.Compress, true);
        }

        public override Stream CreateDecompressionStream(Stream input)
        {
            return new DeflateStream(input, CompressionMode.Decompress, true);
        }
    }
}
