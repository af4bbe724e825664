/*
 * Callback signature that reports whether live preview is on, along with video and audio strings.
 */
namespace Pelberia.VideoPlayer.Core
{
    public delegate void LivePreviewStatusUpdatedDelegate(bool isLive, string livePreviewVideo, string livePreviewAudio);
}
