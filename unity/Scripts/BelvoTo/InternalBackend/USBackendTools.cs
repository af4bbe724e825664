/*
 * Reads an HTTP response body as UTF-8 text, first undoing any gzip or deflate compression named
 * in its Content-Encoding header. The backend client uses it for JSON answers, error messages and
 * the speech voices list.
 */
using System.IO;
using System.IO.Compression;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace BelvoTo.InternalBackend
{
    public static class USBackendTools
    {
        /// <summary>
        /// The response's body as text, unpacked where the server sent it gzip- or
        /// deflate-encoded; empty when there is no body.
        /// </summary>
        public static async Task<string> UnpackResponseString(HttpResponseMessage response)
        {
            if (response?.Content == null)
            {
                return "";
            }
            var bytes = await response.Content.ReadAsByteArrayAsync();
            var encodings = response.Content.Headers.ContentEncoding;
            Stream unpacked = null;
            // gzip is checked first, so when both encodings are listed only gzip is undone.
            if (encodings.Contains("gzip"))
            {
                unpacked = new GZipStream(new MemoryStream(bytes), CompressionMode.Decompress);
            }
            else if (encodings.Contains("deflate"))
            {
                unpacked = new DeflateStream(new MemoryStream(bytes), CompressionMode.Decompress);
            }
            if (unpacked == null)
            {
                // Without a known encoding, the bytes are read as UTF-8 text unchanged.
                return Encoding.UTF8.GetString(bytes);
            }
            using (var reader = new StreamReader(unpacked, Encoding.UTF8))
            {
                return await reader.ReadToEndAsync();
            }
        }
    }
}
