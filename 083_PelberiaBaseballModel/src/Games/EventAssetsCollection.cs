using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Pelberia.Baseball.Model.Games.Video;

namespace Pelberia.Baseball.Model.Games
{
    /// <summary>
    /// The video assets of one event, at most one per asset type.
    /// </summary>
    public sealed class EventAssetsCollection : IEventAssetsCollection
    {
        private readonly List<VideoAsset> _assets = new List<VideoAsset>();

        public EventAssetsCollection(IReadOnlyAtBatVideoEvent owner)
        {
            Owner = owner;
        }

        public IReadOnlyAtBatVideoEvent Owner { get; }

        public VideoAsset this[VideoAssetType assetType] => _assets.FirstOrDefault(a => a.AssetType == assetType);

        public VideoCameraAngle AsLoggedCameraAngle { get; set; }

        /// <summary>
        /// Adds a clip of the angle to the asset of the type, creating the asset when the event has
        /// none of that type yet.
        /// </summary>
        public VideoClip AddClip(VideoAssetType assetType, VideoAngle angle, DateTime? startTimeUtc = null, DateTime? endTimeUtc = null, string localRawVideoFilePath = null, bool isTempAngle = false)
        {
            var asset = this[assetType];
            if (asset == null)
            {
                asset = new VideoAsset(Owner, assetType);
                _assets.Add(asset);
            }

            return asset.AddAngle(angle, startTimeUtc, endTimeUtc, localRawVideoFilePath, isTempAngle);
        }

        public void Remove(VideoAssetType assetType)
        {
            _assets.RemoveAll(a => a.AssetType == assetType);
        }

        /// <summary>
        /// Hands all assets over to the other event, which becomes their parent; clips of a type the
        /// other event already has join its asset. This collection is empty afterwards.
        /// </summary>
        public void MoveAssetsToAnotherEvent(IReadOnlyAtBatVideoEvent target)
        {
            var targetAssets = (EventAssetsCollection)target.Assets;
            foreach (var asset in _assets)
            {
                var existing = targetAssets[asset.AssetType];
                if (existing == null)
                {
                    asset.Parent = target;
                    targetAssets._assets.Add(asset);
                }
                else
                {
                    foreach (var clip in asset.AngleVideos)
                        existing.AddClip(clip);
                }
            }

            targetAssets.AsLoggedCameraAngle = AsLoggedCameraAngle;
            _assets.Clear();
        }

        public IEnumerator<VideoAsset> GetEnumerator() => _assets.GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }
}
