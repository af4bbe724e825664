/*
 * Gives read-only access to a video asset's list of VideoClip entries.
 */
using Pelberia.Baseball.Model.Games.Video;
using System.Collections.Generic;

namespace Pelberia.Baseball.Model.Games
{
    public interface IVideoAsset
    {
        IReadOnlyList<VideoClip> AngleVideos { get; }
    }
}
