/*
 * Keeps a thread-safe count of bytes for one transfer. IncrementBytes adds a chunk size to the
 * downloaded total, the on-disk total or both, and stamps LastRead with the current UTC time;
 * every field is read and written through Interlocked.
 */
using System;
using System.Threading;

namespace Pelberia.VideoExpress.Model.Extensions
{
    public class ByteCounter
    {
        private long _LocalBytes;
        private long _DownloadedBytes;
        /// <summary>
        /// LastRead is stored as DateTime.ToBinary so that Interlocked can read and swap it as one
        /// long.
        /// </summary>
        private long _LastReadBinary;

        public DateTime LastRead {
            get => DateTime.FromBinary(Interlocked.Read(ref _LastReadBinary));
            set => Interlocked.Exchange(ref _LastReadBinary, value.ToBinary());
        }

        public long LocalBytes {
            get => Interlocked.Read(ref _LocalBytes);
            set => Interlocked.Exchange(ref _LocalBytes, value);
        }

        public long DownloadedBytes { get => Interlocked.Read(ref _DownloadedBytes); }

        public void IncrementBytes(int bytes, bool downloaded = true, bool ondisk = true)
        {
            if (downloaded)
                Interlocked.Add(ref _DownloadedBytes, bytes);
            if (ondisk)
                Interlocked.Add(ref _LocalBytes, bytes);
            Interlocked.Exchange(ref _LastReadBinary, DateTime.UtcNow.ToBinary());
        }

        public ByteCounter()
        {
            // Until the first IncrementBytes call or LastRead set, LastRead reads back as
            // DateTime.MaxValue.
            _LastReadBinary = DateTime.MaxValue.ToBinary();
        }
    }
}
