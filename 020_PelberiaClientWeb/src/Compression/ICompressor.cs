/*
 * Contract for stream compression and decompression, exposing the encoding type name as a string.
 */
using System.Threading.Tasks;

namespace Pelberia.Client.Web.Compression
{
    public interface ICompressor
    {
        string EncodingType { get; }

        Task Compress(System.IO.Stream source, System.IO.Stream destination);

        Task Decompress(System.IO.Stream source, System.IO.Stream decompress);
    }
}
