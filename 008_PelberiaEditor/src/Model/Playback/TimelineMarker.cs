/*
 * A point on a timeline with a time, optional text and type, and a relative-time flag.
 */
namespace Pelberia.Editor.Model.Playback;

public class TimelineMarker
{
    public string? Text { get; set; }
    public TimeSpan Time { get; set; }
    public bool IsTimeRelative { get; set; }
    public string? Type { get; set; }
}
