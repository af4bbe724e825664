namespace Pelberia.Baseball.VideoPlayer.Avalonia;

/// <summary>
/// The baseball player's quality as the video player core's preferred quality: the same steps,
/// from the lowest to the highest.
/// </summary>
public static class VideoQualityExtensions
{
    public static global::Pelberia.VideoPlayer.Core.VideoQuality ToPlayerVideoQuality(this global::Pelberia.Baseball.Video.VideoQuality quality) => quality switch
    {
        global::Pelberia.Baseball.Video.VideoQuality.Lowest => global::Pelberia.VideoPlayer.Core.VideoQuality.Lowest,
        global::Pelberia.Baseball.Video.VideoQuality.Low => global::Pelberia.VideoPlayer.Core.VideoQuality.Low,
        global::Pelberia.Baseball.Video.VideoQuality.Medium => global::Pelberia.VideoPlayer.Core.VideoQuality.Medium,
        global::Pelberia.Baseball.Video.VideoQuality.High => global::Pelberia.VideoPlayer.Core.VideoQuality.High,
        _ => global::Pelberia.VideoPlayer.Core.VideoQuality.Highest
    };
}
