/*
 * Reads a line from a stream one byte at a time, stopping at '\n' or end of stream and dropping
 * every '\r'; each byte becomes one char, so multi-byte text is not decoded. Example: "ab\r\n"
 * yields ("ab", 4), and an exhausted stream yields ("", 0).
 */
using System.Text;

namespace Pelberia.Client.Extensions;

public static class FileStreamExtensions
{
    public static async Task<(string? Line, int BytesRead)> ReadLineAsync(this Stream stream)
    {
        var buffer = new byte[1];
        var sb = new StringBuilder();
        var bytesRead = 0;
        while (true)
        {
            var thisRead = await stream.ReadAsync(buffer, 0, 1);
            bytesRead += thisRead;

            if (thisRead == 0 || buffer[0] == '\n')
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
