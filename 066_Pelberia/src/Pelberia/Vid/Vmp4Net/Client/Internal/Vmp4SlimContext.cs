/*
 * Adapts a protobuf index variant into a track slice. The shared base reads timing metadata and
 * flattens the segments' frame indexes into Mp4Frame values, while the video and audio subclasses
 * add their track metadata. Timestamps stay in the variant's timescale units, except the first and
 * last frame times, which Rescale.ToMicros converts.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Google.Protobuf;
using Newtonsoft.Json;
using Pelberia.Vid.Sdk.Model.Vmp4;
using Pelberia.Vid.Vmp4Net.Core;
using Pelberia.Vid.Vmp4Net.Core.Abstractions;
using Pelberia.Vid.Vmp4Net.Core.Utils;

namespace Pelberia.Vid.Vmp4Net.Client.Internal
{
    internal class VariantSlice : IVariantSlice
    {
        protected Vmp4IndexVariantContent Content { get; }
        public bool IsVideo { get; }
        public long Duration { get; }
        public int FramesCount { get; }
        public long FirstFrameMicroTs { get; }
        public long LastFrameMicroTs { get; }
        public long Timescale { get; }

        /// <summary>
        /// ByteString.ToByteArray returns a new copy on each access.
        /// </summary>
        public byte[] ExtraData => Content.Metadata.Extradata.ToByteArray();

        /// <summary>
        /// The first frame comes from the first segment and the last from the last segment, so
        /// construction throws if there are no segments or either end segment has no frames.
        /// Duration is in timescale units: frames at ts 3000 and 93000 give 90000.
        /// </summary>
        protected VariantSlice(Vmp4IndexVariant variant, bool isVideo)
        {
            Content = variant.Content;
            IsVideo = isVideo;
            Timescale = Content.Metadata.TimeInfo.Timescale;
            var firstFrame = Content.Segments[0].Content.FrameIndexes[0];
            var lastFrame = Content.Segments.Last().Content.FrameIndexes.Last();
            Duration = lastFrame.Ts - firstFrame.Ts;
            FramesCount = GetFramesCount();
            FirstFrameMicroTs = Rescale.ToMicros(firstFrame.Ts, Timescale);
            LastFrameMicroTs = Rescale.ToMicros(lastFrame.Ts, Timescale);
        }

        /// <summary>
        /// Lazily yields frames segment by segment in index order, tagging each with its segment's
        /// IndexedItemRelativePath and the slice's track flag.
        /// </summary>
        public IEnumerable<Mp4Frame> GetMp4Frames()
        {
            foreach (var segment in Content.Segments)
            {
                foreach (var frameIndex in segment.Content.FrameIndexes)
                {
                    yield return Mp4Frame(frameIndex, segment, Timescale, IsVideo);
                }
            }
        }

        private int GetFramesCount()
        {
            return Content.Segments.Sum(s => s.Content.FrameIndexes.Count);
        }

        private static Mp4Frame Mp4Frame(Vmp4IndexFrame frame, Vmp4IndexSegment segment, long timescale, bool isVideo)
        {
            return new Mp4Frame(Rescale.ToMicros(frame.Ts, timescale), frame.Ts, frame.Position, frame.IsKey,
                frame.Size, frame.ShortNalPrefixCount, segment.Descript.IndexedItemRelativePath, isVideo);
        }
    }

    internal class VideoVariantSlice : VariantSlice, IVideoVariantSlice
    {
        /// <summary>
        /// Read from the metadata on each access, unlike the audio values, which are copied in the
        /// constructor.
        /// </summary>
        public long TsDelta => Content.Metadata.TimeInfo.TsDelta;
        public int VideoWidth => Content.Metadata.MetadataVideo.Width;
        public int VideoHeight => Content.Metadata.MetadataVideo.Height;

        public VideoVariantSlice(Vmp4IndexVariant variant) : base(variant, true)
        {
        }
    }

    internal class AudioVariantSlice : VariantSlice, IAudioVariantSlice
    {
        public int Channels { get; }
        public int SampleRate { get; }
        public int SampleSize { get; }

        public AudioVariantSlice(Vmp4IndexVariant variant) : base(variant, false)
        {
            Channels = Content.Metadata.MetadataAudio.Channels;
            SampleRate = Content.Metadata.MetadataAudio.SampleRate;
            SampleSize = Content.Metadata.MetadataAudio.SampleSize;
        }
    }
}
