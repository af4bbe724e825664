using Pelberia.Editor.Model.Interfaces;
using LanvaLix.Assets;

namespace Pelberia.Editor.Data
{
    /// <summary>
    /// A resource-based video source with segment data
    /// </summary>
    public class ResourceSegmentVideoSource : ResourceVideoSource, ISegmentMediaSourceProvider
    {
        /// <summary>
        /// The game id represented by the media source
        /// </summary>
        public uint GameId { get; set; }

        /// <summary>
        /// A flag indicating whether the segment has absolute timings
        /// </summary>
        public bool IsAbsoluteTimings => _media.Game == 0u;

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
        /// Initialize a resource-based video source with <see cref="MediaFile"/>
        /// </summary>
        /// <param name="source"></param>
        public ResourceSegmentVideoSource(MediaFile source) : base(source)
        {
        }

        /// <summary>
        /// Copies every listed field of the media file but swaps in the given event timing; this
        /// instance is left unchanged.
        /// </summary>
        public MediaFile NewSourceWithTimings(EventTiming eventTiming)
        {
            return new MediaFile()
            {
                RemoteServer = _media.RemoteServer,
                Quality = _media.Quality,
                Game = _media.Game,
                FileName = _media.FileName,
                MediaSourceType = _media.MediaSourceType,
                EventTiming = eventTiming
            };
        }

        /// <inheritdoc cref="ISegmentMediaSourceProvider"/>
        public void UpdateSource(ISegmentMediaSource segmentSource)
        {
            // Timing values come only from here; until it is called they stay 0.
            GameId = segmentSource.GameId;
            Duration = segmentSource.Duration;
            SegmentStartTime = segmentSource.SegmentStartTime;
            SequenceStartTime = segmentSource.SequenceStartTime;
        }
    }
}
