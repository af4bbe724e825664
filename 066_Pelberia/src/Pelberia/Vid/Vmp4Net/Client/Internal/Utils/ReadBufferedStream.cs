using System;
using System.IO;
using System.Runtime.ExceptionServices;
using System.Threading;
using System.Threading.Tasks;
using Pelberia.Vid.Vmp4Net.Core.Utils;

namespace Pelberia.Vid.Vmp4Net.Client.Internal.Utils
{
    /// <summary>
    /// A forward-only, read-only wrapper. Its async reads fail with TimeoutException when the inner
    /// stream stalls beyond ReadTimeout.
    /// </summary>
    internal class ReadBufferedStream : Stream
    {
        public const int MaxShadowBufferSize = 81920;
        public const int DefaultBufferSize = 4096;
        /// <summary>
        /// In milliseconds.
        /// </summary>
        public const int DefaultReadTimeout = 30_000;

        private readonly ArraySlice<byte> _streamBuffer;
        private readonly Stream _inner;
        private long _position;
        private int _bufferPosition;
        private int _bufferDataLength;
        private int _readTimeout = DefaultReadTimeout;

        public ReadBufferedStream(Stream inner, ArraySlice<byte> streamBuffer, long position = 0)
        {
            _inner = inner;
            _streamBuffer = streamBuffer;
            _position = position;
        }

        public override bool CanRead => _inner.CanRead;
        public override bool CanSeek => false;
        public override bool CanWrite => false;
        public override long Length => throw new NotSupportedException();

        public override long Position
        {
            get => _position;
            set => throw new NotSupportedException();
        }

        public override int ReadTimeout
        {
            get => _readTimeout;
            set
            {
                // CancelAfter and Task.Delay treat 0 as immediate and -1 as infinite, so both
                // values are rejected.
                if (value < 1)
                {
                    throw new ArgumentException("ReadTimeout must be greater than zero.", nameof(ReadTimeout));
                }

                _readTimeout = value;
            }
        }

        public override async Task<int> ReadAsync(byte[] buffer, int offset, int count, CancellationToken cancellationToken)
        {
            return await InnerReadAsync(buffer, offset, count, cancellationToken);
        }

        public override void Close()
        {
            _inner.Close();
        }

        public override void Flush()
        {
            throw new NotSupportedException();
        }

        public override int Read(byte[] buffer, int offset, int count)
        {
            throw new NotSupportedException();
        }

        public override int ReadByte()
        {
            throw new NotSupportedException();
        }

        public override long Seek(long offset, SeekOrigin origin)
        {
            throw new NotSupportedException();
        }

        public override void SetLength(long value)
        {
            throw new NotSupportedException();
        }

        public override void Write(byte[] buffer, int offset, int count)
        {
            throw new NotSupportedException();
        }

        private async Task<int> InnerReadAsync(byte[] buffer, int offset, int count, CancellationToken cancellationToken)
        {
            using var cts = CancellationTokenSource.CreateLinkedTokenSource(cancellationToken);
            cts.CancelAfter(ReadTimeout);

            ExceptionDispatchInfo? err = null;
            // An inner failure completes this task with 0 instead of faulting it. It is rethrown
            // below with its original stack trace.
            var readTask = Task.Run(async () =>
            {
                try
                {
                    return await _inner.ReadAsync(buffer, offset, count, cts.Token);
                }
                catch (Exception ex)
                {
                    err = ExceptionDispatchInfo.Capture(ex);
                    return 0;
                }
            }, cts.Token);

            var timeoutTask = Task.Delay(ReadTimeout, cts.Token);
            var firstRequest = await Task.WhenAny(readTask, timeoutTask);

            // This check comes before the timeout test, so caller cancellation surfaces as
            // OperationCanceledException, not TimeoutException.
            cancellationToken.ThrowIfCancellationRequested();
            // The linked token also fires from CancelAfter. A read that finishes just as the timer
            // expires is still reported as a timeout.
            if (firstRequest == timeoutTask || cts.Token.IsCancellationRequested)
            {
                throw new TimeoutException($"The request was canceled due to the configured ReadTimeout of {ReadTimeout}ms elapsing");
            }

            err?.Throw();
            return await readTask;
        }
    }
}
