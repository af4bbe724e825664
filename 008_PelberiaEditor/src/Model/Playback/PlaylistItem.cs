/*
 * Settings shared by playable items: optional autoplay, a video quality that defaults to medium,
 * an audio flag, and optional range and starting positions.
 */
namespace Pelberia.Editor.Model.Playback;

public abstract class PlaylistItem
{
    public bool? AutoPlay { get; set; }
    public EditorVideoQuality VideoQuality { get; set; } = EditorVideoQuality.Medium;
    public bool LoadAudio { get; set; }
    public TimeSpan? RangeStartTime { get; set; }
    public TimeSpan? RangeEndTime { get; set; }

    public TimeSpan? InitialPosition { get; set; }
    public TimeSpan? StartLatePosition { get; set; }
}
