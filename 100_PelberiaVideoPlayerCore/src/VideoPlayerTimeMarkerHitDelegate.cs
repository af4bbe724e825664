/*
 * Callback signature receiving the IVideoPlayer that raised it and the marker it hit.
 */
namespace Pelberia.VideoPlayer.Core
{
    public delegate void VideoPlayerTimeMarkerHitDelegate(IVideoPlayer sender, VideoPlayerTimeMarker marker);
}
