using System;

namespace Pelberia.Baseball.Model.Games
{
    /// <summary>
    /// A piece of a stored video asset: the range from PositionStart to PositionEnd of the asset.
    /// </summary>
    public sealed class VideoComponent
    {
        public string AssetId { get; set; }

        public TimeSpan? AssetDuration { get; set; }

        public TimeSpan? Offset { get; set; }

        public TimeSpan? PositionStart { get; set; }

        public TimeSpan? PositionEnd { get; set; }

        /// <summary>
        /// The asset's raw video file on this machine, when it has one.
        /// </summary>
        public string LocalRawVideoFilePath { get; set; }

        /// <summary>
        /// The range's length; an open end runs to the end of the asset when its length is known.
        /// </summary>
        public TimeSpan Length => (PositionEnd ?? AssetDuration ?? TimeSpan.Zero) - (PositionStart ?? TimeSpan.Zero);
    }

    /// <summary>
    /// One rendition of a stored video.
    /// </summary>
    public sealed class VideoVariant
    {
        public string EndpointRelativePath { get; set; }

        public SegmentVideoQuality VideoQuality { get; set; }
    }

    /// <summary>
    /// Thrown when a clip is read that has neither video nor logged times.
    /// </summary>
    public sealed class InvalidVideoClipException : Exception
    {
        public InvalidVideoClipException(string message) : base(message)
        {
        }
    }
}
