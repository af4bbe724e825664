using System.IO;
using System.Threading.Tasks;

namespace Pelberia.Client.Web.Compression
{
    /// <summary>
    /// Base of the codecs: copies a stream through the codec's stream in either direction.
    /// </summary>
    public abstract class Compressor : ICompressor
    {
        public abstract string EncodingType { get; }

        public abstract Stream CreateCompressionStream(Stream output);

        public abstract Stream CreateDecompressionStream(Stream input);

        public async Task Compress(Stream source, Stream destination)
        {
            using (var compressed = CreateCompressionStream(destination))
            {
                await source.CopyToAsync(compressed);
            }
        }

        public async Task Decompress(Stream source, Stream destination)
        {
            using (var decompressed = CreateDecompressionStream(source))
            {
                await decompressed.CopyToAsync(destination);
            }

            // The handler hands the stream on as the reply body, so it is read from its start.
            if (destination.CanSeek)
            {
                destination.Position = 0;
            }
        }
    }
}
