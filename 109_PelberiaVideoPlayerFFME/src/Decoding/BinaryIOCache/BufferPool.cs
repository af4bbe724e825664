/*
 * Keeps a fixed set of equal-sized BufferChunks that are created up front. Rent moves as many free
 * chunks as a request needs into UsedChunks, keyed by each chunk's Data address, and wraps them in
 * a SegmentDataBuffer. Return moves them back to the free queue. Nothing adds chunks after
 * construction, so a request larger than AvailableCapacity gets null. With the defaults, 32 MB /
 * 128 KB gives 256 chunks.
 */
using System;
using System.Collections.Generic;

namespace Pelberia.VideoPlayer.FFME.Decoding.BinaryIOCache
{
    internal unsafe class BufferPool : IDisposable
    {
        private const uint DefaultChunkSize = 128 * 1024; // 128 KB
        private const uint DefaultPoolSize = 32 * 1024 * 1024; // 32 MB

        private readonly uint _chunkSize;
        private bool _isDisposed;

        private Queue<BufferChunk> FreeChunks = new();
        private Dictionary<IntPtr, BufferChunk> UsedChunks = new();

        // Basic pool stats
        public uint AvailableCount { get => (uint)FreeChunks.Count; }
        public uint ChunkSize { get => _chunkSize; }
        public uint Count { get => (uint)(FreeChunks.Count + UsedChunks.Count); }
        public uint Capacity { get => Count * _chunkSize; }
        public uint AvailableCapacity { get => AvailableCount * _chunkSize; }

        public BufferPool(uint chunkSize = DefaultChunkSize, uint initialCount = DefaultPoolSize / DefaultChunkSize)
        {
            _chunkSize = chunkSize;
            // Pre-allocate chunks
            for (int i = 0; i < initialCount; i++)
            {
                FreeChunks.Enqueue(new BufferChunk(chunkSize));
            }
        }

        public SegmentDataBuffer? Rent(int size)
        {
            // Example: 200,000 bytes over 131,072-byte chunks is 1.53, rounded up to 2 chunks; a
            // size of 0 gives 0 chunks, which the SegmentDataBuffer constructor rejects with an
            // ArgumentException.
            var chunkCount = (uint)Math.Ceiling((double)size / _chunkSize);

            // The count is checked before any dequeue, so a refused request leaves both
            // collections untouched.
            if (chunkCount > AvailableCount)
            {
                // Not enough chunks available
                return null;
            }

            var chunks = new BufferChunk[chunkCount];
            for (int i = 0; i < chunkCount; i++)
            {
                var chunk = FreeChunks.Dequeue();
                chunk.InUse = true;
                UsedChunks.Add((IntPtr)chunk.Data, chunk);
                chunks[i] = chunk;
            }

            return new SegmentDataBuffer(size, chunks);
        }

        public void Return(SegmentDataBuffer buffer)
        {
            if (buffer == null)
                return;
            // Chunks go to the back of the free queue, so the most recently returned ones are
            // rented last.
            foreach (var chunk in buffer.Chunks)
            {
                chunk.InUse = false;
                UsedChunks.Remove((IntPtr)chunk.Data);
                FreeChunks.Enqueue(chunk);
            }
        }

        protected virtual void Dispose(bool disposing)
        {
            if (_isDisposed)
                return;

            _isDisposed = true;

            // Rented chunks are disposed as well as free ones, whether or not their buffers were
            // returned.
            foreach (var chunk in FreeChunks)
            {
                chunk.Dispose();
            }
            foreach (var chunk in UsedChunks)
            {
                chunk.Value.Dispose();
            }
            UsedChunks.Clear();
            FreeChunks.Clear();
            FreeChunks = null;
            UsedChunks = null;
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
    }
}
