using System;
using System.IO;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using Pelberia.Vid.Vmp4Net.Core.Utils;

namespace Pelberia.Vid.Vmp4Net.Core
{
    /// <summary>
    /// Turns the frames of HLS transport-stream segments into MP4 samples: reads a frame's
    /// elementary-stream bytes from the 188-byte TS packets, then writes H.264 with 4-byte NAL
    /// lengths instead of Annex B start codes and AAC without its 7-byte ADTS header.
    /// </summary>
    public abstract class Vmp4WriterBase
    {
        private const int TsPacketSize = 188;
        private const byte TsSyncByte = 0x47;

        /// <summary>How far each segment stream has been read; the streams cannot tell it themselves.</summary>
        private readonly ConditionalWeakTable<Stream, StrongBox<long>> _streamPositions = new ConditionalWeakTable<Stream, StrongBox<long>>();

        protected abstract void Write(ArraySlice<byte> data);

        protected abstract ValueTask SkipAsync(Stream stream, int count, CancellationToken cancellationToken);

        protected abstract ValueTask<int> FillBufferAsync(Stream stream, ArraySlice<byte> buffer, CancellationToken cancellationToken);

        /// <summary>
        /// Reads the frame's TsSize payload bytes into <paramref name="payload"/>, starting at the
        /// TS packet at frame.TsPos and following the packets of that packet's PID. The stream
        /// starts at its Position and only moves forward.
        /// </summary>
        protected async Task<ArraySlice<byte>> ReadTsPayload(Stream stream, Mp4Frame frame, ArraySlice<byte> tsBuf,
            ArraySlice<byte> payload, CancellationToken cancellationToken)
        {
            var position = _streamPositions.GetValue(stream, s => new StrongBox<long>(s.Position));
            if (frame.TsPos < position.Value)
            {
                throw new InvalidDataException($"Frame at {frame.TsPos} lies before the stream position {position.Value}");
            }

            while (position.Value < frame.TsPos)
            {
                var skip = (int)Math.Min(int.MaxValue, frame.TsPos - position.Value);
                await SkipAsync(stream, skip, cancellationToken);
                position.Value += skip;
            }

            var pid = -1;
            var filled = 0;
            while (filled < frame.TsSize)
            {
                var read = await FillBufferAsync(stream, tsBuf, cancellationToken);
                position.Value += read;
                if (read < TsPacketSize)
                {
                    throw new EndOfStreamException("Segment ended inside a frame");
                }

                if (tsBuf[0] != TsSyncByte)
                {
                    throw new InvalidDataException("TS packet sync byte missing");
                }

                var packetPid = ((tsBuf[1] & 0x1F) << 8) | tsBuf[2];
                if (pid == -1)
                {
                    pid = packetPid;
                }
                else if (packetPid != pid)
                {
                    continue;
                }

                var adaptation = (tsBuf[3] >> 4) & 0x3;
                if ((adaptation & 0x1) == 0)
                {
                    continue; // no payload
                }

                var start = 4;
                if ((adaptation & 0x2) != 0)
                {
                    start += 1 + tsBuf[4];
                }

                var unitStart = (tsBuf[1] & 0x40) != 0;
                if (unitStart && start + 9 <= TsPacketSize && tsBuf[start] == 0 && tsBuf[start + 1] == 0 && tsBuf[start + 2] == 1)
                {
                    // PES header: 6 fixed bytes, 2 flag bytes, header data length, header data.
                    start += 9 + tsBuf[start + 8];
                }

                if (start >= TsPacketSize)
                {
                    continue;
                }

                var count = Math.Min(TsPacketSize - start, frame.TsSize - filled);
                Array.Copy(tsBuf.Array, tsBuf.Offset + start, payload.Array, payload.Offset + filled, count);
                filled += count;
            }

            return payload.Slice(0, frame.TsSize);
        }

        /// <summary>Writes each NAL unit with a 4-byte big-endian length in place of its start code.</summary>
        protected void Annexb2Mp4(ArraySlice<byte> data)
        {
            var lengthBytes = new byte[4];
            var nalStart = NextNalStart(data, 0);
            while (nalStart >= 0 && nalStart < data.Length)
            {
                var next = NextNalStart(data, nalStart);
                var nalEnd = data.Length;
                if (next >= 0)
                {
                    // The start code before the next NAL is 3 bytes, or 4 with a leading zero.
                    nalEnd = next - 3;
                    if (nalEnd > nalStart && data[nalEnd - 1] == 0)
                    {
                        nalEnd--;
                    }
                }

                var length = nalEnd - nalStart;
                lengthBytes[0] = (byte)(length >> 24);
                lengthBytes[1] = (byte)(length >> 16);
                lengthBytes[2] = (byte)(length >> 8);
                lengthBytes[3] = (byte)length;
                Write(new ArraySlice<byte>(lengthBytes));
                Write(data.Slice(nalStart, length));
                nalStart = next;
            }
        }

        /// <summary>Writes the AAC frame without its 7-byte ADTS header; frames under 10 bytes are written whole.</summary>
        protected void Adts2Mp4(ArraySlice<byte> data)
        {
            Write(data.Length < 10 ? data : data.Slice(7, data.Length - 7));
        }

        /// <summary>The index just after the next 00 00 01 start code at or after <paramref name="from"/>, or -1.</summary>
        private static int NextNalStart(ArraySlice<byte> data, int from)
        {
            for (var i = from; i + 2 < data.Length; i++)
            {
                if (data[i] == 0 && data[i + 1] == 0 && data[i + 2] == 1)
                {
                    return i + 3;
                }
            }

            return -1;
        }
    }
}
