/*
 * Options for starting playback. AutoPlay can be set from outside but is read only through
 * GetAutoPlay, which treats an unset value as true. SeekMode defaults to seeking to the start with
 * play requested.
 */
namespace Pelberia.Editor.Model.Playback;

public class PlaybackConfiguration
{
    private bool? _autoPlay;

    public bool? AutoPlay
    {
        private get => _autoPlay; set => _autoPlay = value;
    }

    public bool GetAutoPlay() => _autoPlay ?? true;

    public SeekMode SeekMode { get; set; } = new SeekToStart(true);
    public EditorVideoQuality VideoQuality { get; set; }
    public bool ForceMute { get; set; }
    public bool StartWithLivePreview { get; set; }
    public TimeSpan StartLate { get; set; }
    public bool AreCondensedPlaybackFlagsEnabled { get; set; }
}
