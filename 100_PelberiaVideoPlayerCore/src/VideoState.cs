/*
 * Player states reported through StateChanged; Paused is zero, so it is the default value.
 */
namespace Pelberia.VideoPlayer.Core
{
    public enum VideoState
    {
        Paused = 0,
        Ready,
        Playing,
        Closed,
        Preparing,
        Error,
        Stopped
    }
}
