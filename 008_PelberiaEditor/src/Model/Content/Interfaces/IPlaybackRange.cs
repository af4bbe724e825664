/*
 * Bounds of playback as unsigned times, for start and end.
 */
namespace Pelberia.Editor.Model.Content.Interfaces;

public interface IPlaybackRange
{
    ulong GetPlaybackStartTime();
    ulong GetPlaybackEndTime();
}
