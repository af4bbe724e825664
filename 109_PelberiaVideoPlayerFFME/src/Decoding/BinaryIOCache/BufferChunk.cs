/*
 * Holds one block of Size bytes reached through the Data pointer; the pool sets InUse, and the
 * finalizer runs Dispose(false) when Dispose was never called.
 */
using System;

namespace Pelberia.VideoPlayer.FFME.Decoding.BinaryIOCache
{
    internal unsafe partial class BufferChunk : IDisposable
    {
        public byte* Data { get; private set; }
        public uint Size { get; private set; }
        public bool InUse;

        private bool _isDisposed;

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        ~BufferChunk()
        {
            if (!_isDisposed)
            {
                Dispose(false);
            }
        }
    }
}
