/*
 * Stream helpers that read until an ArraySlice is full or the stream ends, skip bytes forward, and
 * write an ArraySlice.
 */
using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using Pelberia.Vid.Vmp4Net.Core.Utils;

namespace Pelberia.Vid.Vmp4Net.Client.Internal.Utils
{
    internal static class StreamExtensions
    {
        /// <summary>
        /// One shared scratch buffer whose contents are thrown away, used only as a target for
        /// skipped bytes.
        /// </summary>
        private static readonly ArraySlice<byte> SkipBuffer = new ArraySlice<byte>(new byte[ReadBufferedStream.MaxShadowBufferSize]);

        public static async ValueTask<int> FillBufferAsync(this Stream stream, ArraySlice<byte> buffer, CancellationToken token)
        {
            var totalRead = 0;
            while (totalRead < buffer.Length)
            {
                var read = await stream.ReadAsync(buffer.Array, buffer.Offset + totalRead, buffer.Length - totalRead, token);
                // A zero-byte read means end of stream, so the result is below buffer.Length only
                // when the stream ended early.
                if (read == 0)
                {
                    return totalRead;
                }

                totalRead += read;
            }

            return totalRead;
        }

        public static async ValueTask SkipAsync(this Stream stream, int count, CancellationToken token)
        {
            // Seekable streams just move their position relative to the current one, with no
            // reading.
            if (stream.CanSeek)
            {
                stream.Seek(count, SeekOrigin.Current);
                return;
            }

            var totalRead = 0;
            while (totalRead < count)
            {
                // Non-seekable streams are read and discarded in chunks no larger than the scratch
                // buffer.
                var maxSkip = Math.Min(count - totalRead, SkipBuffer.Length);
                var read = await stream.ReadAsync(SkipBuffer.Array, SkipBuffer.Offset, maxSkip, token);
                // Ending early returns quietly, without reporting how many bytes were actually
                // skipped.
                if (read == 0)
                {
                    return;
                }

                Interlocked.Add(ref totalRead, read);
            }
        }

        public static Task WriteAsync(this Stream stream, ArraySlice<byte> buffer, CancellationToken cancellationToken = default)
        {
            // Passes the slice's array, offset and length to the standard Stream overload.
            return stream.WriteAsync(buffer.Array, buffer.Offset, buffer.Length, cancellationToken);
        }
    }
}
