/*
 * Keeps a fixed-length set of flags in memory and mirrors it to a file as packed bytes. The
 * constructor loads the file only when its size matches the needed byte count, then counts the set
 * bits. Changes through the indexer or Clear stay in memory until Flush rewrites the whole file.
 */
using System;
using System.Collections;
using System.IO;

namespace Pelberia.Vid.Vmp4Net.Client.Internal.Utils
{
    internal sealed class BitArrayFile : IDisposable
    {
        private readonly FileStream _fileStream;
        private readonly BitArray _bits;
        private readonly byte[] _bytes;

        public BitArrayFile(string filename, int length)
        {
            _bytes = new byte[GetByteArrayLength(length)];
            if (File.Exists(filename))
            {
                // A file of any other size is ignored, so all flags start false.
                var fileBytes = File.ReadAllBytes(filename);
                if (fileBytes.Length == _bytes.Length)
                {
                    fileBytes.CopyTo(_bytes, 0);
                }
            }

            _bits = new BitArray(_bytes);

            // Other handles may read the file while it is open here, but not write to it.
            _fileStream = File.Open(filename, FileMode.OpenOrCreate, FileAccess.ReadWrite, FileShare.Read);
            _fileStream.SetLength(_bytes.Length);

            // Count is rounded up to whole bytes, so padding bits are counted too: a length of 17
            // gives 24.
            for (var i = 0; i < Count; ++i)
            {
                if (_bits[i])
                {
                    TrueCount += 1;
                }
            }
        }

        public bool this[int index]
        {
            get => _bits[index];
            set
            {
                // Writing the current value returns early so TrueCount changes only on a real
                // flip.
                if (_bits[index] == value)
                {
                    return;
                }

                _bits[index] = value;
                TrueCount += (value ? 1 : (-1));
            }
        }

        public int Count => _bits.Count;
        public int TrueCount { get; private set; }
        public int FalseCount => Count - TrueCount;

        public void Clear()
        {
            TrueCount = 0;
            for (var i = 0; i < Count; ++i)
            {
                _bits[i] = false;
            }
        }

        public void Flush(bool flushToDisk)
        {
            _bits.CopyTo(_bytes, 0);
            _fileStream.Position = 0;
            _fileStream.Write(_bytes, 0, _bytes.Length);
            _fileStream.Flush(flushToDisk);
        }

        public void Dispose()
        {
            _fileStream.Dispose();
        }

        private static int GetByteArrayLength(int n)
        {
            // Rounds up to whole bytes: 17 bits give 2 + 1 = 3 bytes, and 16 bits give exactly 2.
            return n / 8 + (n % 8 > 0 ? 1 : 0);
        }
    }
}
