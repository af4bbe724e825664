// Stand-in of the delivery service's clips that VideoExpress downloads a game's full video from (its HLS transmux,
// 040's DownloadHLSTransmuxService over 066's Mp4DownloadManager): a game's stored video (an MPEG-TS file of H.264
// video) is cut into HLS segments at its key frames, /clip/{assetId}/{name}.vmp4x answers the clip's index (the
// Vmp4Index protobuf of 079: the video's SPS and PPS, size and time scale, and each segment's frames with their
// place, size and time), and /assets/{assetId}/{segment} answers a segment's bytes, ranged.
using System.Collections.Concurrent;

namespace Pelberia.Servers;

public static class VideoClips
{
    private const int PacketSize = 188;
    private const string IndexContentType = "application/x-protobuf; messageType=\"synergy.model.vmp4.Vmp4Index\"";
    private static readonly ConcurrentDictionary<string, TsVideo> Indexed = new();

    /// <summary>The stored video file of a game, or null where it has none.</summary>
    public static string Source(string data, Newtonsoft.Json.Linq.JObject game)
    {
        var video = (string)game?["video"];
        return video != null && File.Exists(Path.Combine(data, video)) ? Path.Combine(data, video) : null;
    }

    public static void Map(WebApplication app, Store store, string data, string games)
    {
        string VideoOf(string assetId) =>
            Source(data, store.Where(games, g => string.Equals((string)g["videoAssetId"], assetId, StringComparison.OrdinalIgnoreCase)).FirstOrDefault());

        app.MapGet("/clip/{assetId}/{name}.vmp4x", (string assetId, string name) =>
        {
            var video = VideoOf(assetId);
            return video == null ? Results.NotFound() : Results.Bytes(Index(video).Vmp4Index(), IndexContentType);
        });

        app.MapGet("/assets/{assetId}/{segment}", (string assetId, string segment) =>
        {
            var video = VideoOf(assetId);
            if (video == null)
                return Results.NotFound();
            var index = Index(video);
            var number = index.Segments.FindIndex(s => s.Name == segment);
            if (number < 0)
                return Results.NotFound();
            var (start, end) = (index.Segments[number].Start, number + 1 < index.Segments.Count ? index.Segments[number + 1].Start : new FileInfo(video).Length);
            var bytes = new byte[end - start];
            using (var file = File.OpenRead(video))
            {
                file.Seek(start, SeekOrigin.Begin);
                file.ReadExactly(bytes);
            }
            return Results.Bytes(bytes, "video/mp2t", enableRangeProcessing: true);
        });
    }

    private static TsVideo Index(string path) =>
        Indexed.GetOrAdd($"{path}|{File.GetLastWriteTimeUtc(path).Ticks}", _ => TsVideo.Read(File.ReadAllBytes(path)));

    private sealed class Frame(long position, long pts)
    {
        public long Position { get; } = position;
        public long Pts { get; } = pts;
        public List<byte> Data { get; } = new();
        public bool IsKey { get; set; }
        public int Segment { get; set; }
    }

    private sealed record Segment(string Name, long Start);

    /// <summary>The H.264 video of an MPEG-TS file, frame by frame (one PES packet each), as the transmux reads it.</summary>
    private sealed class TsVideo
    {
        public List<Frame> Frames { get; } = new();
        public List<Segment> Segments { get; } = new();
        private byte[] _sps, _pps;
        private int _width, _height;

