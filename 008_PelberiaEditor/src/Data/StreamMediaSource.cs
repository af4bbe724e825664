using Pelberia.Client.Media;
using Pelberia.Client.Media.Primitives;
using Pelberia.Editor.Model.Interfaces;
using LanvaLix.Editor;
using System;
using System.Linq;

namespace Pelberia.Editor.Data
{
    /// <summary>
    /// A stream-based media source
    /// </summary>
    public class StreamMediaSource : MediaSourceEx, IStreamMediaSource
    {
        /// <summary>
        /// The game for which the asset ref relates
        /// </summary>
        public uint GameId => Mp4SegmentSettings?.Game?.Iid ?? 0u;

        /// <summary>
        /// The duration of the asset
        /// If <see langword="null"/> then the duration will need to be retrieved from the asset metadata
        /// </summary>
        public virtual ulong? Duration => Mp4SegmentSettings?.Duration;

        /// <summary>
        /// The start time for a segment source
        /// </summary>
        public ulong? SegmentStartTime => Mp4SegmentSettings?.SegmentStartTime ?? 0;
        
        /// <summary>
        /// Reference the stream based asset
        /// </summary>
        public IAssetLookup AssetRef { get; private set; }

        /// <summary>
        /// Initialize a stream media source with a <see cref="MediaSource"/>
        /// </summary>
        /// <param name="source"></param>
        public StreamMediaSource(MediaSource source)
        {
            SourceType = source.SourceType;
            // The stream media sources from old media files are formatted similarly to live clips 12345;123456789;123456789
            MediaIdentifier = source.MediaIdentifier.Split(';').FirstOrDefault();
            AssetRef = new HyperAssetLookup() { AssetID = MediaIdentifier };
            // The asset lookup is built from the trimmed identifier, so it must be set after
            // MediaIdentifier.
            Mp4SegmentSettings = source.Mp4SegmentSettings; // Get the segment settings when constructing from another media source
        }

        /// <summary>
        /// Initialize a stream media source with a <see cref="IAssetLookup"/>
        /// </summary>
        /// <param name="assetRef"></param>
        public StreamMediaSource(IAssetLookup assetRef)
        {
            SourceType = MediaSourceType.Stream;
            MediaIdentifier = assetRef.AssetID;
            AssetRef = assetRef;
        }

        /// <summary>
        /// Initialize a stream media source with a <see cref="IAssetLookup"/> and <see cref="Mp4SegmentSettings"/>
        /// </summary>
        /// <param name="assetRef"></param>
        /// <param name="segmentSettings"></param>
        public StreamMediaSource(IAssetLookup assetRef, Mp4SegmentSettings segmentSettings)
            : this(assetRef)
        {
            Mp4SegmentSettings = segmentSettings;
        }

        /// <summary>
        /// Always reports Stream, and the identifier comes from the asset lookup, not from
        /// MediaIdentifier.
        /// </summary>
        public override MediaSourceBase AsBase()
        {
            return new MediaSourceBase()
            {
                SourceType = MediaSourceType.Stream,
                MediaIdentifier = AssetRef.AssetID,
                Mp4SegmentSettings = Mp4SegmentSettings
            };
        }
    }
}
