using System.Collections.Generic;
using System.Linq;
using Pelberia.Baseball.Model.Games;
using Pelberia.Baseball.Model.Games.Video;

namespace Pelberia.Baseball.VideoPlayer.Avalonia;

/// <summary>
/// Whether a clip's video can be played from the game's assets: with no assets known every clip
/// counts as available; otherwise each asset the clip is cut from must be one of the game's.
/// </summary>
public static class VideoClipExtensions
{
    public static bool IsVideoClipAvailable(this VideoClip clip, IReadOnlyDictionary<VideoCameraAngle, IEnumerable<(string, TimeSpan?)>> assetsInfo)
    {
        if (assetsInfo == null || assetsInfo.Count == 0)
            return true;

        var gameAssetIds = assetsInfo.Values.SelectMany(infos => infos).Select(info => info.Item1).ToHashSet();
        return clip.VideoComponents.All(component => gameAssetIds.Contains(component.AssetId));
    }
}
