/*
 * Checks how Vmp4Context lays out an MP4 from one audio slice and one video slice: the order of
 * the frames, their byte positions after the header, the total size, and whether WriteMoov fills
 * exactly MoovSize bytes.
 */
using System.Collections.Generic;
using System.Linq;
using Pelberia.Vid.Vmp4Net.Core;
using Pelberia.Vid.Vmp4Net.Core.Abstractions;
using Xunit;

namespace Pelberia.Tests.Vmp4Net
{
    public class Vmp4ContextTests
    {
        private sealed class VideoSlice : IVideoVariantSlice
        {
            public long Duration => 6000;
            public int FramesCount => 3;
            public long Timescale => 90000;
            public byte[] ExtraData { get; init; } = { 1, 0x64, 0, 0x1f, 0xff, 0xe1, 0, 0 };
            public long TsDelta => 3000;
            public int VideoWidth => 1280;
            public int VideoHeight => 720;

            public IEnumerable<Mp4Frame> GetMp4Frames() => Enumerable.Range(0, 3)
                .Select(i => new Mp4Frame(i * 33333, i * 3000, i * 188, i == 0, 500, 2, "seg0.ts", true));
        }

        private sealed class AudioSlice : IAudioVariantSlice
        {
            public long Duration => 6000;
            public int FramesCount => 2;
            public long Timescale => 90000;
            public byte[] ExtraData => null;
            public int Channels => 2;
            public int SampleRate => 48000;
            public int SampleSize => 16;

            public IEnumerable<Mp4Frame> GetMp4Frames() => Enumerable.Range(0, 2)
                .Select(i => new Mp4Frame(i * 40000 + 1, i * 3600, i * 188, true, 300, 0, "seg0.ts", false));
        }

        [Fact]
        public void Frames_are_interleaved_by_time_and_laid_out_back_to_back_after_the_header()
        {
            using var context = new Vmp4Context(new AudioSlice(), new VideoSlice());
            var frames = context.Frames.ToArray();

            // Ordering by the first Mp4Frame argument puts video at 0, 33333 and 66666 and audio
            // at 1 and 40001, which gives video, audio, video, audio, video.
            Assert.Equal(new[] { true, false, true, false, true }, frames.Select(f => f.IsVideo));
            Assert.Equal(context.MoovSize, frames[0].Mp4Pos);
            // The first frame is video and takes 502 bytes, so the audio frame after it starts at
            // that offset.
            Assert.Equal(context.MoovSize + 502, frames[1].Mp4Pos);
            // Three video frames of 502 bytes and two audio frames of 293 bytes follow the header
            // with no gaps: MoovSize + 2092.
            Assert.Equal(context.MoovSize + 3 * 502 + 2 * 293, context.TotalSize);
        }

        [Theory]
        [InlineData(new byte[] { 1, 0x64, 0, 0x1f, 0xff, 0xe1, 0, 0 })]
        [InlineData(new byte[] { 0, 0, 0, 1, 0x67, 0x64, 0, 0x1f, 0xac, 0, 0, 0, 1, 0x68, 0xeb, 0xe3 })]
        public void The_header_written_is_as_long_as_MoovSize_so_frame_offsets_hold(byte[] extraData)
        {
            using var context = new Vmp4Context(new AudioSlice(), new VideoSlice { ExtraData = extraData });
            // The buffer starts all zero, so a header shorter than MoovSize would leave its last
            // byte at 0 and fail the check below.
            var buffer = new byte[context.MoovSize];

            context.WriteMoov(buffer);

            Assert.Equal((byte)'t', buffer[^1]);
        }
    }
}
