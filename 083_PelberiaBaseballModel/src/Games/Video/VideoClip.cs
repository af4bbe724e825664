using System;
using System.Collections.Generic;
using System.Linq;

namespace Pelberia.Baseball.Model.Games.Video
{
    /// <summary>
    /// The video of one angle of an event asset: one or more components (pieces of stored video
    /// assets), or only the logged start and end times when there is no video yet. Pre-roll and
    /// post-roll widen the played range around the logged part.
    /// </summary>
    public sealed class VideoClip
    {
        private readonly List<VideoComponent> _components = new List<VideoComponent>();

        public VideoClip(VideoAsset asset, VideoAngle angle, DateTime? startTimeUtc, DateTime? endTimeUtc, string localRawVideoFilePath = null, bool isTempAngle = false)
        {
            Asset = asset;
            Angle = angle;
            StartTimeUtc = startTimeUtc;
            EndTimeUtc = endTimeUtc;
            LocalRawVideoFilePath = localRawVideoFilePath;
            IsTempAngle = isTempAngle;
        }

        /// <summary>
        /// A clip over a whole stored asset.
        /// </summary>
        public VideoClip(VideoAsset asset, VideoAngle angle, string assetId, TimeSpan assetDuration, string localRawVideoFilePath = null)
            : this(asset, angle, null, null, localRawVideoFilePath)
        {
            AddComponent(assetId, null, TimeSpan.Zero, assetDuration, assetDuration);
        }

        public VideoAsset Asset { get; }

        public VideoAngle Angle { get; }

        public DateTime? StartTimeUtc { get; }

        public DateTime? EndTimeUtc { get; }

        public string LocalRawVideoFilePath { get; set; }

        public bool IsTempAngle { get; }

        public IReadOnlyList<VideoComponent> VideoComponents => _components;

        public List<VideoVariant> VideoVariants { get; set; }

        public DateTime Updated { get; private set; }

        public OwnerInfo Owner { get; private set; }

        public VideoFileType VideoFileType { get; private set; }

        public VideoLocationType VideoLocationType { get; private set; }

        public TimeSpan PreRollTime { get; set; }

        public TimeSpan PostRollTime { get; set; }

        /// <summary>
        /// The asset the clip starts in. A clip with only logged times has no video
        /// (<see cref="VideoAsset.NoVideoAssetId"/>); a clip with neither is invalid.
        /// </summary>
        public string StartAssetId
        {
            get
            {
                if (_components.Count > 0)
                    return _components[0].AssetId;
                if (StartTimeUtc.HasValue)
                    return VideoAsset.NoVideoAssetId;
                throw new InvalidVideoClipException($"Clip of angle {Angle?.Name} has neither video nor start time.");
            }
        }

        /// <summary>
        /// Where the logged part starts in the first component.
        /// </summary>
        public TimeSpan StartTime => _components.Count > 0 ? _components[0].PositionStart ?? TimeSpan.Zero : TimeSpan.Zero;

        /// <summary>
        /// Length of the logged part: the sum of the components' ranges.
        /// </summary>
        public TimeSpan Duration => _components.Aggregate(TimeSpan.Zero, (sum, c) => sum + c.Length);

        /// <summary>
        /// Start of the played range, pre-roll included; never before the start of the video.
        /// </summary>
        public TimeSpan VideoStartTime => StartTime > PreRollTime ? StartTime - PreRollTime : TimeSpan.Zero;

        /// <summary>
        /// Length of the played range, pre-roll and post-roll included.
        /// </summary>
        public TimeSpan VideoDuration => Duration + (StartTime - VideoStartTime) + PostRollTime;

        /// <summary>
        /// Where playing starts.
        /// </summary>
        public TimeSpan VideoInitialPosition => VideoStartTime;

        public void AddComponent(string assetId, TimeSpan? offset, TimeSpan? positionStart, TimeSpan? positionEnd, TimeSpan? assetDuration = null)
        {
            _components.Add(new VideoComponent
            {
                AssetId = assetId,
                Offset = offset,
                PositionStart = positionStart,
                PositionEnd = positionEnd,
                AssetDuration = assetDuration,
            });
        }

        public void UpdateExtendedProperties(DateTime updated, OwnerInfo owner, VideoFileType videoFileType, VideoLocationType videoLocationType, List<VideoVariant> videoVariants)
        {
            Updated = updated;
            Owner = owner;
            VideoFileType = videoFileType;
            VideoLocationType = videoLocationType;
            VideoVariants = videoVariants;
        }

        public VideoClip Clone()
        {
            var clone = new VideoClip(Asset, Angle, StartTimeUtc, EndTimeUtc, LocalRawVideoFilePath, IsTempAngle)
            {
                PreRollTime = PreRollTime,
                PostRollTime = PostRollTime,
            };
            foreach (var c in _components)
                clone.AddComponent(c.AssetId, c.Offset, c.PositionStart, c.PositionEnd, c.AssetDuration);
            clone.UpdateExtendedProperties(Updated, Owner, VideoFileType, VideoLocationType, VideoVariants?.ToList());
            return clone;
        }

        public override string ToString() => $"{Angle?.Name}";
    }
}
