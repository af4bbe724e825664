/*
 * Reads one line a byte at a time and drops every carriage return. It returns the text without the
 * newline, plus the count of bytes consumed, including the newline.
 */
using System.Text;

namespace Pelberia.Infrastructure.Telemetry;

internal static class StreamExtensions
{
    public static async Task<(string Line, int BytesRead)> ReadLineAsync(this Stream stream)
    {
        var buffer = new byte[1];
        var sb = new StringBuilder();
        var bytesRead = 0;
        while (true)
        {
            var read = await stream.ReadAsync(buffer.AsMemory(0, 1));
            bytesRead += read;
            // At end of stream, it returns the text read so far. If nothing was read, this is an
            // empty string with zero bytes.
            if (read == 0 || buffer[0] == '\n')
            {
                return (sb.ToString(), bytesRead);
            }
            if (buffer[0] != '\r')
            {
                sb.Append((char)buffer[0]);
            }
        }
    }
}
