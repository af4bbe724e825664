/*
 * Names video player states. Ready comes first, so an unset state reads as Ready, not NoVideoClip.
 */
namespace Pelberia.Baseball.Model.Games
{
    public enum VideoState
    {
        Ready,
        Loading,
        Playing,
        Paused,
        Stopped,
        Closed,
        Seeking,
        Opening,
        Buffering,
        LoadingThumb,
        LoadingAsset,
        LoadingRange,
        FrameMode,
        NoVideoClip
    }
}
