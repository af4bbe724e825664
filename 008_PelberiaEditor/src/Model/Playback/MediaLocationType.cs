/*
 * Says whether media is local or remote; it is paired with FormalMediaSourceType to choose a
 * provider.
 */
namespace Pelberia.Editor.Model.Playback;

public enum MediaLocationType
{
    Local,
    Remote
}
