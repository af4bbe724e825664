/*
 * Holds the per-stream I/O state and the in-memory segment data behind it. SegmentAvio keeps an
 * AVIOContext pointer, the read and seek delegates, an opaque pointer and a GCHandle, and is torn
 * down through Dispose or its finalizer. SegmentDataBuffer presents a set of pool chunks as one
 * byte range of Length bytes with a single cursor. LoadFromStream fills the chunks in order and
 * resets the cursor, and Seek moves the cursor using FFmpeg's whence rules.
 */
using FFmpeg.AutoGen;
using System;
using System.Buffers;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using static FFmpeg.AutoGen.ffmpeg;

namespace Pelberia.VideoPlayer.FFME.Decoding.BinaryIOCache
{
    internal unsafe partial class SegmentAvio : IDisposable
    {
        private AVIOContext* _context = null;
        public AVIOContext* Context => _context;
        private SegmentDataBuffer? _buffer = null;
        public SegmentDataBuffer? Buffer => _buffer;
        /// <summary>
        /// Keeping the delegates in fields keeps them reachable for as long as this object lives.
        /// </summary>
        public avio_alloc_context_read_packet _readCallback;
        public avio_alloc_context_seek _seekCallback;
        private readonly IntPtr _opaque;
        private byte* _internalBuffer;
        private bool _isDisposed = false;
        private System.Runtime.InteropServices.GCHandle _handle;
        public IntPtr GetOpaque()
        {
            // A zero opaque throws here instead of being handed on to a caller.
            if (_opaque == IntPtr.Zero)
            {
                throw new InvalidOperationException("Opaque pointer is not initialized.");
            }
            return _opaque;
        }


        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        ~SegmentAvio()
        {
            Dispose(false);
        }
    }

    internal class SegmentDataBuffer
    {
        private readonly BufferChunk[] _chunks;
        public int Length { get; }
        private readonly int _chunkSize;
        /// <summary>
        /// Allocated bytes, which can exceed Length: a 300,000-byte segment in three 131,072-byte
        /// chunks has a MemorySize of 393,216.
        /// </summary>
        public int MemorySize => _chunks.Length * _chunkSize;
        public bool InUse { get; set; }
        private long _position;
        public DateTime? LastReleased = null;
        public SegmentDataBuffer(int length, BufferChunk[] chunks)
        {
            if (chunks == null || chunks.Length == 0)
            {
                throw new ArgumentException("Chunks cannot be null or empty", nameof(chunks));
            }

            _chunks = chunks;
            Length = length;
            _chunkSize = (int)chunks[0].Size; // Assuming all chunks are of the same size
            _position = 0;
        }

        public unsafe IEnumerable<BufferChunk> Chunks => _chunks;

        /// <summary>
        /// Copies the stream into the chunks one chunk at a time through a pooled temporary array
        /// and returns the number of bytes copied, capped by maxLength when given. Example with
        /// three 131,072-byte chunks and a 300,000-byte stream: chunks 0 and 1 take 131,072 bytes
        /// each, chunk 2 takes the remaining 37,856, and 300,000 is returned.
        /// </summary>
        public unsafe int LoadFromStream(Stream stream, int? maxLength = null)
        {
            if (stream == null)
            {
                throw new ArgumentNullException(nameof(stream));
            }

            if (!stream.CanRead)
            {
                throw new ArgumentException("Stream must be readable", nameof(stream));
            }

            // ArrayPool may hand back a larger array, but only the first _chunkSize bytes are used
            // on each pass.
            byte[] tempBuffer = ArrayPool<byte>.Shared.Rent(_chunkSize);

            try
            {
                int totalCopied = 0;
                int totalChunkSize = _chunks.Length * _chunkSize;
                int readSize = maxLength.HasValue ? Math.Min(maxLength.Value, totalChunkSize) : totalChunkSize;

                for (int chunkIndex = 0; chunkIndex < _chunks.Length && totalCopied < readSize; chunkIndex++)
                {
                    var chunk = _chunks[chunkIndex];
                    int chunkRemaining = readSize - totalCopied;
                    int toRead = Math.Min(_chunkSize, chunkRemaining);

                    int bytesRead = 0;
                    int read;
                    // Stream.Read can return fewer bytes than requested, so reading repeats until
                    // this chunk's share is full or the stream returns 0.
                    while (bytesRead < toRead && (read = stream.Read(tempBuffer, bytesRead, toRead - bytesRead)) > 0)
                        bytesRead += read;

                    if (bytesRead == 0)
                        break;

                    fixed (byte* tempPtr = tempBuffer)
                    {
                        // Passing chunk.Size as the destination size makes MemoryCopy throw
                        // instead of writing past the chunk.
                        System.Buffer.MemoryCopy(tempPtr, chunk.Data, chunk.Size, bytesRead);
                    }

                    totalCopied += bytesRead;

                    // A partly filled chunk means the stream has ended, so loading stops.
                    if (bytesRead < toRead)
                        break;
                }

                _position = 0;
                return totalCopied;
            }
            finally
            {
                ArrayPool<byte>.Shared.Return(tempBuffer);
            }
        }

        public unsafe long Seek(void* opaque, long offset, int whence)
        {
            // This size query returns Length and leaves the cursor where it is.
            if (whence == 0x10000) // AVSEEK_SIZE
            {
                return Length; // Return the total length as an indication
            }

            long targetPosition;
            // SeekOrigin.Begin, Current and End are 0, 1 and 2, the same values as SEEK_SET,
            // SEEK_CUR and SEEK_END, so whence maps onto them directly; with Length 300,000, End
            // and offset -1,000 give 299,000.
            switch (whence)
            {
                case (int)SeekOrigin.Begin: // Start of the data
                    targetPosition = offset;
                    break;
                case (int)SeekOrigin.Current: // Current position plus the offset
                    targetPosition = _position + offset;
                    break;
                case (int)SeekOrigin.End: // End of the data plus the offset
                    targetPosition = Length + offset;
                    break;
                default: // Invalid seek origin
                    return ffmpeg.AVERROR(ffmpeg.EINVAL);
            }

            // Check if target position is within bounds
            if (targetPosition < 0)
            {
                // A negative target leaves the cursor unchanged and returns an FFmpeg error code.
                return ffmpeg.AVERROR(ffmpeg.EINVAL); // Invalid position
            }

            _position = targetPosition;
            return targetPosition;
        }

        public void Reset()
        {
            _position = 0;
        }
    }
}
