using Pelberia.Client.Media;
using Pelberia.Client.Media.Primitives;
using Pelberia.Editor.Model.Interfaces;
using LanvaLix.Assets;
using LanvaLix.Editor;
using System;

namespace Pelberia.Editor.Data
{
    /// <summary>
    /// A stream-video source based on <see cref="HyperAsset"/> info
    /// </summary>
    public class HyperAssetVideoSource : IStreamMediaSource
    {
        /// <summary>
        /// Reference the stream based asset
        /// </summary>
        public IAssetLookup AssetRef { get; private set; }

        /// <summary>
        /// Initialize a stream video source with a <see cref="HyperAsset"/>
        /// </summary>
        /// <param name="source"></param>
        public HyperAssetVideoSource(HyperAsset source)
        {
            AssetRef = new HyperAssetLookup() { AssetID = source.Asset.AssetId };
        }

        /// <summary>
        /// Matches any stream source by asset id, not only sources of this class.
        /// </summary>
        public bool Equals(IMediaSource other)
        {
            return other is not null and IStreamMediaSource @streamSource ? AssetRef.AssetID.Equals(@streamSource.AssetRef.AssetID) : false;
        }
    }
}
