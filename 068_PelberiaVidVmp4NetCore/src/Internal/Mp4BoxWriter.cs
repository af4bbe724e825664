using System;
using System.Buffers.Binary;

namespace Pelberia.Vid.Vmp4Net.Core.Internal
{
    /// <summary>MP4 box types; each value is the box's four-character code.</summary>
    internal enum Mp4BoxType : uint
    {
        Moov = 0x6D6F6F76, // moov
        Mvhd = 0x6D766864, // mvhd
        Trak = 0x7472616B, // trak
        Tkhd = 0x746B6864, // tkhd
        Mdia = 0x6D646961, // mdia
        Mdhd = 0x6D646864, // mdhd
        Minf = 0x6D696E66, // minf
        Stbl = 0x7374626C, // stbl
        Stsd = 0x73747364, // stsd
        Avc1 = 0x61766331, // avc1
        AvcC = 0x61766343, // avcC
        Mp4a = 0x6D703461, // mp4a
        Esds = 0x65736473, // esds
        Stts = 0x73747473, // stts
        Stss = 0x73747373, // stss
        Stsc = 0x73747363, // stsc
        Stsz = 0x7374737A, // stsz
        Stco = 0x7374636F, // stco
        Co64 = 0x636F3634, // co64
        Mdat = 0x6D646174, // mdat
    }

    /// <summary>
    /// Writes big-endian MP4 fields into a buffer. WriteBox writes a box header whose size is
    /// filled in when the returned scope is disposed.
    /// </summary>
    internal sealed class Mp4BoxWriter
    {
        private readonly Memory<byte> _buffer;

        public Mp4BoxWriter(Memory<byte> buffer)
        {
            _buffer = buffer;
        }

        public int Position { get; private set; }

        public static uint DwordFromChars(char a, char b, char c, char d)
        {
            return ((uint)(byte)a << 24) | ((uint)(byte)b << 16) | ((uint)(byte)c << 8) | (byte)d;
        }

        public BoxScope WriteBox(Mp4BoxType type)
        {
            var start = Position;
            WriteField32(0);
            WriteField32((uint)type);
            return new BoxScope(this, start);
        }

        /// <summary>A last box without a known size: size 0 means it runs to the end of the file.</summary>
        public void WriteFinalBox(Mp4BoxType type)
        {
            WriteField32(0);
            WriteField32((uint)type);
        }

        public void WriteField8(byte value)
        {
            _buffer.Span[Position] = value;
            Position += 1;
        }

        public void WriteField16(ushort value)
        {
            BinaryPrimitives.WriteUInt16BigEndian(_buffer.Span.Slice(Position), value);
            Position += 2;
        }

        public void WriteField32(uint value)
        {
            BinaryPrimitives.WriteUInt32BigEndian(_buffer.Span.Slice(Position), value);
            Position += 4;
        }

        public void WriteField64(ulong value)
        {
            BinaryPrimitives.WriteUInt64BigEndian(_buffer.Span.Slice(Position), value);
            Position += 8;
        }

        public void WriteBytes(ReadOnlySpan<byte> bytes)
        {
            bytes.CopyTo(_buffer.Span.Slice(Position));
            Position += bytes.Length;
        }

        public readonly struct BoxScope : IDisposable
        {
            private readonly Mp4BoxWriter _writer;
            private readonly int _start;

            public BoxScope(Mp4BoxWriter writer, int start)
            {
                _writer = writer;
                _start = start;
            }

            public void Dispose()
            {
                BinaryPrimitives.WriteUInt32BigEndian(_writer._buffer.Span.Slice(_start), (uint)(_writer.Position - _start));
            }
        }
    }
}
