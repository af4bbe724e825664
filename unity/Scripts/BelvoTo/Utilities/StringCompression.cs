/*
 * Turns text into GZip-compressed UTF-8 bytes and back; the two extension methods reverse each
 * other.
 */
using System.IO;
using System.IO.Compression;
using System.Text;

namespace BelvoTo.Utilities
{
    /// <summary>Text kept small for the network: UTF-8 in GZip and back.</summary>
    public static class StringCompression
    {
        public static byte[] Compress(this string text)
        {
            using var output = new MemoryStream();
            // The GZip stream must be disposed before ToArray so its last block and footer reach
            // the memory stream; reading inside the block would give incomplete data.
            using (var gzip = new GZipStream(output, CompressionLevel.Optimal))
            {
                // Null compresses like empty text, so it decompresses to an empty string.
                byte[] bytes = Encoding.UTF8.GetBytes(text ?? "");
                gzip.Write(bytes, 0, bytes.Length);
            }
            return output.ToArray();
        }

        public static string Decompress(this byte[] compressed)
        {
            using var input = new GZipStream(new MemoryStream(compressed), CompressionMode.Decompress);
            using var reader = new StreamReader(input, Encoding.UTF8);
            return reader.ReadToEnd();
        }
    }
}
