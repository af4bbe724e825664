using Pelberia.Editor.Model.Interfaces;
using LanvaLix.Assets;

namespace Pelberia.Editor.Data
{
    /// <summary>
    /// A dynamic cut resource-based media source with segment data
    /// </summary>
    public class DynamicCutSegmentVideoSource : DynamicCutVideoSource, ISegmentMediaSourceProvider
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
        /// Initialize a dynamic cut resource-based media source with <see cref="MediaFile"/> and the <paramref name="deliveryHost"/>
        /// </summary>
        /// <param name="source"></param>
        /// <param name="deliveryHost"></param>
        public DynamicCutSegmentVideoSource(MediaFile source, string deliveryHost) : base(source, deliveryHost)
        {
        }

        /// <summary>
        /// The new media file keeps the server, quality, game, file name and type and takes the
        /// given event timing; the delivery host is not part of it.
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
            // Timing values stay 0 until this is called.
            GameId = segmentSource.GameId;
            Duration = segmentSource.Duration;
            SegmentStartTime = segmentSource.SegmentStartTime;
            SequenceStartTime = segmentSource.SequenceStartTime;
        }
    }
}