        public static TsVideo Read(byte[] ts)
        {
            var video = new TsVideo();
            int pmtPid = -1, videoPid = -1;
            Frame frame = null;
            for (long at = 0; at + PacketSize <= ts.Length; at += PacketSize)
            {
                var p = ts.AsSpan((int)at, PacketSize);
                if (p[0] != 0x47)
                    throw new InvalidDataException($"No TS sync byte at {at}");
                var pid = ((p[1] & 0x1F) << 8) | p[2];
                var unitStart = (p[1] & 0x40) != 0;
                var adaptation = (p[3] >> 4) & 0x3;
                if ((adaptation & 0x1) == 0)
                    continue;
                var start = (adaptation & 0x2) != 0 ? 5 + p[4] : 4;
                if (start >= PacketSize)
                    continue;
                if (pid == 0 && unitStart && pmtPid < 0)
                {
                    // PAT: the first program's map.
                    var section = start + 1 + p[start];
                    pmtPid = ((p[section + 10] & 0x1F) << 8) | p[section + 11];
                }
                else if (pid == pmtPid && unitStart && videoPid < 0)
                {
                    // PMT: the first H.264 stream (type 0x1B).
                    var section = start + 1 + p[start];
                    var sectionEnd = section + 3 + (((p[section + 1] & 0x0F) << 8) | p[section + 2]) - 4;
                    var entry = section + 12 + (((p[section + 10] & 0x0F) << 8) | p[section + 11]);
                    for (; entry + 5 <= sectionEnd; entry += 5 + (((p[entry + 3] & 0x0F) << 8) | p[entry + 4]))
                        if (p[entry] == 0x1B)
                        {
                            videoPid = ((p[entry + 1] & 0x1F) << 8) | p[entry + 2];
                            break;
                        }
                }
                else if (pid == videoPid && videoPid >= 0)
                {
                    if (unitStart && start + 9 <= PacketSize && p[start] == 0 && p[start + 1] == 0 && p[start + 2] == 1)
                    {
                        // A PES packet starts a frame; its time is the PES header's PTS.
                        var h = start + 9;
                        var pts = ((long)(p[h] & 0x0E) << 29) | ((long)p[h + 1] << 22) | ((long)(p[h + 2] & 0xFE) << 14) | ((long)p[h + 3] << 7) | ((long)p[h + 4] >> 1);
                        frame = new Frame(at, pts);
                        video.Frames.Add(frame);
                        start += 9 + p[start + 8];
                    }
                    if (frame != null && start < PacketSize)
                        frame.Data.AddRange(p[start..].ToArray());
                }
            }
            if (video.Frames.Count == 0)
                throw new InvalidDataException("The file holds no H.264 video");
            video.Describe();
            return video;
        }

        /// <summary>Finds the key frames (where segments start), the SPS and PPS and the picture size.</summary>
        private void Describe()
        {
            foreach (var frame in Frames)
            {
                var data = frame.Data.ToArray();
                foreach (var (offset, length) in Nals(data))
                {
                    var type = data[offset] & 0x1F;
                    if (type == 5)
                        frame.IsKey = true;
                    else if (type == 7)
                        _sps ??= data.AsSpan(offset, length).ToArray();
                    else if (type == 8)
                        _pps ??= data.AsSpan(offset, length).ToArray();
                }
            }
            if (_sps == null || _pps == null)
                throw new InvalidDataException("The video has no SPS or PPS");
            (_width, _height) = PictureSize(_sps);

            for (var i = 0; i < Frames.Count; i++)
            {
                if (i == 0 || Frames[i].IsKey)
                    Segments.Add(new Segment($"segment{Segments.Count}.ts", i == 0 ? 0 : Frames[i].Position));
                Frames[i].Segment = Segments.Count - 1;
            }
        }

        /// <summary>The NAL units of Annex B data, as the transmux splits them (offset after the start code, length).</summary>
        private static IEnumerable<(int Offset, int Length)> Nals(byte[] data)
        {
            var start = NextNal(data, 0);
            while (start >= 0 && start < data.Length)
            {
                var next = NextNal(data, start);
                var end = data.Length;
                if (next >= 0)
                {
                    end = next - 3;
                    if (end > start && data[end - 1] == 0)
                        end--;
                }
                yield return (start, end - start);
                start = next;
            }
        }

        private static int NextNal(byte[] data, int from)
        {
            for (var i = from; i + 2 < data.Length; i++)
                if (data[i] == 0 && data[i + 1] == 0 && data[i + 2] == 1)
                    return i + 3;
            return -1;
        }

        private static (int Width, int Height) PictureSize(byte[] sps)
        {
            // The SPS without its emulation prevention bytes, read after its NAL header.
            var rbsp = new List<byte>();
            for (var i = 1; i < sps.Length; i++)
            {
                if (i >= 3 && sps[i] == 3 && sps[i - 1] == 0 && sps[i - 2] == 0)
                    continue;
                rbsp.Add(sps[i]);
            }
            var bits = new Bits(rbsp.ToArray());
            var profile = bits.Read(8);
            bits.Read(16);
            bits.Ue();
            var chromaFormat = 1;
            if (profile is 100 or 110 or 122 or 244 or 44 or 83 or 86 or 118 or 128 or 138 or 139 or 134 or 135)
            {
                chromaFormat = bits.Ue();
                if (chromaFormat == 3)
                    bits.Read(1);
                bits.Ue();
                bits.Ue();
                bits.Read(1);
                if (bits.Read(1) == 1)
                    for (var i = 0; i < (chromaFormat != 3 ? 8 : 12); i++)
                        if (bits.Read(1) == 1)
                            for (int j = 0, last = 8, next = 8; j < (i < 6 ? 16 : 64) && next != 0; j++)
                            {
                                next = (last + bits.Se() + 256) % 256;
                                last = next == 0 ? last : next;
                            }
            }
            bits.Ue();
            var pocType = bits.Ue();
            if (pocType == 0)
                bits.Ue();
            else if (pocType == 1)
            {
                bits.Read(1);
                bits.Se();
                bits.Se();
                for (var i = bits.Ue(); i > 0; i--)
                    bits.Se();
            }
            bits.Ue();
            bits.Read(1);
            var widthInMbs = bits.Ue() + 1;
            var heightInMaps = bits.Ue() + 1;
            var frameMbsOnly = bits.Read(1);
            if (frameMbsOnly == 0)
                bits.Read(1);
            bits.Read(1);
            int cropLeft = 0, cropRight = 0, cropTop = 0, cropBottom = 0;
            if (bits.Read(1) == 1)
                (cropLeft, cropRight, cropTop, cropBottom) = (bits.Ue(), bits.Ue(), bits.Ue(), bits.Ue());
            var (cropX, cropY) = chromaFormat == 0 ? (1, 2 - frameMbsOnly) : (chromaFormat == 3 ? 1 : 2, (chromaFormat == 1 ? 2 : 1) * (2 - frameMbsOnly));
            return (widthInMbs * 16 - cropX * (cropLeft + cropRight), (2 - frameMbsOnly) * heightInMaps * 16 - cropY * (cropTop + cropBottom));
        }

