/*
 * Flags for what playback can do. Default is one shared instance with every flag false.
 */
namespace Pelberia.Editor.Model.Playback;

public class PlaybackFeatures
{
    public static readonly PlaybackFeatures Default = new PlaybackFeatures();
    public bool CanNavigateByFrames { get; set; }
    public bool CanChangeRateDirection { get; set; }
    public bool HasAlternateVideoTracks { get; set; }
}
