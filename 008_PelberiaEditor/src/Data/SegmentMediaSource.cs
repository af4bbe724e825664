using Pelberia.Editor.Model.Interfaces;
using Pelberia.Editor.Model.Playback;
using LanvaLix.Editor;
using System;

namespace Pelberia.Editor.Data
{
    /// <summary>
    /// A file-based media source with segment metadata
    /// </summary>
    public class SegmentMediaSource : ResourceMediaSource, ISegmentMediaSource
    {
        /// <summary>
        /// The game id represented by the media source
        /// </summary>
        public uint GameId { get; set; }

        /// <summary>
        /// A flag indicating whether the segment has absolute timings
        /// </summary>
        public bool IsAbsoluteTimings => GameId == 0u;

        /// <summary>
        /// The duration of the segment media source
        /// </summary>
        public uint Duration { get; private set; }

        /// <summary>
        /// The start time of the segment source
        /// </summary>
        public ulong SegmentStartTime { get; private set; }

        /// <summary>
        /// The sequence start time of the segment source
        /// </summary>
        public uint SequenceStartTime { get; private set; }

        /// <summary>
        /// Initialize a file-based media source with a <see cref="MediaSource"/>
        /// </summary>
        /// <param name="source"></param>
        public SegmentMediaSource(MediaSource source) : base(source)
        {
            // Repeats the base constructor assignments, so the result matches what the base
            // already set.
            if (Uri.TryCreate(source.MediaIdentifier, UriKind.Absolute, out Uri uri))
            {
                Location = uri;
            }

            MediaIdentifier = source.MediaIdentifier;

            // Without segment settings every timing stays 0.
            if (source.Mp4SegmentSettings != null)
            {
                GameId = source.Mp4SegmentSettings.Game?.Iid ?? 0;
                Duration = source.Mp4SegmentSettings.Duration;
                SegmentStartTime = source.Mp4SegmentSettings.SegmentStartTime;
                SequenceStartTime = source.Mp4SegmentSettings.SequenceStartTime;
            }
        }

        /// <summary>
        /// Initialize a file-based media source with an <see cref="ISegmentMediaSource"/>
        /// </summary>
        /// <param name="source"></param>
        public SegmentMediaSource(ISegmentMediaSource source) : base(source.Location)
        {
            GameId = source.GameId;
            Duration = source.Duration;
            SegmentStartTime = source.SegmentStartTime;
            SequenceStartTime = source.SequenceStartTime;
        }

        /// <summary>
        /// Convert SegmentMediaSource to MediaSourceBase
        /// </summary>
        /// <returns></returns>
        public override MediaSourceBase AsBase()
        {
            return new MediaSourceBase()
            {
                SourceType = MediaSourceType.Segment,
                MediaIdentifier = Location.AbsoluteUri,
                Mp4SegmentSettings = new Mp4SegmentSettings() {
                    Game = new LanvaLix.DocumentRef() { Iid = GameId }, 
                    Duration = Duration,
                    SegmentStartTime = (uint)SegmentStartTime,
                    SequenceStartTime = SequenceStartTime
                },
            };
        }
    }
}
