/*
 * Decides whether two video assets show the same video. Both assets must be non-null and have
 * equal parents. At least one pair of clips, tried across every combination, must match on start
 * asset id, duration and start time, and also share either the angle name or the angle value.
 */
using System;
using Pelberia.Baseball.Model.Games.Video;

namespace Pelberia.Baseball.Model.Games
{
    public static class VideoAssetEqualityComparers
    {
        public static Boolean Default(VideoAsset asset1, VideoAsset asset2)
        {
            // Either side being null gives false, so two nulls count as unequal.
            if (asset1 == null || asset2 == null)
            {
                return false;
            }
            if (ReferenceEquals(asset1, asset2))
            {
                return true;
            }

            if (!Equals(asset1.Parent, asset2.Parent))
            {
                return false;
            }

            for (int i = 0; i < asset1.AngleVideos.Count; i++)
            {
                for (int j = 0; j < asset2.AngleVideos.Count; j++)
                {
                    VideoClip v1 = asset1.AngleVideos[i];
                    VideoClip v2 = asset2.AngleVideos[j];
                    if (v1.StartAssetId == v2.StartAssetId && v1.Duration == v2.Duration &&
                        v1.StartTime == v2.StartTime)
                    {
                        // One matching pair is enough, and the remaining clips are never compared.
                        if (v1.Angle.Name == v2.Angle.Name || v1.Angle.Angle == v2.Angle.Angle)
                        {
                            return true;
                        }
                    }
                }
            }
            return false;
        }
    }
}
