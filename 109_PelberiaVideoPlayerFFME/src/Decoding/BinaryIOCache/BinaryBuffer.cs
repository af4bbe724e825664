/*
 * Serves media segments to FFmpeg from memory. Attach creates a chunk pool and installs this
 * object's io_open and io_close2 handlers on a native format context. LoadSegment reads a whole
 * file into a buffer rented from that pool. Attach has to run before LoadSegment, because the pool
 * is only created there. Loaded buffers are kept by key in _dataCache and per-stream SegmentAvio
 * objects in _gcKeeper. Dispose hands every cached buffer back to the pool, then disposes the
 * handlers and finally the pool itself.
 */
using FFmpeg.AutoGen;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;

namespace Pelberia.VideoPlayer.FFME.Decoding.BinaryIOCache
{
    internal partial class BinaryBuffer : IBinaryBuffer
    {
        private bool _isDisposed = false;

        /// <summary>
        /// Created by Attach and null until then.
        /// </summary>
        private BufferPool? Pool = null;
        // Store loaded segments
        private readonly Dictionary<string, SegmentDataBuffer> _dataCache = new();
        // Store active handlers
        private readonly List<SegmentAvio> _gcKeeper = new();
        private readonly ConcurrentDictionary<IntPtr, byte> _knownOpaques = new();
        // Data provider
        private readonly Func<string, string> SegmentDataProvider;
        private readonly Action<string> SegmentRequested;

        #region io_open / io_close2 callback delegates

        // Callbacks for FFmpeg
        private readonly AVFormatContext_io_open _ioOpenCallback;
        private readonly AVFormatContext_io_close2 _ioCloseCallback;

        #endregion

        #region Constructor

        public BinaryBuffer(Func<string, string> segmentDataProviderCallback, Action<string> segmentRequestedCallback)
        {
            SegmentDataProvider = segmentDataProviderCallback;
            SegmentRequested = segmentRequestedCallback;


            // IoOpen/IoClose delegates
            _ioOpenCallback = IoOpenHandler;
            // Holding both handlers in readonly fields keeps the delegates reachable for as long
            // as this object lives, which matters because the native context calls them after
            // Attach returns.
            _ioCloseCallback = IoCloseHandler;
        }

        #endregion

        #region Attach method
        public unsafe void Attach(IntPtr inputContext)
        {
            // 4096 * 32 gives 131,072-byte chunks, and 256 of them make 32 MB in all.
            Pool = new(4096 * 32, 256);
            // Set io_open and io_close2 callbacks on inputContext
            var context = (AVFormatContext*)inputContext;
            // inputContext has to be the address of an AVFormatContext for these writes to land on
            // its callback slots.
            context->io_open = _ioOpenCallback;
            context->io_close2 = _ioCloseCallback;
        }

        #endregion

        // Load data into a buffer
        private SegmentDataBuffer? LoadSegment(string path)
        {
            try
            {
                using var stream = new FileStream(path, FileMode.Open, FileAccess.Read, System.IO.FileShare.Read);
                // A 300,000-byte file needs ceil(300000 / 131072) = 3 chunks, and null comes back
                // when fewer chunks are free.
                var buffer = Pool.Rent((int)stream.Length);
                if (buffer == null)
                    return null;
                buffer.LoadFromStream(stream);
                return buffer;
            }
            catch (Exception)
            {
                // Any failure to open or read the file reaches the caller as null rather than as
                // an exception.
                return null;
            }
        }

        #region IDisposable

        protected virtual void Dispose(bool disposing)
        {
            if (_isDisposed)
                return;

            _isDisposed = true;

            // Buffers go back to the pool before the pool is disposed, so their chunks are
            // released from its free queue.
            foreach (var kv in _dataCache)
            {
                Pool.Return(kv.Value);
            }
            _dataCache.Clear();
            _knownOpaques.Clear();

            foreach (var handler in _gcKeeper)
            {
                handler.Dispose();
            }
            _gcKeeper.Clear();
            Pool?.Dispose();
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        #endregion
    }
}
