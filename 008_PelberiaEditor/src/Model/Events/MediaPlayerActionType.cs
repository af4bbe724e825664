/*
 * Names the commands that can be sent to a media player.
 */
namespace Pelberia.Editor.Model.Events;

public enum MediaPlayerActionType
{
    Play,
    Pause,
    Replay,
    Close,
    SetVolume,
    SetRate,
    SeekTo,
    SeekBy,
    JumpToLivePreview,
    SetAutoPauseMarkers,
}
