/*
 * Direction in which timeline markers apply: forward, backwards or both.
 */
namespace Pelberia.Editor.Model.Playback;

public enum VideoTimelineMarkerDirection
{
    Forward,
    Backwards,
    Both
}