        /// <summary>The clip's Vmp4Index (079's protobuf): one video variant with its segments and frames.</summary>
        public byte[] Vmp4Index()
        {
            var timeInfo = new Proto().Int(1, 90000).Int(2, Frames.Count > 1 ? Frames.Zip(Frames.Skip(1), (a, b) => b.Pts - a.Pts).GroupBy(d => d).MaxBy(g => g.Count())!.Key : 0);
            var metadata = new Proto()
                .Bytes(1, new byte[] { 0, 0, 0, 1 }.Concat(_sps).Concat(new byte[] { 0, 0, 0, 1 }).Concat(_pps).ToArray())
                .Message(2, timeInfo)
                .Message(3, new Proto().Int(1, _width).Int(2, _height));
            var content = new Proto().Message(1, metadata);
            for (var s = 0; s < Segments.Count; s++)
            {
                var frames = new Proto();
                foreach (var frame in Frames.Where(f => f.Segment == s))
                {
                    var data = frame.Data.ToArray();
                    // Each NAL goes into the MP4 with a 4-byte length: a 3-byte start code makes it one byte longer.
                    var mp4Size = Nals(data).Sum(n => 4 + n.Length);
                    frames.Message(1, new Proto()
                        .Int(1, frame.IsKey ? 1 : 0)
                        .Int(2, frame.Pts)
                        .Int(3, s)
                        .Int(4, frame.Position - Segments[s].Start)
                        .Int(5, data.Length)
                        .Int(6, mp4Size - data.Length));
                }
                content.Message(2, new Proto().Message(1, new Proto().String(1, Segments[s].Name)).Message(2, frames));
            }
            var variant = new Proto().Message(1, content);
            return new Proto().Message(1, new Proto().Message(1, new Proto().Message(1, variant))).ToArray();
        }
    }

    /// <summary>Reads the bits of an SPS: fixed widths and Exp-Golomb codes.</summary>
    private sealed class Bits(byte[] data)
    {
        private int _at;

        public int Read(int count)
        {
            var value = 0;
            for (var i = 0; i < count; i++, _at++)
                value = (value << 1) | ((data[_at >> 3] >> (7 - (_at & 7))) & 1);
            return value;
        }

        public int Ue()
        {
            var zeros = 0;
            while (Read(1) == 0)
                zeros++;
            return (1 << zeros) - 1 + Read(zeros);
        }

        public int Se()
        {
            var code = Ue();
            return (code & 1) == 1 ? (code + 1) / 2 : -(code / 2);
        }
    }

    /// <summary>Writes a protobuf message: varint and length-delimited fields.</summary>
    private sealed class Proto
    {
        private readonly List<byte> _bytes = new();

        public Proto Int(int field, long value)
        {
            Varint((ulong)(field << 3));
            Varint((ulong)value);
            return this;
        }

        public Proto Bytes(int field, byte[] value)
        {
            Varint((ulong)((field << 3) | 2));
            Varint((ulong)value.Length);
            _bytes.AddRange(value);
            return this;
        }

        public Proto String(int field, string value) => Bytes(field, System.Text.Encoding.UTF8.GetBytes(value));

        public Proto Message(int field, Proto value) => Bytes(field, value.ToArray());

        public byte[] ToArray() => _bytes.ToArray();

        private void Varint(ulong value)
        {
            for (; value >= 0x80; value >>= 7)
                _bytes.Add((byte)(value | 0x80));
            _bytes.Add((byte)value);
        }
    }
}
