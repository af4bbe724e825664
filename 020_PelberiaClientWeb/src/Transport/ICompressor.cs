/*
 * Compression-only contract from source to destination stream, naming its encoding type.
 */
using System.Threading.Tasks;

namespace Pelberia.Client.Web.Transport
{
    public interface ICompressor
    {
        string EncodingType { get; }

        Task Compress(System.IO.Stream source, System.IO.Stream destination);
    }
}
