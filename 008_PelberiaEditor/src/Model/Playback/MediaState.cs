/*
 * Player media states. Closed is 0 and is the default value, while None is last with value 9.
 */
namespace Pelberia.Editor.Model.Playback;

public enum MediaState
{
    Closed,
    Opening,
    Buffering,
    Playing,
    Paused,
    Stopped,
    Ready,
    Busy,
    Loading,
    None
}
